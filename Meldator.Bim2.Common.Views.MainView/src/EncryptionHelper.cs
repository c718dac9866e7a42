namespace Meldator.Bim2.Common.Views.MainView
{
    internal static class EncryptionHelper
    {
        /// <summary>
        /// Decrypts a data package file as the file clients do; with an empty key (outside
        /// production) the text is returned as it is.
        /// </summary>
        internal static string DecryptString(string key, string text)
        {
            return string.IsNullOrEmpty(key) ? text : Api.FileClientBase.FileClientBase.DecryptString(key, text);
        }
    }
}
