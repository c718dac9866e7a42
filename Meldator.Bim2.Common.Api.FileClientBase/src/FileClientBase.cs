/*
 * Reads text files from a directory fixed at construction and decrypts their content when a
 * password was supplied. Subclasses list files with GetFiles, then pass a name to GetFileContent,
 * which reads the file and hands it through Decrypt to the static DecryptString. Every call shares
 * the directory and password, which are set once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Meldator.Bim2.Common.Api.FileClientBase
{
    public class FileClientBase
    {
        private const string NO_PASSWORD_SET = "";

        protected const string JSON_FILE = "*.json";

        private readonly string resourcePath;

        private readonly string password;

        /// <summary>
        /// A missing directory throws DirectoryNotFoundException, so no instance is ever created
        /// for a bad path.
        /// </summary>
        protected FileClientBase(string resourcePath, string password = NO_PASSWORD_SET)
        {
            this.resourcePath = resourcePath;
            this.password = password;

            if (!Directory.Exists(resourcePath))
            {
                throw new DirectoryNotFoundException($"Directory at {resourcePath} not found");
            }
        }

        protected IEnumerable<string> GetFiles(string searchPattern = "*")
        {
            return GetFiles(resourcePath, searchPattern);
        }

        protected IEnumerable<string> GetFiles(string searchPath, string searchPattern = "*")
        {
            return Directory.GetFiles(searchPath, searchPattern);
        }

        protected async Task<string> GetFileContent(string file, bool isAbsolute = false, bool decrypt = true)
        {
            // Relative names are joined to resourcePath; with isAbsolute the caller's path is used
            // unchanged.
            string path = isAbsolute ? file : Path.Combine(resourcePath, file);

            if (!File.Exists(path))
            {
                throw new FileNotFoundException($"File {path} not found");
            }

            using (StreamReader reader = File.OpenText(path))
            {
                var content = await reader.ReadToEndAsync();

                // Passing decrypt as false returns the raw text even when a password is set.
                if (!decrypt)
                {
                    return content;
                }

                return Decrypt(content);
            }
        }

        private string Decrypt(string content)
        {
            // When the password is still the NO_PASSWORD_SET default, the content is returned
            // unchanged.
            if (NO_PASSWORD_SET.Equals(password))
            {
                return content;
            }

            return DecryptString(password, content);
        }

        public static string DecryptString(string key, string cipherText)
        {
            var iv = new byte[16];

            // The input must be Base64, or FormatException is thrown before any AES work.
            var buffer = Convert.FromBase64String(cipherText);

            using (Aes aes = Aes.Create())
            {
                // The key is the UTF-8 bytes of the string, so it must encode to 16, 24 or 32
                // bytes; for example, a 16-character ASCII password yields AES-128.
                aes.Key = Encoding.UTF8.GetBytes(key);
                aes.IV = iv;
                ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);

                using (var memoryStream = new MemoryStream(buffer))
                using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                using (var streamReader = new StreamReader(cryptoStream))
                {
                    return streamReader.ReadToEnd();
                }
            }
        }
    }
}
