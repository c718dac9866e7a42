// Stand-in for the Tekla helper library the code names Develoh.Bim.TS (also Syneria.Bim.TS), which no
// registry serves: model objects placed by Vector3 points that make the matching Tekla objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;

namespace Develoh.Bim.TS.ModelObjects
{
    internal static class Points
    {
        internal static Point ToPoint(this Vector3 vector) => new Point(vector.X, vector.Y, vector.Z);

        internal static Vector3 ToVector3(this Point point) => new Vector3(point.X, point.Y, point.Z);
    }

    /// <summary>
    /// A beam between its two points.
    /// </summary>
    public class Beam3 : Beam
    {
        public Beam3()
        {
        }

        public Beam3(Vector3 startPoint, Vector3 endPoint)
        {
            StartPoint = startPoint;
            EndPoint = endPoint;
        }

        public new Vector3 StartPoint
        {
            get => base.StartPoint.ToVector3();
            set => base.StartPoint = value.ToPoint();
        }

        public new Vector3 EndPoint
        {
            get => base.EndPoint.ToVector3();
            set => base.EndPoint = value.ToPoint();
        }

        public Part GetTeklaPart() => this;
    }

    /// <summary>
    /// A polybeam through its points, each with the chamfer at that point.
    /// </summary>
    public class PolyBeam3 : PolyBeam
    {
        public List<Tuple<Vector3, Chamfer>> Points
        {
            get => Contour.Cast<Tuple<Point, Chamfer>>().Select(x => Tuple.Create(x.Item1.ToVector3(), x.Item2)).ToList();
            set => Contour = new ArrayList(value.Select(x => Tuple.Create(x.Item1.ToPoint(), x.Item2)).ToList());
        }

        public Part GetTeklaPart() => this;
    }

    /// <summary>
    /// A part extruded from its profile points: a contour plate as thick as its profile.
    /// </summary>
    public class Extrusion3
    {
        public ContourPlate extrusionPart { get; } = new ContourPlate();

        public List<Vector3> Points { get; set; } = new List<Vector3>();

        public string Name
        {
            get => extrusionPart.Name;
            set => extrusionPart.Name = value;
        }

        public string Class
        {
            get => extrusionPart.Class;
            set => extrusionPart.Class = value;
        }

        public Material Material => extrusionPart.Material;
        public Profile Profile => extrusionPart.Profile;
        public Position Position => extrusionPart.Position;

        public bool Insert()
        {
            extrusionPart.Contour = new ArrayList(Points.Select(x => x.ToPoint()).ToList());
            return extrusionPart.Insert();
        }

        public bool Modify() => extrusionPart.Modify();

        public bool Delete() => extrusionPart.Delete();

        public Part GetTeklaPart() => extrusionPart;
    }

    /// <summary>
    /// A single rebar along its points on its father part; the points give its polygon when inserted.
    /// </summary>
    public class SingleRebar3 : SingleRebar
    {
        public SingleRebar3(ModelObject father)
        {
            Father = father;
        }

        public List<Vector3> Points { get; set; } = new List<Vector3>();

        public new double Size { get; set; }

        public double BendRadius { get; set; }

        public override bool Insert()
        {
            Polygon = new Polygon { Points = new ArrayList(Points.Select(x => x.ToPoint()).ToList()) };
            base.Size = Size.ToString(System.Globalization.CultureInfo.InvariantCulture);
            return base.Insert();
        }
    }
}

namespace Develoh.Bim.TS.Helpers
{
    public static class ModelObjectExtensions
    {
        /// <summary>
        /// The user property as text; empty when it is not set.
        /// </summary>
        public static string GetStringUserProperty(this ModelObject modelObject, string name)
        {
            var value = string.Empty;
            modelObject.GetUserProperty(name, ref value);
            return value;
        }

        /// <summary>
        /// Sets a user attribute that the environment need not define beforehand.
        /// </summary>
        public static bool SetDynamicAttribute(this Part part, string name, string value) => part.SetUserProperty(name, value);
    }
}
