// Stand-in for Tekla Structures' plug-in framework (Tekla.Structures.Plugins): inserting or modifying a
// component runs the PluginBase class whose [Plugin] name is the component's name, with the
// component's attributes in the fields of its data class and its input polygon as input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Tekla.Structures.Model;

namespace Tekla.Structures.Plugins
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginAttribute : Attribute
    {
        public PluginAttribute(string name) => Name = name;

        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginUserInterfaceAttribute : Attribute
    {
        public PluginUserInterfaceAttribute(string description) => Description = description;

        public string Description { get; }
    }

    /// <summary>
    /// Marks a field of a plug-in's data class that takes the component attribute of that name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class StructuresFieldAttribute : Attribute
    {
        public StructuresFieldAttribute(string attributeName) => AttributeName = attributeName;

        public string AttributeName { get; }
    }

    public class InputDefinition
    {
        private readonly object input;

        /// <summary>
        /// Only a point list can be given here. Tekla's InputDefinition also has constructors for
        /// single points, point pairs and identifiers.
        /// </summary>
        public InputDefinition(ArrayList points) => input = points;

        public object GetInput() => input;
    }

    public abstract class PluginBase
    {
        public abstract List<InputDefinition> DefineInput();

        public abstract bool Run(List<InputDefinition> Input);
    }

    internal static class PluginRunner
    {
        private static Type Find(string name)
        {
            bool Matches(Type type) => typeof(PluginBase).IsAssignableFrom(type) && type.GetCustomAttribute<PluginAttribute>()?.Name == name;
            var found = AppDomain.CurrentDomain.GetAssemblies().SelectMany(Types).FirstOrDefault(Matches);
            if (found != null)
            {
                return found;
            }
            // A plug-in assembly beside the host that is not loaded yet.
            foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
            {
                try
                {
                    found = Types(System.Reflection.Assembly.LoadFrom(file)).FirstOrDefault(Matches);
                }
                catch (BadImageFormatException)
                {
                }
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        private static IEnumerable<Type> Types(System.Reflection.Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types.Where(x => x != null);
            }
        }

        /// <summary>
        /// Runs the component's plug-in; what it inserts becomes the component's children.
        /// </summary>
        internal static bool Run(BaseComponent component, ComponentInput input)
        {
            var type = Find(component.Name);
            if (type == null)
            {
                return false;
            }
            var constructor = type.GetConstructors().First();
            var arguments = constructor.GetParameters().Select(x => CreateData(x.ParameterType, component)).ToArray();
            var plugin = (PluginBase)constructor.Invoke(arguments);

            // The plug-in's input comes straight from the component's polygons, and DefineInput is
            // never called. In Tekla, DefineInput is what asks the user for input when the plug-in
            // is started.
            var inputs = input.Cast<Polygon>().Select(x => new InputDefinition(x.Points)).ToList();
            var previous = ModelStore.RunningComponent;
            ModelStore.RunningComponent = component;
            try
            {
                return plugin.Run(inputs);
            }
            finally
            {
                ModelStore.RunningComponent = previous;
            }
        }

        private static object CreateData(Type type, BaseComponent component)
        {
            var data = Activator.CreateInstance(type);
            foreach (var field in type.GetFields())
            {
                var attributeName = field.GetCustomAttribute<StructuresFieldAttribute>()?.AttributeName;
                if (attributeName != null && component.Attributes.TryGetValue(attributeName, out var value))
                {
                    field.SetValue(data, value);
                }
            }
            return data;
        }
    }
}
