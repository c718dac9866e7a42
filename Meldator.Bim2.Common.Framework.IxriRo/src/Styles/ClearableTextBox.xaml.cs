/*
 * Code-behind for a clearable text box whose clear click is passed on to listeners as a
 * parameterless Cleared event.
 */
using System;
using System.Windows;
namespace Meldator.Bim2.Common.Framework.IxriRo.Styles
{
    /// <summary>
    /// Interaction logic for ClearableTextBox.xaml
    /// </summary>
    public partial class ClearableTextBox
    {
        /// <summary>
        /// Raised with no arguments; with no subscribers a click does nothing.
        /// </summary>
        public event Action Cleared;
        public ClearableTextBox()
        {
            InitializeComponent();
        }
        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            Cleared?.Invoke();
        }
    }
}
