using System;

namespace Meldator.Bim2.Common.CadLink.Dialog
{
    /// <summary>
    /// All of the available options to provide when showing a new internal dialog
    /// </summary>
    public class DialogModel
    {
        /// <summary>
        /// These are public fields, not properties, and are null unless assigned, so invoke them
        /// with a null check.
        /// </summary>
        public Action OkPressed;
        public Action CancelPressed;
        public Action Closed;

        public string Title { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// The only constructor always overwrites this initializer with its argument.
        /// </summary>
        public DialogType Type { get; set; } = DialogType.INFO;
        public DialogOptions Options { get; set; }

        public DialogModel(DialogType type)
        {
            Type = type;
        }
    }

    /// <summary>
    /// Additional options like overriding button labels and preventing the end-user from closing it,
    /// if this is set to false it has to be closed using the responses provided by <see cref="DialogModel"/>
    /// </summary>
    public class DialogOptions
    {
        /// <summary>
        /// Setting Closable to false leaves the ok and cancel responses as the only way to close
        /// the dialog.
        /// </summary>
        public string OkTitle { get; set; } = "Ok";
        public string CancelTitle { get; set; } = "Cancel";
        public bool Closable { get; set; } = true;
    }
}
