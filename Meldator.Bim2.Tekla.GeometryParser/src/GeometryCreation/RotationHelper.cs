/*
 * Builds Tekla transformation matrices for placing product parts: chained rotation sets from an
 * origin, and the turn that points a product along a picked direction. The matrices are used as
 * 4×3 transforms whose rows 0–2 rotate a point and whose row 3 is added as a translation.
 * Multiply(A, B) gives the transform that applies A first and then B, and each of the other
 * methods builds its result through it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;

namespace Meldator.Bim2.Tekla.GeometryParser.GeometryCreation
{
    public static class RotationHelper
    {
        public static List<Vector3> ApplyRotations(Origin origin, List<Vector3> points)
        {
            Matrix finalMatrix = new Matrix();

            // Rotation sets are chained in list order, each applied after the ones before it; with
            // an empty list the new starting matrix is used unchanged. Within a set, the turn by
            // -Alpha about Z comes first, then Beta about X, then Gamma about Y.
            foreach (var rotation in origin.Rotations)
            {
                // Create Transformation matrix for each rotation:
                // https://de.wikipedia.org/wiki/Transformationsmatrix#Rotationsmatrizen_(orthogonal)
                var matrixAlpha = MatrixFactory.Rotate(-rotation.Alpha, new Vector(0, 0, 1));
                var matrixBeta = MatrixFactory.Rotate(rotation.Beta, new Vector(1, 0, 0));
                var matrixGamma = MatrixFactory.Rotate(rotation.Gamma, new Vector(0, 1, 0));

                // Chain up the rotations on each axis to calculate a final matrix:
                // https://math.stackexchange.com/questions/1016304/how-to-find-rotation-matrix-of-a-line/1016344#1016344
                var matrixRotation = Multiply(matrixAlpha, matrixBeta, matrixGamma);
                finalMatrix = Multiply(finalMatrix, matrixRotation);
            }

            // Only rotations are applied and no translation is set, so the points turn about the
            // coordinate origin.
            var newPoints = finalMatrix.Transform(points.Select(p => p.ToPoint()).ToList())
                    .Select(p => p.ToVector3())
                    .ToList();

            return newPoints;
        }

        public static Matrix GetOriginMatrix(Origin origin)
        {
            Matrix finalMatrix = new Matrix();

            foreach (var rotation in origin.Rotations)
            {
                // Create Transformation matrix for each rotation:
                // https://de.wikipedia.org/wiki/Transformationsmatrix#Rotationsmatrizen_(orthogonal)
                var matrixAlpha = MatrixFactory.Rotate(-rotation.Alpha, new Vector(0, 0, 1));
                var matrixBeta = MatrixFactory.Rotate(rotation.Beta, new Vector(1, 0, 0));
                var matrixGamma = MatrixFactory.Rotate(rotation.Gamma, new Vector(0, 1, 0));

                // Chain up the rotations on each axis to calculate a final matrix:
                // https://math.stackexchange.com/questions/1016304/how-to-find-rotation-matrix-of-a-line/1016344#1016344
                var matrixRotation = Multiply(matrixAlpha, matrixBeta, matrixGamma);
                finalMatrix = Multiply(finalMatrix, matrixRotation);
            }

            // After the rotations are chained, the origin's coordinates, scaled by 1000, overwrite
            // the translation row.
            finalMatrix[3, 0] = origin.X * 1000;
            finalMatrix[3, 1] = origin.Y * 1000;
            finalMatrix[3, 2] = origin.Z * 1000;

            return finalMatrix;
        }

        public static Matrix GetRotationMatrix(Vector3 startPoint, Vector3 endPoint, double AngleY)
        {
            var selectionDirection = endPoint - startPoint;

            var unitSelectionDirection = selectionDirection.GetNormalized();

            var unitDirectionXY = new UnitVector2(1, 0);

            // Components that round to zero at five decimals count as zero. A vertical direction
            // therefore keeps the default XY direction (1, 0) instead of normalising a zero
            // vector; the same holds for XZ below.
            if (Math.Round(unitSelectionDirection.X, 5) != 0 || Math.Round(unitSelectionDirection.Y, 5) != 0)
            {
                unitDirectionXY = new Vector2(unitSelectionDirection.X, unitSelectionDirection.Y).GetNormalized();
            }

            var unitDirectionXZ = new UnitVector2(1, 0);

            if (Math.Round(unitSelectionDirection.X, 5) != 0 || Math.Round(unitSelectionDirection.Z, 5) != 0)
            {
                unitDirectionXZ = new Vector2(unitSelectionDirection.X, unitSelectionDirection.Z).GetNormalized();
            }

            // Heading is measured from +Y: a direction along +Y gives 0 and one along +X gives
            // -π/2. Tilt is the XZ angle reduced modulo π.
            double headingAngle = (-Math.PI / 2) + Math.Atan2(unitDirectionXY.Y, unitDirectionXY.X);
            double tiltAngle = Math.Atan2(unitDirectionXZ.Y, unitDirectionXZ.X) % (Math.PI);

            // (dy, dx) is the XY direction turned a quarter turn, about (-y, x) for (x, y),
            // flipped so dx is not negative. It serves as the tilt axis, lying horizontal and
            // across the direction; for example, a direction along ±X gives an axis of about (0,
            // 1, 0).
            double dy = unitDirectionXY.X * Math.Cos(Math.PI / 2) - unitDirectionXY.Y * Math.Sin(Math.PI / 2);
            double dx = unitDirectionXY.X * Math.Sin(Math.PI / 2) + unitDirectionXY.Y * Math.Cos(Math.PI / 2);

            if (dx < 0)
            {
                dx *= -1;
                dy *= -1;
            }

            // Tilt is folded into [-π/2, π/2]: a value within rounding of ±π becomes 0, and for
            // example 3π/4 becomes -π/4.
            if (Math.Abs(Math.Round(tiltAngle, 3)) == Math.Round(Math.PI, 3))
            {
                tiltAngle = 0.0;
            }
            else if (Math.Abs(tiltAngle) > Math.PI / 2)
            {
                tiltAngle -= Math.Sign(tiltAngle) * Math.PI;
            }
            //Create Transformation matrix
            //https://de.wikipedia.org/wiki/Transformationsmatrix#Rotationsmatrizen_(orthogonal)
            var matrix1 = MatrixFactory.Rotate((AngleY / 180) * Math.PI, new Vector(0, 1, 0));
            var matrix2 = MatrixFactory.Rotate(-headingAngle, new Vector(0, 0, 1));
            var matrix3 = MatrixFactory.Rotate(tiltAngle, new Vector(dy, dx, 0));

            //Chain up the rotations on each axis to calculate a final matrix
            //https://math.stackexchange.com/questions/1016304/how-to-find-rotation-matrix-of-a-line/1016344#1016344
            var finalMatrix = Multiply(matrix1, matrix2, matrix3);

            return finalMatrix;
        }

        public static Matrix Multiply(Matrix A, Matrix B)
        {
            var C = new Matrix();
            // Only columns 0–2 are computed, as in a 4×3 matrix: each row of A is multiplied by
            // B's rotation part, and B's translation row is then added to row 3. Example: chaining
            // a translation by -P, a rotation R and a translation by P maps a point x to (x - P)R
            // + P.
            for (var r = 0; r < 3; r++)
            {
                for (var c = 0; c < 4; c++)
                {
                    C[c, r] = A[c, 0] * B[0, r] + A[c, 1] * B[1, r] + A[c, 2] * B[2, r];
                }

                C[3, r] += B[3, r];
            }
            return C;
        }
        public static Matrix Multiply(Matrix A, Matrix B, Matrix C)
        {
            return Multiply(Multiply(A, B), C);
        }
    }
}
