/*
 * Turns a revolve part description into Revit revolved geometry. Create copies the part's axis,
 * sweep angle, cutouts and origins into this object's state and converts the profile into a curve
 * loop on a plane chosen from the axis. CreateSolid reads that state, so Create must run before
 * it. When MainObject is true, Create also hands off to the base class to build the main object
 * with its cutouts.
 */
using Autodesk.Revit.DB;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Part;
using Meldator.Bim2.Revit.GeometryParser;
using Meldator.Bim2.Revit.GeometryParser.GeometryCreation.Converter;
using Meldator.Bim2.Revit.GeometryParser.GeometryCreation.Helpers;
using System.Collections.Generic;

namespace Meldator.Bim2.Revit.GeometryParser.GeometryCreation.BaseObjects
{
    public class RevolveObject : BaseObject
    {
        private Document Document { get; set; }
        protected Revolve Revolve { get; set; }
        public CurveLoop ProfileCurveLoop { get; set; }
        public XYZ AxisOrigin { get; set; }
        public XYZ AxisDirections { get; set; }
        public XYZ ProfilePlaneNormal { get; set; }
        public double SweepAngle { get; set; }


        public override ComponentType Type => ComponentType.Revolve;
        public override string Name { get; set; } = "Revolve";

        public RevolveObject(Revolve revolve, Document document)
        {
            Revolve = revolve;
            Document = document;
        }

        public override   bool Create(XYZ insertionPoint, Transform insertionRotation, FamilyElementVisibility visibility, FamilyParameter customVisParam, bool MainObject = true)
        {
            InsertionPoint = insertionPoint;
            InsertionRotation = insertionRotation;
            LOGVisibility = visibility;
            Cutouts = Revolve.Cutout;
            Origins = Revolve.Origins;

            AxisOrigin = Revolve.AxisOrigin.ToXYZ();
            // Normalizing first lets the check below compare Y against exactly 1 whatever the
            // stored axis length.
            AxisDirections = Revolve.AxisDirections.ToXYZ().Normalize();

            // Profile plane defaults to the XZ plane; an axis along Y would lie in that plane, so
            // the XY plane is used then. Only an exact Y of 1 or -1 switches it.
            ProfilePlaneNormal = XYZ.BasisY;
            // An axis of (0,5,0) normalizes to (0,1,0), so the XY plane is used; (0.1,1,0)
            // normalizes to a Y of about 0.995 and keeps the XZ plane.
            if (System.Math.Abs(AxisDirections.Y) == 1)
            {
                ProfilePlaneNormal = XYZ.BasisZ;
            }

            SweepAngle = Revolve.SweepAngle;

            ProfileCurveLoop = ProfileConverter.ToCurveLoop(Revolve.Profile, ProfilePlaneNormal);

            if (MainObject)
            {
                CreateMainObjectWithCutouts(Document, customVisParam);
            }

            return false;
        }

        public override Solid CreateSolid(Origin origin)
        {
            // The frame sits at the axis origin with the world basis vectors, each moved by
            // origin.
            Frame frame = new Frame(AxisOrigin.ToOrigin(origin), XYZ.BasisX.ToOrigin(origin), XYZ.BasisY.ToOrigin(origin), XYZ.BasisZ.ToOrigin(origin));

            // The copy lets ToOrigin move this loop while ProfileCurveLoop stays as Create built
            // it for later calls.
            CurveLoop curveLoop = CurveLoop.CreateViaCopy(ProfileCurveLoop);
            curveLoop.ToOrigin(origin);

            IList<CurveLoop> curveLoops = new List<CurveLoop>() { curveLoop };


            // Revit revolves about the frame's Z axis, here from angle 0 to SweepAngle in radians.
            return GeometryCreationUtilities.CreateRevolvedGeometry(frame, curveLoops, 0, SweepAngle);
        }

    }
}
