using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Meldator.Bim2.Tests
{
    /// <summary>
    /// A temporary folder with the files a test writes into it.
    /// </summary>
    public sealed class TestFiles : IDisposable
    {
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "meldator-tests-" + Guid.NewGuid().ToString("N"));

        public TestFiles() => Directory.CreateDirectory(Path);

        public string Write(string name, string content)
        {
            var file = System.IO.Path.Combine(Path, name);
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
            File.WriteAllText(file, content);
            return file;
        }

        /// <summary>
        /// Encrypts as the data package is encrypted: Base64 of AES-CBC with the UTF-8 key and a zero IV.
        /// </summary>
        public static string Encrypt(string key, string text)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes(key);
                aes.IV = new byte[16];
                var plain = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        /// <summary>
        /// A path below the repository root, e.g. the shipped data package.
        /// </summary>
        public static string Repository(params string[] parts)
        {
            var folder = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(System.IO.Path.Combine(folder.FullName, "Meldator.Bim2.slnx")))
            {
                folder = folder.Parent;
            }
            return System.IO.Path.Combine(folder.FullName, System.IO.Path.Combine(parts));
        }

        public static string Data(string name) => File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "Data", name));

        public void Dispose()
        {
            if (Directory.Exists(Path)) Directory.Delete(Path, true);
        }
    }
}
