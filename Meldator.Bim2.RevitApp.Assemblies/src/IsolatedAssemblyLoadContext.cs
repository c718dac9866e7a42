/*
 * Loads an assembly's dependencies from one directory: when the runtime asks this context for a
 * reference, it loads the matching ".dll" file from that directory if present, otherwise returns
 * null.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;

namespace Meldator.Bim2.RevitApp.Assemblies
{
    internal class IsolatedAssemblyLoadContext : AssemblyLoadContext
    {
        private readonly string _directoryPath;
        public IsolatedAssemblyLoadContext(string directoryPath)
        {
            _directoryPath = directoryPath;
        }
        protected override Assembly? Load(AssemblyName assemblyName)
        {
            try
            {
                // Only the simple name is used, so a reference to Foo.Core at any version or
                // culture maps to directoryPath/Foo.Core.dll.
                var assemblyPath = Path.Combine(_directoryPath, assemblyName.Name + ".dll");
                if (File.Exists(assemblyPath))
                {
                    return LoadFromAssemblyPath(assemblyPath);
                }
            }
            catch (Exception e)
            {
                // dependency could not be resolved
                Console.WriteLine($"Failed to resolve dependency {assemblyName.Name}: {e.Message}");
            }
            // Reached when the file is absent or loading threw; null lets the runtime fall back to
            // the default context.
            return null;
        }
    }
}
