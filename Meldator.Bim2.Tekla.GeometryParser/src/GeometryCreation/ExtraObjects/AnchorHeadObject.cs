/*
 * Attaches an anchor head part to a rebar by building one transform matrix and passing it to the
 * shared part creator, which places the part at the origin under that matrix. When the head sits
 * at the rebar end, the incoming rotations are first combined with a rotation by the bend's end
 * angle about Y and a quarter turn about Z, then moved to the bend end point. Every head is then
 * moved by the given point and combined with the existing rotations. Any exception makes the
 * method return false instead of propagating.
 */
using System;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Part;
using Meldator.Bim2.Common.Models.ProductModel.Converters.Bim;
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using Matrix = Tekla.Structures.Geometry3d.Matrix;
using Vector3 = Tekla.Common.Geometry.Vector3;

namespace Meldator.Bim2.Tekla.GeometryParser.GeometryCreation.ExtraObjects
{
    public class AnchorHeadObject
    {
        public bool CreateAnchorHead(Rebar rebar, global::Tekla.Structures.Geometry3d.Matrix rotations,
            global::Tekla.Structures.Geometry3d.Matrix existingRotations, Vector3 point,
            BendCodeConverter bendCodeConverter)
        {
            try
            {
                // Stays empty unless the head is at the end and the end angle is zero; then it is
                // sent to CreatePart as the marker "AnchorHeadPositionFix".
                string coupler = "";

                global::Tekla.Structures.Geometry3d.Matrix existing = new global::Tekla.Structures.Geometry3d.Matrix();
                global::Tekla.Structures.Geometry3d.Matrix translation = new global::Tekla.Structures.Geometry3d.Matrix();

                if (rebar.IsAnchorHeadPositionEnd)
                {
                    if (bendCodeConverter.EndAngle == 0)
                    {
                        coupler = "AnchorHeadPositionFix";
                    }
                    var endRotation = MatrixFactory.Rotate(bendCodeConverter.EndAngle, new global::Tekla.Structures.Geometry3d.Vector(0, 1, 0));
                    existing = MatrixFactory.Rotate(Math.PI / 2, new global::Tekla.Structures.Geometry3d.Vector(0, 0, 1));
                    rotations = RotationHelper.Multiply(existing, endRotation, rotations);

                    existing = new Matrix();
                    // Row 3 of the matrix holds the translation, and the bend end point is scaled
                    // by 1000, so an EndPoint.X of 0.25 becomes an offset of 250.
                    existing[3, 0] += bendCodeConverter.EndPoint.X * 1000;
                    existing[3, 1] += bendCodeConverter.EndPoint.Y * 1000;
                    existing[3, 2] += bendCodeConverter.EndPoint.Z * 1000;
                    rotations = RotationHelper.Multiply(rotations, existing);

                }
                translation = new Matrix();
                translation[3, 0] += point.X;
                translation[3, 1] += point.Y;
                translation[3, 2] += point.Z;
                rotations = RotationHelper.Multiply(rotations, translation);

                // The existing rotations are applied last, after the end and point offsets, so all
                // of those offsets are taken in the local frame.
                rotations = RotationHelper.Multiply(rotations, existingRotations);

                return MeldatorObject.PartsCreatorInstance.CreatePart(new Vector3(), rotations, rebar.AnchorHead,
                    coupler);
            }
            catch (Exception)
            {
                // The failure is hidden from the caller, so false is the only sign that the matrix
                // maths or the part creation threw.
                return false;
            }
        }
    }
}
