// Stand-in for Tekla Structures' direct manipulation framework (Tekla.BIM.DirectManipulation): the
// features that react to the Modify command on selected components.
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.DirectManipulation.Services.Graphics;
using Tekla.BIM.DirectManipulation.Services.Picking;

namespace Tekla.BIM.DirectManipulation.Features
{
    public class ObjectTypeDescription
    {
        public ObjectTypeDescription(int number, string name)
        {
            Number = number;
            Name = name;
        }

        public int Number { get; }
        public string Name { get; }
    }

    public class FeatureActivationDefinition
    {
        private FeatureActivationDefinition(ObjectTypeDescription description) => Description = description;

        public ObjectTypeDescription Description { get; }

        public static FeatureActivationDefinition RequireModifyCommand(ObjectTypeDescription description) => new FeatureActivationDefinition(description);
    }

    public class ActivationDefinitionCollection<T> : List<T>
    {
        public ActivationDefinitionCollection(IEnumerable<T> definitions) : base(definitions)
        {
        }
    }

    public class ManipulatorManager
    {
        public void Clear()
        {
        }
    }

    public interface IFeatureConnection
    {
        ManipulatorManager ManipulatorManager { get; }
        IGraphicsDrawer GraphicsDrawer { get; }
        IPickerService Picker { get; }
    }

    /// <summary>
    /// The components the Modify command was started on.
    /// </summary>
    public class FeatureActivationEventArgs
    {
        private readonly IEnumerable<Tekla.Structures.Model.ModelObject> selected;

        public FeatureActivationEventArgs(IFeatureConnection connection, IEnumerable<Tekla.Structures.Model.ModelObject> selected)
        {
            Connection = connection;
            this.selected = selected;
        }

        public IFeatureConnection Connection { get; }

        public bool TryGetSelectedObjects<T>(ObjectTypeDescription description, out IEnumerable<T> objects) where T : Tekla.Structures.Model.ModelObject
        {
            // The selection here is only the list given to the constructor, kept by type and, for
            // components, by name; the framework takes it from the objects selected in Tekla.
            objects = selected.OfType<T>().Where(x => !(x is Tekla.Structures.Model.BaseComponent component) || component.Name == description.Name).ToList();
            return objects.Any();
        }
    }

    public abstract class DirectManipulationFeature
    {
        protected virtual ActivationDefinitionCollection<FeatureActivationDefinition> GetActivationDefinitions() => new ActivationDefinitionCollection<FeatureActivationDefinition>(Enumerable.Empty<FeatureActivationDefinition>());

        protected virtual void OnActivated(FeatureActivationEventArgs eventArgs)
        {
        }

        protected virtual void OnRefreshSuggested(FeatureActivationEventArgs eventArgs)
        {
        }

        /// <summary>
        /// What the framework does on the Modify command: activate, then refresh.
        /// </summary>
        public void Activate(FeatureActivationEventArgs eventArgs)
        {
            OnActivated(eventArgs);
            OnRefreshSuggested(eventArgs);
        }
    }
}

namespace Tekla.BIM.DirectManipulation.Services.Graphics
{
    public interface IGraphicsContext
    {
        void Clear();
    }

    public interface IGraphicsDrawer
    {
        void Clear();
        IGraphicsContext OpenContext();
    }
}

namespace Tekla.BIM.DirectManipulation.Services.Picking
{
    public interface IPickerService
    {
        void StopPicking();
    }

    public interface IPickerListener
    {
    }

    public class PickEventArgs
    {
    }

    public class PickDeltaEventArgs
    {
    }

    public class PickerEndingEventArgs
    {
    }

    public class PickPointResolveEventArgs
    {
    }
}

namespace Tekla.BIM.DirectManipulation.Services.Toleration
{
    public interface ITolerationListener
    {
    }
}
