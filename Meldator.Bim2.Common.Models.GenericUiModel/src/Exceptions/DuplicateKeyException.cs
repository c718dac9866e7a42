/*
 * Signals that a row key occurs twice; Ui.Validate throws it, and Key holds the repeated value.
 */
using System;

namespace Meldator.Bim2.Common.Models.GenericUiModel.Exceptions
{
    public class DuplicateKeyException : Exception
    {
        public DuplicateKeyException(string key) : base($"Key {key} already defined in ui json, aborting load")
        {
            Key = key;
        }

        public readonly string Key;
    }
}
