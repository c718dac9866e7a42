/*
 * Opens a DialogView in the MainView's dialogHost and closes it again. The typed helpers all call
 * ShowDialog, which builds a DialogModel whose Closed callback hides the host, then sets the
 * host's content and opens it on the dispatcher. Init stores that dispatcher for all views; until
 * it is called, or if it is given null, each view's own dispatcher is used. The host holds one
 * dialog, so a new one replaces any that is open.
 */
using System;
using System.Windows.Threading;
using Meldator.Bim2.Common.CadLink.Dialog;

namespace Meldator.Bim2.Common.Views.MainView.Dialog
{
    /// <summary>
    /// Shows a DialogModel in the MainView's dialog host, one at a time, on the application dispatcher.
    /// </summary>
    public static class DialogExtensions
    {
        private static Dispatcher dispatcher;

        public static void Init(MainView view, Dispatcher appDispatcher)
        {
            dispatcher = appDispatcher ?? view.Dispatcher;
        }

        public static void ShowDialog(this MainView view, DialogType type, string title, string description, Action ok = null, Action cancel = null, DialogOptions options = null)
        {
            var model = new DialogModel(type)
            {
                Title = title,
                Description = description,
                Options = options ?? new DialogOptions(),
                OkPressed = ok,
                CancelPressed = cancel
            };
            // DialogView calls Closed before the OK or cancel action, so an action that opens a
            // new dialog isn't hidden by this.
            model.Closed = () => view.HideDialog();
            (dispatcher ?? view.Dispatcher).Invoke(() =>
            {
                // Invoke runs this on the dispatcher thread and waits, so ShowDialog returns only
                // once the dialog is open.
                view.dialogHost.DialogContent = new DialogView(model);
                view.dialogHost.IsOpen = true;
            });
        }

        public static void ShowInfoDialog(this MainView view, string title, string description, Action ok = null, Action cancel = null, DialogOptions options = null)
            => view.ShowDialog(DialogType.INFO, title, description, ok, cancel, options);

        public static void ShowSuccessDialog(this MainView view, string title, string description, Action ok = null, Action cancel = null, DialogOptions options = null)
            => view.ShowDialog(DialogType.SUCCESS, title, description, ok, cancel, options);

        public static void ShowErrorDialog(this MainView view, string title, string description, Action ok = null, Action cancel = null, DialogOptions options = null)
            => view.ShowDialog(DialogType.ERROR, title, description, ok, cancel, options);

        /// <summary>
        /// Fatal and warning dialogs get no cancel action, so DialogView hides their cancel button.
        /// </summary>
        public static void ShowFatalDialog(this MainView view, string title, string description, Action ok = null)
            => view.ShowDialog(DialogType.FATAL, title, description, ok);

        public static void ShowWarningDialog(this MainView view, string title, string description, Action ok = null)
            => view.ShowDialog(DialogType.WARNING, title, description, ok);

        /// <summary>
        /// A dialog without buttons that stays until HideDialog.
        /// </summary>
        public static void ShowBlockingDialog(this MainView view, string title, string description)
            => view.ShowDialog(DialogType.BLOCKING, title, description, null, null, new DialogOptions { Closable = false });

        public static void HideDialog(this MainView view)
        {
            (dispatcher ?? view.Dispatcher).Invoke(() =>
            {
                view.dialogHost.IsOpen = false;
                // The content is cleared after closing so the old DialogView and its model are no
                // longer held by the host.
                view.dialogHost.DialogContent = null;
            });
        }
    }
}
