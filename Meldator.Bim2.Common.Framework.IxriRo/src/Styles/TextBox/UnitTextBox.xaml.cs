/*
 * Code-behind for a text box with a Suffix string and a Clearable flag; it forwards clear clicks
 * as Cleared and exposes NotifyProperty for raising PropertyChanged.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
namespace Meldator.Bim2.Common.Framework.IxriRo.Styles.TextBox
{
    /// <summary>
    /// Interaction logic for UnitTextBox.xaml
    /// </summary>
    public partial class UnitTextBox : INotifyPropertyChanged
    {
        public event Action Cleared;

        /// <summary>
        /// Plain auto-property, so changing it raises no PropertyChanged notification.
        /// </summary>
        public bool Clearable { get; set; } = false;

        public event PropertyChangedEventHandler PropertyChanged;

        public UnitTextBox()
        {
            InitializeComponent();
        }

        public string Suffix { get; set; }

        /// <summary>
        /// Called with no argument, the compiler passes the calling member's name.
        /// </summary>
        public void NotifyProperty([CallerMemberName] string property = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            // The handler changes no text itself; it only raises Cleared.
            Cleared?.Invoke();
        }
    }
}
