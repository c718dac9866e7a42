/*
 * Wraps a Tekla custom part together with a beam that only holds points and a name for it. The
 * default constructor lays the beam 1000 mm along X from the origin and gives the custom part a
 * centred position with top rotation. The other constructors start from that and then set a name
 * or the input points. Insert, Select, Modify and Delete act on the custom part alone.
 */
using System.Linq;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;

namespace Meldator.Bim2.TeklaPlugin.GeometryCreation
{
    public class DummyMVX
    {
        private Beam dummyBeam { get; set; } = new Beam();
        private CustomPart CustomPart { get; set; } = new CustomPart();

        public DummyMVX()
        {
            this.dummyBeam.StartPoint = new Point();
            this.dummyBeam.EndPoint = new Point(1000, 0, 0);
            this.dummyBeam.Class = "1";
            this.dummyBeam.Profile.ProfileString = "200*80";
            this.dummyBeam.Material.MaterialString = "DUMMY";
            this.dummyBeam.StartPointOffset = new Offset();
            this.dummyBeam.EndPointOffset = new Offset();
            this.CustomPart.Name = "DummyMVX1";
            this.CustomPart.Number = -1;
            this.CustomPart.Position.Plane = Position.PlaneEnum.MIDDLE;
            this.CustomPart.Position.PlaneOffset = 0.0;
            this.CustomPart.Position.Depth = Position.DepthEnum.MIDDLE;
            this.CustomPart.Position.DepthOffset = 0.0;
            this.CustomPart.Position.RotationOffset = 0.0;
            this.CustomPart.Position.Rotation = Position.RotationEnum.TOP;
        }

        public DummyMVX(string name) : this()
        {
            // The name is written to the beam, while the custom part keeps the name DummyMVX1 set
            // above.
            this.Name = name;
        }

        public DummyMVX(Point startPoint, Point endPoint) : this()
        {
            // A null start or end point becomes a new point at the origin. Unlike the default
            // constructor, this one also passes both points to the custom part as its input
            // positions.
            if (startPoint != null)
            {
                this.dummyBeam.StartPoint = startPoint;
            }
            else
            {
                this.dummyBeam.StartPoint = new Point();
            }
            if (endPoint != null)
            {
                this.dummyBeam.EndPoint = endPoint;
            }
            else
            {
                this.dummyBeam.EndPoint = new Point();
            }
            this.dummyBeam.StartPointOffset = new Offset();
            this.dummyBeam.EndPointOffset = new Offset();
            this.CustomPart.SetInputPositions(this.dummyBeam.StartPoint, this.dummyBeam.EndPoint);
        }

        public Point StartPoint
        {
            get
            {
                return dummyBeam.StartPoint;
            }
            set
            {
                dummyBeam.StartPoint = value;
                // The custom part's inputs are reset to the new start and a point 1000 mm further
                // along X, regardless of the current end point.
                CustomPart.SetInputPositions(value, new Point(value.X + 1000, value.Y, value.Z));
            }
        }

        public Point EndPoint
        {
            get
            {
                return dummyBeam.EndPoint;
            }
            set
            {
                // Only the beam changes; the custom part keeps its earlier input positions.
                dummyBeam.EndPoint = value;
            }
        }

        /// <summary>
        /// Each of these returns the success flag of the matching call on the custom part.
        /// </summary>
        public bool Insert()
        {
            return this.CustomPart.Insert();
        }

        public bool Select()
        {
            return this.CustomPart.Select();
        }

        public bool Modify()
        {
            return this.CustomPart.Modify();
        }

        public bool Delete()
        {
            return this.CustomPart.Delete();
        }

        public string Name
        {
            get => dummyBeam.Name;
            set => dummyBeam.Name = value;
        }
    }
}
