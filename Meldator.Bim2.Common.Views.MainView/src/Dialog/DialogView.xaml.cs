using System.Windows;
using System.Windows.Controls;
using Meldator.Bim2.Common.CadLink.Dialog;

namespace Meldator.Bim2.Common.Views.MainView.Dialog
{
    /// <summary>
    /// A plain dialog: type, title, description and the OK and cancel buttons of its model.
    /// </summary>
    public partial class DialogView : UserControl
    {
        public DialogView(DialogModel model)
        {
            Model = model;
            InitializeComponent();
        }

        public DialogModel Model { get; }

        /// <summary>
        /// A blocking dialog has no buttons.
        /// </summary>
        public Visibility ButtonsVisibility => Model.Type == DialogType.BLOCKING ? Visibility.Collapsed : Visibility.Visible;

        /// <summary>
        /// Cancel is offered where it does something or the dialog may be closed without OK.
        /// </summary>
        public Visibility CancelVisibility => Model.CancelPressed != null && Model.Options.Closable ? Visibility.Visible : Visibility.Collapsed;

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            Model.Closed?.Invoke();
            Model.OkPressed?.Invoke();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Model.Closed?.Invoke();
            Model.CancelPressed?.Invoke();
        }
    }
}
