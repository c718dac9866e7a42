// Stand-in for the settings library the code names ProEng.Common.Settings (also BrideBex.… and PE.…),
// which no registry serves: stores the public properties of T under HKCU\Software\<key path>.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;

namespace ProEng.Common.Settings
{
    /// <summary>
    /// Loads and saves the public read-write properties of T, but those marked SettingsIgnore, as
    /// registry values under HKCU\Software\key\path.
    /// </summary>
    public sealed class RegistrySettings<T> : IDisposable where T : new()
    {
        private readonly RegistryKey key;

        public RegistrySettings(IEnumerable<string> keyPath)
        {
            key = Registry.CurrentUser.CreateSubKey(@"Software\" + string.Join(@"\", keyPath));
        }

        private static IEnumerable<PropertyInfo> Stored => typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(x => x.CanRead && x.CanWrite && x.GetIndexParameters().Length == 0 && x.GetCustomAttribute<SettingsIgnoreAttribute>() == null);

        /// <summary>
        /// A new T with the stored values; a property with no stored value keeps its default.
        /// </summary>
        public T Load()
        {
            var settings = new T();
            foreach (var property in Stored)
            {
                if (key.GetValue(property.Name) is string text)
                {
                    property.SetValue(settings, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(text));
                }
            }
            return settings;
        }

        public void Save(T settings)
        {
            foreach (var property in Stored)
            {
                var value = property.GetValue(settings);
                if (value == null)
                {
                    key.DeleteValue(property.Name, false);
                }
                else
                {
                    key.SetValue(property.Name, TypeDescriptor.GetConverter(property.PropertyType).ConvertToInvariantString(value));
                }
            }
        }

        public void Dispose() => key.Dispose();
    }
}
