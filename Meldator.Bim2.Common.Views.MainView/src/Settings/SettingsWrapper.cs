/*
 * Converts plugin settings plus opaque CAD settings to and from base64 text through
 * BinaryFormatter. Deserialization goes through a binder that resolves each type name and rejects
 * any type outside an allowed set. A stream naming another type therefore fails with a
 * SerializationException.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using Meldator.Bim2.Common.Models.ViewModel;

namespace Meldator.Bim2.Common.Views.MainView.Settings
{
    [Serializable]
    class SettingsWrapper
    {
        public SettingsModel PluginSettings { get; set; }
        /// <summary>
        /// Typed as object, so its runtime type must still pass the binder when the file is loaded.
        /// </summary>
        public object CadSettings { get; set; }
        public static string ToBase64(SettingsWrapper obj)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                BinaryFormatter formatter = new BinaryFormatter();
                formatter.Serialize(ms, obj);
                byte[] byteArray = ms.ToArray();
                return Convert.ToBase64String(byteArray);
            }
        }

        public static SettingsWrapper FromBase64(string base64String)
        {
            byte[] byteArray = Convert.FromBase64String(base64String);
            using (MemoryStream ms = new MemoryStream(byteArray))
            {
                BinaryFormatter formatter = new BinaryFormatter { Binder = new SettingsBinder() };
                var wrapper = (SettingsWrapper)formatter.Deserialize(ms);
                return wrapper;
            }
        }

        private sealed class SettingsBinder : SerializationBinder
        {
            /// <summary>
            /// A type name missing from the loaded assembly yields null and is rejected just like a
            /// disallowed type.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                var type = Assembly.Load(assemblyName).GetType(typeName);
                if (type == null || !IsAllowed(type))
                    throw new SerializationException("Type not allowed in settings file: " + typeName);
                return type;
            }

            /// <summary>
            /// Checks run in order: arrays by element type, delegates rejected, and generics only
            /// if every argument passes. Next come types from assemblies whose name starts with
            /// "Meldator.", then common value types and Nullable, and last the three collection
            /// namespaces. Example: List&lt;int&gt; passes because int is primitive and List is in
            /// System.Collections.Generic. Dictionary&lt;string, Action&gt; fails because Action is
            /// a delegate. A delegate from a Meldator assembly is still rejected, because the
            /// delegate check comes first.
            /// </summary>
            private static bool IsAllowed(Type type)
            {
                if (type.IsArray)
                    return IsAllowed(type.GetElementType());
                if (typeof(Delegate).IsAssignableFrom(type))
                    return false;
                if (type.IsGenericType && !type.GetGenericArguments().All(IsAllowed))
                    return false;

                var name = type.Assembly.GetName().Name;
                if (name != null && name.StartsWith("Meldator.", StringComparison.Ordinal))
                    return true;

                if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                    || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid)
                    || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>)))
                    return true;

                return type.Namespace == "System.Collections.Generic"
                    || type.Namespace == "System.Collections.ObjectModel"
                    || type.Namespace == "System.Collections";
            }
        }
    }
}
