// Stand-in for the Tekla Structures side panel framework (Fusion): features, view models and the host
// they invoke delegates on.
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Fusion
{
    /// <summary>
    /// The side panel host: the delegates features invoke on it (show a panel, show its tab) change
    /// nothing here, where no panel is shown.
    /// </summary>
    public class FeatureHost
    {
        public void Invoke<TDelegate>(Action<TDelegate> call) where TDelegate : Delegate
        {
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
