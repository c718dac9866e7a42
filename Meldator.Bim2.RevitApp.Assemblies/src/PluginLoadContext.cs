using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata.Ecma335;

namespace Meldator.Bim2.RevitApp.Assemblies
{
    public sealed class PluginLoadContext : IDisposable, IAssemblyLoader
    {
        private readonly string _directoryPath;
        private List<Assembly> _loadedAssemblies;

        public PluginLoadContext(string directoryPath)
        {
            if (string.IsNullOrEmpty(directoryPath) || !Directory.Exists(directoryPath))
            {
                throw new ArgumentException("The provided directory path is invalid.");
            }
            _directoryPath = directoryPath;
            _loadedAssemblies = new List<Assembly>();

            // Stays subscribed until Dispose, so that dependencies the plugins request later can
            // still be resolved from this folder.
            AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
        }

        private Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Version, culture and key are dropped, so any version request is satisfied by the
            // single file named after the simple name.
            string name = new AssemblyName(args.Name).Name; // simple name
            var loaded = FindLoaded(name);
            if (loaded != null) return loaded;

            string candidate = Path.Combine(_directoryPath, name + ".dll");
            if (!File.Exists(candidate)) return null;

            try
            {
                return Assembly.LoadFrom(candidate);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Loads the plugin DLLs of the directory so they are available
        /// for CreateInstance.
        /// Does NOT instantiate anything yet.
        /// </summary>
        public void LoadAssemblies()
        {
            foreach (var dll in Directory.GetFiles(_directoryPath, "*.dll"))
            {
                var simpleName = Path.GetFileNameWithoutExtension(dll);

                // Prefer the instance already loaded by our AssemblyResolve (or any load context)
                var loaded = FindLoaded(simpleName);
                if (loaded != null)
                {
                    _loadedAssemblies.Add(loaded);
                    continue;
                }

                try
                {
                    // Files that are not managed assemblies or fail to load are skipped silently.
                    _loadedAssemblies.Add(Assembly.LoadFrom(dll)); // keep for CreateInstance
                }
                catch (Exception)
                {
                }
            }
        }

        private static Assembly FindLoaded(string simpleName) =>
            AppDomain.CurrentDomain.GetAssemblies()
                .FirstOrDefault(a => string.Equals(a.GetName().Name, simpleName, StringComparison.OrdinalIgnoreCase));

        /// <summary>
        /// Creates an instance of a type from a loaded assembly.
        /// </summary>
        /// <param name="dllName">Simple name of the DLL (without extension).</param>
        /// <param name="typeName">Simple type name to instantiate.</param>
        /// <param name="constructorArgs">Optional constructor arguments.</param>
        /// <returns>The created instance.</returns>
        /// <exception cref="ArgumentException">The assembly or the type was not found.</exception>
        public object CreateInstance(string dllName, string typeName, params object[] constructorArgs)
        {
            // Only assemblies collected by LoadAssemblies are searched, so call it first. Matching
            // ignores case, like FindLoaded.
            var assembly = _loadedAssemblies.Find(a =>
                a.GetName().Name.ToLower().Equals(dllName.ToLower())
            );

            if (assembly == null)
            {
                throw new ArgumentException($"Assembly '{dllName}' not found.");
            }

            // Matches the simple type name only, case-sensitive, and takes the first hit, so two
            // types with the same name in different namespaces resolve to whichever GetTypes lists
            // first.
            var type = assembly
                .GetTypes()
                .FirstOrDefault(x =>
                    x.Name == typeName
                );

            if (type == null)
            {
                throw new ArgumentException(
                    $"Type '{typeName}' not found in assembly '{dllName}'."
                );
            }

            // Constructor arguments are matched to a constructor by their runtime types. An empty
            // array selects the parameterless constructor.
            return Activator.CreateInstance(type, constructorArgs);
        }

        public void Dispose()
        {
            // Assemblies already loaded stay in the domain; this only stops further resolution
            // from the folder.
            AppDomain.CurrentDomain.AssemblyResolve -= OnAssemblyResolve;
        }

        public void Unload() => Dispose();
    }
}
