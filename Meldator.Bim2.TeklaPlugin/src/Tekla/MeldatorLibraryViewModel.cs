using Fusion;
using System.Windows;
using System.Windows.Threading;

namespace Meldator.Bim2.Tekla
{
    /// <summary>
    /// Panel view model with no state; the panel content is built in MainToolPanel.
    /// </summary>
    public class MeldatorLibraryViewModel : ViewModel
    {
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MeldatorLibraryViewModel"/> class.
        /// </summary>
        public MeldatorLibraryViewModel()
        {
        }

        #endregion Public Constructors
    }
}
