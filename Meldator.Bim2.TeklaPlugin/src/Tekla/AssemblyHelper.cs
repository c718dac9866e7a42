using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Meldator.Bim2.Tekla
{
    /// <summary>
    /// Loads every DLL under the MeldatorReferences subfolder beside this assembly and answers
    /// AssemblyResolve requests from that list.
    /// </summary>
    internal class AssemblyHelper
    {
        #region Fields

        /// <summary>
        /// The plugins path.
        /// </summary>
        private const string PLUGINS_PATH = "MeldatorReferences";

        /// <summary>
        /// Whether this instance is disposed
        /// </summary>
        private bool isDisposed = false;

        /// <summary>
        /// The reference files
        /// </summary>
        private string[] referenceFiles;

        #endregion Fields

        #region Methods

        /// <summary>
        /// Resolves the assemblies.
        /// </summary>
        internal void ResolveAssemblies()
        {
            string targetFolder = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            // The file list must be filled before the handler is registered, since the handler
            // reads it on every resolve request.
            referenceFiles = ResolveFiles(targetFolder);
            //Register event
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
            //Load referenced assemblies
            string currName = Assembly.GetExecutingAssembly().GetName().Name + ".dll";
            foreach (var path in referenceFiles)
            {
                // Skips this assembly's own file so it is not loaded a second time from the
                // subfolder.
                if (path.EndsWith(currName))
                    continue;
                Assembly.LoadFrom(path);
            }
        }

        /// <summary>
        /// Unregisters the assembly resolver.
        /// </summary>
        internal void UnRegister()
        {
            AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
        }

        /// <summary>
        /// <para>Loads the assembly.</para>
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="args">Event information to send to registered event handlers.</param>
        /// <returns>
        /// The Assembly loaded from the reference files, or null if it is not found.
        /// </returns>
        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Matching is by file name only, so version and public key token in the requested name
            // are ignored; the first file that ends with that name wins.
            string assemblyName = new AssemblyName(args.Name).Name + ".dll";
            var assemblyFile = referenceFiles.Where(x => x.EndsWith(assemblyName)).FirstOrDefault();
            if (assemblyFile != null)
            {
                // Returning null lets other handlers or the default probing try next.
                return Assembly.LoadFrom(assemblyFile);
            }
            else
                return null;
        }

        /// <summary>
        /// Resolves the files.
        /// </summary>
        /// <param name="pluginsPath">The plugins path.</param>
        /// <returns>
        /// The String list of found assemblies in the specified folder and sub folders
        /// </returns>
        internal string[] ResolveFiles(string pluginsPath)
        {
            // Throws DirectoryNotFoundException if the subfolder is absent, which stops
            // ResolveAssemblies before the handler is registered.
            string fullPath = Path.Combine(pluginsPath, PLUGINS_PATH);
            string[] files = Directory.GetFiles(fullPath, "*.dll", SearchOption.AllDirectories);
            List<string> fileList = new List<string>();
            fileList.AddRange(files);
            // Files whose names start with these prefixes are excluded from both loading and
            // resolving.
            fileList.RemoveAll((x) => { FileInfo fileInfo = new FileInfo(x); return fileInfo.Name.StartsWith("NemAll"); });
            fileList.RemoveAll((x) => { FileInfo fileInfo = new FileInfo(x); return fileInfo.Name.StartsWith("Meldator.Bim2.Allplan.UI"); });
            return fileList.ToArray();
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            // Makes repeated Dispose calls harmless; removing an unregistered handler is also a
            // no-op.
            if (isDisposed == true) return;
            // Unregister the DLL resolver
            AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
            isDisposed = true;
        }
        #endregion Methods
    }
}
