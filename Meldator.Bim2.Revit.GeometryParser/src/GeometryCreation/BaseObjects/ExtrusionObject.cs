/*
 * Turns an extrusion model component, given as profile points and a path, into a Revit solid.
 * Create takes the path's first and last points as start and end and derives the direction and
 * length from their difference. It then builds the profile loop from the points and that direction
 * through ProfileConverter, and copies the cutouts and origins. When MainObject is true, the base
 * class places the geometry. CreateSolid extrudes a copy of the profile along the path direction
 * as transformed by the origin.
 */
using Autodesk.Revit.DB;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Part;
using Meldator.Bim2.Revit.GeometryParser.GeometryCreation.Converter;
using Meldator.Bim2.Revit.GeometryParser.GeometryCreation.Helpers;
using System.Collections.Generic;
using System.Linq;
using Extrusion = Meldator.Bim2.Common.Models.ProductModel.Bim.Part.Extrusion;

namespace Meldator.Bim2.Revit.GeometryParser.GeometryCreation.BaseObjects
{
    public class ExtrusionObject : BaseObject
    {
        Document Document { get; set; }
        protected Extrusion Extrusion { get; set; }
        public Element RevitObject { get; set; }

        public double PathLength { get; set; }
        public XYZ PathStart { get; set; }
        public XYZ PathEnd { get; set; }
        public XYZ PathDirection { get; set; }
        public List<ProfilePoint> Points { get; set; }
        public CurveLoop ProfileCurveLoop { get; set; }
        public override ComponentType Type { get { return ComponentType.Extrusion; } }
        public override string Name { get; set; } = "Extrusion";
        public ExtrusionObject(Extrusion extrusion, Document document)
        {
            Extrusion = extrusion;
            Document = document;
        }

        public override bool Create(XYZ insertionPoint, Transform insertionRotation, FamilyElementVisibility visibility, FamilyParameter customVisParam, bool MainObject = true)
        {
            InsertionPoint = insertionPoint;
            InsertionRotation = insertionRotation;

            Points = Extrusion.Profile;
            LOGVisibility = visibility;
            // Only the two ends of the path are used, so intermediate path points do not affect
            // the solid; the path must not be empty, because First and Last throw on an empty
            // sequence.
            PathStart = Extrusion.Path.First().ToXYZ();
            PathEnd = Extrusion.Path.Last().ToXYZ();
            // Example: start (0,0,0) and end (0,0,3) give direction (0,0,1) and length 3.
            var path = PathEnd - PathStart;
            PathDirection = path.Normalize();
            PathLength = path.GetLength();
            Cutouts = Extrusion.Cutout;
            Origins = Extrusion.Origins;

            ProfileCurveLoop = ProfileConverter.ToCurveLoop(Points, PathDirection);

            if (MainObject)
            {
                CreateMainObjectWithCutouts(Document, customVisParam);
            }

            return true;
        }

        public override Solid CreateSolid(Origin origin)
        {
            // Both path ends are transformed before subtracting, so the direction follows the
            // origin while any common offset cancels; the length stays PathLength.
            var pathVector = TransformHelper.ToOrigin(PathEnd, origin)
                     - TransformHelper.ToOrigin(PathStart, origin);
            var direction = pathVector.Normalize();

            // Copied so that the in-place transform below leaves the stored loop intact for later
            // origins.
            var profile = CurveLoop.CreateViaCopy(ProfileCurveLoop);
            
            TransformHelper.ToOrigin(profile, origin);

            var result = GeometryCreationUtilities.
                CreateExtrusionGeometry([profile], direction, PathLength);
            return result;
        }

        public object Clone()
        {
            return this;
        }
    }
}
