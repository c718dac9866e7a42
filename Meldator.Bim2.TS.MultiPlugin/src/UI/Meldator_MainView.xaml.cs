/*
 * Code-behind for a Tekla plugin dialog window. The constructor builds the controls declared in
 * XAML and binds them to a view model supplied by the caller. Each button-bar handler forwards its
 * click to the inherited Apply, Get, Modify, ToggleSelection or Close method, and OK applies
 * before it closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Meldator.Bim2.TS.MultiPlugin.UI;
using Meldator.Bim2.TS.MultiPlugin.Viewmodels;
using Tekla.Structures.Dialog;

namespace Meldator.Bim2.TS.MultiPlugin.UI
{
    public partial class Meldator_MainView : TsPluginWindowBase

    {
        public Meldator_MainViewViewModel Meldator_MainViewViewModel { get; set; }

        public Meldator_MainView(Meldator_MainViewViewModel meldator_MainViewViewModel)
        {
            InitializeComponent();            
            // The chained assignment stores the view model in the property and then sets the same
            // instance as DataContext, so the XAML bindings and code read one object.
            DataContext = Meldator_MainViewViewModel = meldator_MainViewViewModel;
        }

        #region Ok Apply Modify Get Onoff Cancel
        private void WpfOkApplyModifyGetOnOffCancel_ApplyClicked(object sender, EventArgs e)
        {
            Apply();
        }

        private void WpfOkApplyModifyGetOnOffCancel_CancelClicked(object sender, EventArgs e)
        {
            Close();
        }

        private void WpfOkApplyModifyGetOnOffCancel_GetClicked(object sender, EventArgs e)
        {
            Get();
        }

        private void WpfOkApplyModifyGetOnOffCancel_ModifyClicked(object sender, EventArgs e)
        {
            Modify();
        }

        private void WpfOkApplyModifyGetOnOffCancel_OkClicked(object sender, EventArgs e)
        {
            // Apply runs first because the window is still open and its values are still available
            // then.
            Apply();
            Close();
        }

        private void WpfOkApplyModifyGetOnOffCancel_OnOffClicked(object sender, EventArgs e)
        {
            ToggleSelection();
        }
        #endregion

        private void TextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {

        }
        private void WpfSaveLoad_AttributesSaveClicked(object sender, EventArgs e)
        {

        }

        private void WpfSaveLoad_HelpOpenClicked(object sender, EventArgs e)
        {

        }
    }
}
