/*
 * Places geometry by an Origin, which holds a position and a list of rotations. For each rotation
 * in order, the ToOrigin overloads and GetOriginTransformation turn about Z by Alpha, then X by
 * minus Beta, then Y by minus Gamma, all about axes through the world origin, and only then move
 * by the Origin's position. They apply this to a family form, a CurveLoop in place, a point, or
 * one Transform. Other methods build the insertion offset, flip a cuboid half a turn, compute a
 * placement point on a picked planar face and create a rotated reference plane.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Part;
using Meldator.Bim2.Common.Models.ProductModel.InsertionPoint;
using Meldator.Bim2.Revit.GeometryParser.GeometryCreation.Converter;
using Meldator.Bim2.Revit.Parameters;

namespace Meldator.Bim2.Revit.GeometryParser.GeometryCreation.Helpers
{
    public class TransformHelper
    {
        /// <summary>
        /// Changes the document, so a transaction must be open. The element is rotated about the
        /// world axes, not its own, and then moved by the Origin's position in feet.
        /// </summary>
        public static void ToOrigin<T>(T revitObject, Origin origin, Document document) where T : GenericForm
        {
            Line xAxis = Line.CreateBound(new XYZ(0.0, 0.0, 0.0), new XYZ(1.0, 0.0, 0.0));
            Line yAxis = Line.CreateBound(new XYZ(0.0, 0.0, 0.0), new XYZ(0.0, 1.0, 0.0));
            Line zAxis = Line.CreateBound(new XYZ(0.0, 0.0, 0.0), new XYZ(0.0, 0.0, 1.0));

            XYZ translation = origin.ToXYZ();

            foreach (var rotation in origin.Rotations)
            {
                RotateElement(revitObject, zAxis, rotation.Alpha, document);
                RotateElement(revitObject, xAxis, -rotation.Beta, document);
                RotateElement(revitObject, yAxis, -rotation.Gamma, document);
            }

            ElementTransformUtils.MoveElement(document, revitObject.Id, translation);

        }

        private static void RotateElement<T>(T revitObject, Line axis, double angle, Document document) where T : GenericForm
        {
            // An angle of exactly plus or minus π is applied as two half turns. The test is exact,
            // so a value that is off by rounding takes the single turn.
            if (Math.Abs(angle) == Math.PI)
            {
                ElementTransformUtils.RotateElement(document, revitObject.Id, axis, angle / 2);
                ElementTransformUtils.RotateElement(document, revitObject.Id, axis, angle / 2);
            }
            else
            {
                ElementTransformUtils.RotateElement(document, revitObject.Id, axis, angle);
            }
        }

        public static void ToOrigin(CurveLoop curveLoop, Origin origin)
        {

            XYZ translationVector = origin.ToXYZ();
            Transform translationTransform;
            foreach (var rotation in origin.Rotations)
            {
                var transformX = Transform.CreateRotation(XYZ.BasisX, -rotation.Beta);
                var transformY = Transform.CreateRotation(XYZ.BasisY, -rotation.Gamma);
                var transformZ = Transform.CreateRotation(XYZ.BasisZ, rotation.Alpha);

                curveLoop.Transform(transformZ);
                curveLoop.Transform(transformX);
                curveLoop.Transform(transformY);
            }
            translationTransform = Transform.CreateTranslation(translationVector);
            curveLoop.Transform(translationTransform);
        }

        public static XYZ ToOrigin(XYZ point, Origin origin)
        {

            XYZ translatedPoint = point;
            XYZ translationVector = origin.ToXYZ();

            foreach (var rotation in origin.Rotations)
            {
                var transformX = Transform.CreateRotation(XYZ.BasisX, -rotation.Beta);
                var transformY = Transform.CreateRotation(XYZ.BasisY, -rotation.Gamma);
                var transformZ = Transform.CreateRotation(XYZ.BasisZ, rotation.Alpha);

                translatedPoint = transformZ.OfPoint(translatedPoint);
                translatedPoint = transformX.OfPoint(translatedPoint);
                translatedPoint = transformY.OfPoint(translatedPoint);

            }
            translatedPoint = Transform.CreateTranslation(translationVector).OfPoint(translatedPoint);

            return translatedPoint;
        }

        /// <summary>
        /// Builds one transform that matches the order used by the other ToOrigin overloads.
        /// Multiply applies the right-hand operand first, so each step runs Z, then X, then Y, and
        /// earlier rotations run before later ones.
        /// </summary>
        public static Transform GetOriginTransformation(Origin origin)
        {
            XYZ translationVector = origin.ToXYZ();
            Transform translation = Transform.Identity;
            foreach (var rotation in origin.Rotations)
            {
                var transformX = Transform.CreateRotation(XYZ.BasisX, -rotation.Beta);
                var transformY = Transform.CreateRotation(XYZ.BasisY, -rotation.Gamma);
                var transformZ = Transform.CreateRotation(XYZ.BasisZ, rotation.Alpha);
                translation = transformY.Multiply(transformX).Multiply(transformZ).Multiply(translation);
            }
            // The translation is multiplied on the left, so it applies after every rotation.
            translation = Transform.CreateTranslation(translationVector).Multiply(translation);
            return translation;
        }


        public static Transform GetInsertionTransformation(InsertionPoint insertionPoint)
        {
            Transform translation = Transform.Identity;
            // Moves geometry by minus the insertion offset. Unlike GetPlacePoint, this does not
            // check Offset for null, so Offset must be set.
            translation = Transform.CreateTranslation(-insertionPoint.Offset.ToXYZ()).Multiply(translation);
            return translation;
        }


        public static Transform GetUpsideDownTransform(Cuboid box)
        {
            // The flip axis is parallel to Y through the box's middle in X and Z. For example, X
            // from 0 to 2 and Z from 0 to 1 give middle (1, 0, 0.5), and a point (0, y, 0) maps to
            // (2, y, 1).
            Point3D middle = new Point3D((box.MinPoint.X + box.MaxPoint.X) / 2, 0, (box.MinPoint.Z + box.MaxPoint.Z) / 2);

            var transform1 = Transform.CreateTranslation(-middle.ToXYZ());
            var transform2 = Transform.CreateRotation(XYZ.BasisY, Math.PI);
            var transform3 = Transform.CreateTranslation(middle.ToXYZ());
            var transform4 = transform2.Multiply(transform1);

            return transform3.Multiply(transform4);
        }

        public static Line GetUpsideDownRotationLine(Cuboid box, XYZ insertionOffset)
        {
            Point3D middle = new Point3D((box.MinPoint.X + box.MaxPoint.X) / 2, 0, (box.MinPoint.Z + box.MaxPoint.Z) / 2);
            // The line runs 10 units along +Y from the box middle shifted by insertionOffset,
            // which is the axis of GetUpsideDownTransform moved by that offset.
            var direction = new XYZ(0, 10, 0);
            XYZ origin = middle.ToXYZ() + insertionOffset;
            return Line.CreateBound(origin, origin + direction);
        }


        public static XYZ GetPlacePoint(Reference pickedRef, Origin origin, InsertionPoint insertionPoint, Document doc)
        {
            // The picked reference must be a planar face; otherwise the cast gives null and
            // TransformPoint fails on it.
            var planarFace = doc.GetElement(pickedRef).GetGeometryObjectFromReference(pickedRef) as PlanarFace;

            var insertionOffset = XYZ.Zero;

            if (insertionPoint.Offset != null)
            {
                insertionOffset = insertionPoint.Offset.ToXYZ();
            }

            // Rotations leave the world origin fixed, so ToOrigin of zero is just the Origin's
            // position. That position minus the offset is then laid out in the face's axes at the
            // picked point.
            return TransformHelper.TransformPoint(
                TransformHelper.ToOrigin(XYZ.Zero, origin) - insertionOffset,
                pickedRef.GlobalPoint, planarFace, doc);
        }


        public static XYZ TransformPoint(XYZ point, XYZ origin, PlanarFace face, Document doc)
        {
            var dirX = face.XVector;
            var dirY = face.YVector;
            var normVector = face.FaceNormal;
            // The face-local point is mapped through the face's X, Y and normal directions and
            // then shifted by origin. For example, XVector (0,1,0), YVector (-1,0,0), normal
            // (0,0,1), point (2,3,0) and origin (10,0,0) give (7,2,0).
            double tX = point.X * dirX.X + point.Y * dirY.X + point.Z * normVector.X + origin.X;
            double tY = point.X * dirX.Y + point.Y * dirY.Y + point.Z * normVector.Y + origin.Y;
            double tZ = point.X * dirX.Z + point.Y * dirY.Z + point.Z * normVector.Z + origin.Z;
            return new XYZ(tX, tY, tZ);
        }

        public static ReferencePlane TransformReferencePlane(Document doc, XYZ placePoint, List<Rotation> rotations)
        {
            // The plane is created in the active view at the world origin, so a transaction and an
            // active view are needed. It is rotated there before being moved to placePoint.
            var refPlane = doc.Create.NewReferencePlane(XYZ.Zero, XYZ.BasisX, -XYZ.BasisY, doc.ActiveView);
            foreach (var rotation in rotations)
            {
                var axis = Line.CreateBound(XYZ.Zero, XYZ.Zero.Add(XYZ.BasisX));
                // Here each rotation runs X by minus Beta, then Y by minus Gamma, then Z by Alpha,
                // an order different from the ToOrigin overloads, and zero angles are skipped.
                if (rotation.Beta != 0)
                {
                    ElementTransformUtils.RotateElement(doc, refPlane.Id, axis, -rotation.Beta);
                }


                axis = Line.CreateBound(XYZ.Zero, XYZ.Zero.Add(XYZ.BasisY));
                if (rotation.Gamma != 0)
                {
                    ElementTransformUtils.RotateElement(doc, refPlane.Id, axis, -rotation.Gamma);
                }


                axis = Line.CreateBound(XYZ.Zero, XYZ.Zero.Add(XYZ.BasisZ));
                if (rotation.Alpha != 0)
                {
                    ElementTransformUtils.RotateElement(doc, refPlane.Id, axis, rotation.Alpha);
                }

            }

            ElementTransformUtils.MoveElement(doc, refPlane.Id, placePoint);


            return refPlane;
        }
    }
}
