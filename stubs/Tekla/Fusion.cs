// Stand-in for the Tekla Structures side panel framework (Fusion): features, view models and the host
// they invoke delegates on.
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Fusion
{
    public class FeatureHost
    {
        /// <summary>
        /// The delegates invoked, by their type name, e.g. "Panels_Show".
        /// </summary>
        public List<string> Invoked { get; } = new List<string>();

        public void Invoke<TDelegate>(Action<TDelegate> call) where TDelegate : Delegate
        {
            Invoked.Add(typeof(TDelegate).Name);
        }
    }

    public class Feature
    {
        public FeatureHost Host { get; } = new FeatureHost();

        public virtual void Starting(CancelEventArgs e)
        {
        }
    }

    public class ViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class LocalizedResourcesAttribute : Attribute
    {
        public LocalizedResourcesAttribute(string source) => Source = source;

        public string Source { get; }
        public string Culture { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class SharedResourcesAttribute : Attribute
    {
        public SharedResourcesAttribute(string source) => Source = source;

        public string Source { get; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class PublishedViewAttribute : Attribute
    {
        public PublishedViewAttribute(string name) => Name = name;

        public string Name { get; }
        public Type ViewType { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class PublishedViewMetadataAttribute : Attribute
    {
        public PublishedViewMetadataAttribute(string key, object value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; }
        public object Value { get; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class PublishedMethodAttribute : Attribute
    {
    }
}

namespace Fusion.App
{
    public class App
    {
    }

    /// <summary>
    /// The features the running side panel framework has loaded.
    /// </summary>
    public static class Current
    {
        public static List<Feature> Features { get; } = new List<Feature>();
    }
}

namespace Tekla.Structures.Ui.WpfKit.Features
{
    public enum TsMode
    {
        Modeling,
        Drawing
    }
}
