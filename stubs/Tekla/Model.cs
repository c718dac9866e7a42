// Stand-in for Tekla Structures' model (Tekla.Structures.Model): objects are kept in memory with ids,
// user and dynamic properties, fathers and children. Inserting or modifying a Component runs the
// plug-in class whose [Plugin] name matches (see Plugins.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Tekla.Structures.Geometry3d;

namespace Tekla.Structures
{
    public class Identifier
    {
        public Identifier()
        {
        }

        internal Identifier(int id) => ID = id;

        public int ID { get; set; }
    }

    /// <summary>
    /// The running Tekla Structures: its model and what is selected in it.
    /// </summary>
    public static class TeklaStructures
    {
        public static Model.ModelInfo Model { get; } = new Model.ModelInfo();
    }

    public static class TeklaStructuresSettings
    {
        /// <summary>
        /// This stub always returns true with one path: the environment variable named by option,
        /// or the temp folder when that is unset. Tekla instead reads the advanced option of that
        /// name from its settings.
        /// </summary>
        public static bool GetAdvancedOptionPaths(string option, out List<string> paths)
        {
            paths = new List<string> { Environment.GetEnvironmentVariable(option) ?? System.IO.Path.GetTempPath() };
            return true;
        }
    }

    public static class TeklaStructuresInfo
    {
        /// <summary>
        /// Both values are fixed here: a constant registry path and the temp folder, rather than
        /// the key and folder of an installed Tekla Structures.
        /// </summary>
        public static string GetFullTSRegistryKeyText() => @"SOFTWARE\Tekla\Structures";

        public static string GetCommonAppDataFolder() => System.IO.Path.GetTempPath();
    }
}

namespace Tekla.Structures.Model
{
    /// <summary>
    /// The model's objects in memory, the selection, and the component whose plug-in is running.
    /// </summary>
    internal static class ModelStore
    {
        internal static readonly object Lock = new object();
        internal static readonly Dictionary<int, ModelObject> Objects = new Dictionary<int, ModelObject>();
        internal static readonly List<ModelObject> Selection = new List<ModelObject>();
        internal static int NextId = 1000;
        internal static BaseComponent RunningComponent;
    }

    public class ModelInfo
    {
        public IEnumerable<ModelObject> SelectedObjects
        {
            get { lock (ModelStore.Lock) return ModelStore.Selection.Where(x => x.Identifier.ID != 0).ToList(); }
        }
    }

    public class ModelObjectEnumerator : IEnumerator
    {
        private readonly List<ModelObject> objects;
        private int index = -1;

        internal ModelObjectEnumerator(IEnumerable<ModelObject> objects) => this.objects = objects.ToList();

        public ModelObject Current => objects[index];
        object IEnumerator.Current => Current;
        public bool MoveNext() => ++index < objects.Count;
        public void Reset() => index = -1;
    }

    public abstract class ModelObject
    {
        private Dictionary<string, object> userProperties = new Dictionary<string, object>();
        private Dictionary<string, string> dynamicProperties = new Dictionary<string, string>();

        public Identifier Identifier { get; set; } = new Identifier();

        internal ModelObject Father { get; set; }

        public virtual bool Insert()
        {
            lock (ModelStore.Lock)
            {
                if (Exists)
                {
                    // Inserting an inserted object again inserts a copy: the first one stays as it is.
                    var first = (ModelObject)MemberwiseClone();
                    first.userProperties = new Dictionary<string, object>(userProperties);
                    first.dynamicProperties = new Dictionary<string, string>(dynamicProperties);
                    ModelStore.Objects[Identifier.ID] = first;
                }
                Identifier = new Identifier(ModelStore.NextId++);
                Father ??= ModelStore.RunningComponent;
                ModelStore.Objects[Identifier.ID] = this;
            }
            return true;
        }

        /// <summary>
        /// Nothing is written here; the stub only reports whether the object is still stored.
        /// Tekla's Modify saves the object's changed properties to the model. Component overrides
        /// this.
        /// </summary>
        public virtual bool Modify() => Identifier.ID != 0 && Exists;

        public virtual bool Delete()
        {
            if (!Exists)
            {
                return false;
            }
            foreach (var child in Children)
            {
                child.Delete();
            }
            lock (ModelStore.Lock)
            {
                ModelStore.Objects.Remove(Identifier.ID);
                ModelStore.Selection.Remove(this);
            }
            return true;
        }

        /// <summary>
        /// Tekla's Select reads the object's properties back from the model by its identifier. This
        /// stub only reports whether the object is stored and loads nothing.
        /// </summary>
        public bool Select() => Exists;

        internal bool Exists
        {
            get { lock (ModelStore.Lock) return ModelStore.Objects.TryGetValue(Identifier.ID, out var stored) && ReferenceEquals(stored, this); }
        }

        internal IEnumerable<ModelObject> Children
        {
            get { lock (ModelStore.Lock) return ModelStore.Objects.Values.Where(x => ReferenceEquals(x.Father, this)).OrderBy(x => x.Identifier.ID).ToList(); }
        }

        public ModelObjectEnumerator GetChildren() => new ModelObjectEnumerator(Children);

        public BaseComponent GetFatherComponent()
        {
            for (var father = Father; father != null; father = father.Father)
            {
                if (father is BaseComponent component)
                {
                    return component;
                }
            }
            return null;
        }

        /// <summary>
        /// This always returns a default coordinate system, whatever the object's geometry. Tekla
        /// computes it from the object.
        /// </summary>
        public virtual CoordinateSystem GetCoordinateSystem() => new CoordinateSystem();

        public bool SetUserProperty(string name, string value) => Set(name, value);
        public bool SetUserProperty(string name, int value) => Set(name, value);

        private bool Set(string name, object value)
        {
            userProperties[name] = value;
            return true;
        }

        public bool GetUserProperty(string name, ref string value) => Get(name, ref value);

        private bool Get<T>(string name, ref T value)
        {
            if (userProperties.TryGetValue(name, out var stored) && stored is T typed)
            {
                value = typed;
                return true;
            }
            return false;
        }

        public bool GetStringUserProperties(ref Hashtable values)
        {
            foreach (var property in userProperties.Where(x => x.Value is string))
            {
                values[property.Key] = property.Value;
            }
            return true;
        }

        public bool SetDynamicStringProperty(string name, string value)
        {
            dynamicProperties[name] = value;
            return true;
        }

        public bool GetDynamicStringProperty(string name, ref string value)
        {
            if (dynamicProperties.TryGetValue(name, out var stored))
            {
                value = stored;
                return true;
            }
            return false;
        }
    }

    public class Model
    {
        /// <summary>
        /// This always returns true and does nothing, because objects are already live in
        /// ModelStore. Tekla's CommitChanges sends pending changes to the model.
        /// </summary>
        public bool CommitChanges() => true;

        public WorkPlaneHandler GetWorkPlaneHandler() => new WorkPlaneHandler();

        /// <summary>
        /// All objects of the model, in the order they were inserted.
        /// </summary>
        public ModelObjectEnumerator GetModelObjectSelector()
        {
            // Here the enumerator itself is returned. In Tekla this method returns a
            // ModelObjectSelector, whose GetAllObjects gives the enumerator.
            lock (ModelStore.Lock) return new ModelObjectEnumerator(ModelStore.Objects.Values.OrderBy(x => x.Identifier.ID));
        }
    }

    public class WorkPlaneHandler
    {
        /// <summary>
        /// This returns an empty plane with no transformation, unlike Tekla's, which carries the
        /// current work plane's matrices.
        /// </summary>
        public TransformationPlane GetCurrentTransformationPlane() => new TransformationPlane();
    }

    public class TransformationPlane
    {
    }

    public class NumberingSeries
    {
        public NumberingSeries()
        {
        }

        public NumberingSeries(string prefix, int startNumber)
        {
            Prefix = prefix;
            StartNumber = startNumber;
        }

        public string Prefix { get; set; } = string.Empty;
        public int StartNumber { get; set; }
    }

    public class Material
    {
        public string MaterialString { get; set; } = string.Empty;
    }

    public class Profile
    {
        public string ProfileString { get; set; } = string.Empty;
    }

    public class Offset
    {
    }

    public class Position
    {
        public enum PlaneEnum { MIDDLE, LEFT, RIGHT }
        public enum DepthEnum { MIDDLE, FRONT, BEHIND }
        public enum RotationEnum { FRONT, TOP, BACK, BELOW }

        public PlaneEnum Plane { get; set; }
        public double PlaneOffset { get; set; }
        public DepthEnum Depth { get; set; }
        public double DepthOffset { get; set; }
        public RotationEnum Rotation { get; set; }
        public double RotationOffset { get; set; }
    }

    public class Chamfer
    {
        public enum ChamferTypeEnum { CHAMFER_NONE, CHAMFER_LINE, CHAMFER_ROUNDING, CHAMFER_ARC }

        public ChamferTypeEnum Type { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    /// <summary>
    /// A part; each part is inserted in an assembly of its own, whose main part it is.
    /// </summary>
    public abstract class Part : ModelObject
    {
        private Assembly assembly;

        public string Name { get; set; } = string.Empty;
        public string Class { get; set; } = string.Empty;
        public Material Material { get; set; } = new Material();
        public Profile Profile { get; set; } = new Profile();
        public Position Position { get; set; } = new Position();
        public NumberingSeries PartNumber { get; set; } = new NumberingSeries();
        public NumberingSeries AssemblyNumber { get; set; } = new NumberingSeries();

        public override bool Insert()
        {
            base.Insert();
            if (assembly == null)
            {
                assembly = new Assembly { Name = Name, Main = this };
                assembly.Insert();
            }
            return true;
        }

        public Assembly GetAssembly() => assembly;

        /// <summary>
        /// Deletes the part, and its assembly when no other part is left in it.
        /// </summary>
        public override bool Delete()
        {
            var deleted = base.Delete();
            if (deleted && assembly != null && assembly.GetParts().Count == 0)
            {
                assembly.Delete();
            }
            return deleted;
        }

        internal void SetAssembly(Assembly assembly) => this.assembly = assembly;

        /// <summary>
        /// The part mark: the numbering prefix and start number, e.g. "P1".
        /// </summary>
        public string GetPartMark() => $"{PartNumber.Prefix}{PartNumber.StartNumber}";
    }

    public class Beam : Part
    {
        public Beam()
        {
        }

        public Beam(Point startPoint, Point endPoint)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
        }

        public Point StartPoint { get; set; } = new Point();
        public Point EndPoint { get; set; } = new Point();
        public Offset StartPointOffset { get; set; } = new Offset();
        public Offset EndPointOffset { get; set; } = new Offset();
    }

    public class PolyBeam : Part
    {
        public ArrayList Contour { get; set; } = new ArrayList();
    }

    public class ContourPlate : Part
    {
        public ArrayList Contour { get; set; } = new ArrayList();
    }

    public class Brep : Part
    {
        public Point StartPoint { get; set; } = new Point();
        public Point EndPoint { get; set; } = new Point();
    }

    public class Assembly : ModelObject
    {
        internal Part Main { get; set; }

        public string Name { get; set; } = string.Empty;
        public NumberingSeries AssemblyNumber { get; set; } = new NumberingSeries();

        /// <summary>
        /// Moves the parts of another assembly into this one.
        /// </summary>
        public bool Add(Assembly assembly)
        {
            if (assembly == null || ReferenceEquals(assembly, this))
            {
                return false;
            }
            foreach (var part in assembly.GetParts())
            {
                part.SetAssembly(this);
            }
            assembly.Delete();
            return true;
        }

        public ModelObject GetMainObject() => Main;

        public List<Part> GetParts()
        {
            lock (ModelStore.Lock) return ModelStore.Objects.Values.OfType<Part>().Where(x => ReferenceEquals(x.GetAssembly(), this)).OrderBy(x => x.Identifier.ID).ToList();
        }

    }

    public class BooleanPart : ModelObject
    {
        public enum BooleanTypeEnum { BOOLEAN_CUT, BOOLEAN_ADD, BOOLEAN_WELDPREP }

        public BooleanTypeEnum Type { get; set; }

        public new ModelObject Father
        {
            get => base.Father;
            set => base.Father = value;
        }

        public Part OperativePart { get; private set; }

        public bool SetOperativePart(Part part)
        {
            OperativePart = part;
            return part != null;
        }
    }

    public class Polygon
    {
        public ArrayList Points { get; set; } = new ArrayList();
    }

    public class ComponentInput : IEnumerable
    {
        private readonly List<object> inputs = new List<object>();

        public bool AddInputPolygon(Polygon polygon)
        {
            inputs.Add(polygon);
            return true;
        }

        public IEnumerator GetEnumerator() => inputs.GetEnumerator();
    }

    public abstract class BaseComponent : ModelObject
    {
        private readonly Dictionary<string, object> attributes = new Dictionary<string, object>();

        public string Name { get; set; } = string.Empty;
        public int Number { get; set; }

        public bool SetAttribute(string name, string value)
        {
            attributes[name] = value;
            return true;
        }

        public bool GetAttribute(string name, ref string value)
        {
            if (attributes.TryGetValue(name, out var stored) && stored is string text)
            {
                value = text;
                return true;
            }
            return false;
        }

        internal IReadOnlyDictionary<string, object> Attributes => attributes;
    }

    /// <summary>
    /// A component: inserting or modifying it runs its plug-in with its input, and what the plug-in
    /// inserts becomes its children. Modify runs the plug-in again on fresh children.
    /// </summary>
    public class Component : BaseComponent
    {
        private ComponentInput input = new ComponentInput();

        public bool SetComponentInput(ComponentInput input)
        {
            this.input = input;
            return true;
        }

        public override bool Insert()
        {
            base.Insert();
            return Plugins.PluginRunner.Run(this, input);
        }

        public override bool Modify()
        {
            if (!Exists)
            {
                return false;
            }
            foreach (var child in Children)
            {
                child.Delete();
            }
            return Plugins.PluginRunner.Run(this, input);
        }
    }

    public class CustomPart : BaseComponent
    {
        public Position Position { get; set; } = new Position();

        /// <summary>
        /// The points are ignored and only checked for null. Tekla's SetInputPositions sets where
        /// the custom part is placed.
        /// </summary>
        public bool SetInputPositions(Point start, Point end) => start != null && end != null;
    }
}

namespace Tekla.Structures.Model.UI
{
    /// <summary>
    /// Returns what its caller queued: the points and objects a user would pick.
    /// </summary>
    public class Picker
    {
        public enum PickPointEnum { PICK_ONE_POINT, PICK_TWO_POINTS, PICK_POLYGON, PICK_LINE }
        public enum PickObjectEnum { PICK_ONE_OBJECT, PICK_ONE_PART, PICK_ONE_REINFORCEMENT }

        private static readonly Queue<ArrayList> points = new Queue<ArrayList>();
        private static readonly Queue<ModelObject> objects = new Queue<ModelObject>();

        /// <summary>
        /// The points the next PickPoints returns.
        /// </summary>
        public static void QueuePoints(params Geometry3d.Point[] picked)
        {
            lock (points) points.Enqueue(new ArrayList(picked));
        }

        /// <summary>
        /// The object the next PickObject returns.
        /// </summary>
        public static void QueueObject(ModelObject picked)
        {
            lock (objects) objects.Enqueue(picked);
        }

        public ArrayList PickPoints(PickPointEnum type, string prompt)
        {
            lock (points)
            {
                if (points.Count == 0)
                {
                    throw new ApplicationException("User interrupt");
                }
                return points.Dequeue();
            }
        }

        public ModelObject PickObject(PickObjectEnum type, string prompt)
        {
            lock (objects)
            {
                if (objects.Count == 0)
                {
                    throw new ApplicationException("User interrupt");
                }
                return objects.Dequeue();
            }
        }
    }

    /// <summary>
    /// Sets what is selected in the model.
    /// </summary>
    public class ModelObjectSelector
    {
        public bool Select(ArrayList objects)
        {
            lock (ModelStore.Lock)
            {
                ModelStore.Selection.Clear();
                ModelStore.Selection.AddRange(objects.OfType<ModelObject>());
            }
            return true;
        }
    }
}

namespace Tekla.Structures.Model
{
    public abstract class Reinforcement : ModelObject
    {
        public new ModelObject Father
        {
            get => base.Father;
            set => base.Father = value;
        }

        public string Name { get; set; } = string.Empty;
        public string Grade { get; set; } = string.Empty;
        public int Class { get; set; }
    }

    /// <summary>
    /// A single bar along its polygon, on its father part.
    /// </summary>
    public class SingleRebar : Reinforcement
    {
        public Polygon Polygon { get; set; } = new Polygon();
        public string Size { get; set; } = string.Empty;
    }
}
