using System;
using System.Security.Cryptography;
using System.Text;

namespace Meldator.Bim2.Tekla.Data
{
    public static class DataHashCreator
    {
        /// <summary>
        /// The SHA-256 of the text as 64 hexadecimal characters.
        /// </summary>
        public static string Create64CharHash(string text) => Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text ?? string.Empty))).ToLowerInvariant();
    }
}
