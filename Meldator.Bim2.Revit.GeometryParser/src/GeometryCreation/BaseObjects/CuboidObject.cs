/*
 * Turns a cuboid model component into an extruded Revit solid. Create uses CuboidConverter to get
 * a bottom profile loop and a height, copies the cuboid's cutouts and origins, and places the
 * geometry through the base class when MainObject is true. CreateSolid extrudes a copy of that
 * profile by the height, along the Z axis as transformed by the origin.
 */
using Autodesk.Revit.DB;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Part;
using Meldator.Bim2.Revit.GeometryParser.GeometryCreation.Converter;
using Meldator.Bim2.Revit.GeometryParser.GeometryCreation.Helpers;
using System;

namespace Meldator.Bim2.Revit.GeometryParser.GeometryCreation.BaseObjects
{
    public class CuboidObject: BaseObject
    {
        Document Document { get; set; }
        /// <summary>
        /// Source component; only Create reads it.
        /// </summary>
        protected Cuboid Cuboid;

        public XYZ MinPoint { get; set; }
        public XYZ MaxPoint { get; set; }
        public CurveLoop ProfileCurveLoop { get; set; }
        public double PathLength { get; set; }
        public override string Name { get; set; } = "Bounding Box";
        public CuboidObject(Cuboid cuboid, Document document)
        {
            Cuboid = cuboid;
            Document = document;
        }
        public override ComponentType Type { get { return ComponentType.Cuboid; } }

        public override bool Create(XYZ insertionPoint, Transform insertionRotation, FamilyElementVisibility visibility, FamilyParameter customVisParam, bool MainObject = true)
        {
            InsertionPoint = insertionPoint;
            InsertionRotation = insertionRotation;

            (ProfileCurveLoop, PathLength) = CuboidConverter.GetCurveLoopBottomCornersAndHeight(Cuboid);
            LOGVisibility = visibility;
            Cutouts = Cuboid.Cutout;
            Origins = Cuboid.Origins;

            if (MainObject)
            {
                CreateMainObjectWithCutouts(Document, customVisParam);
            }

            return false;

        }

        public override Solid CreateSolid(Origin origin)
        {
            // Direction is the difference of two transformed points, so any offset common to both
            // cancels; for example, a pure shift of (5,0,0) still yields (0,0,1).
            var pathVector = TransformHelper.ToOrigin(XYZ.BasisZ, origin)
                     - TransformHelper.ToOrigin(XYZ.Zero, origin);
            var direction = pathVector.Normalize();

            // Copies the stored loop so that the in-place transform below leaves ProfileCurveLoop
            // unchanged for the next origin.
            var profile = CurveLoop.CreateViaCopy(ProfileCurveLoop);

            TransformHelper.ToOrigin(profile, origin);

            var result = GeometryCreationUtilities.
                CreateExtrusionGeometry([profile], direction, PathLength);
            return result;
        }
    }
}
