// Stand-in for Tekla Structures' Tekla.Structures.Geometry3d: points, vectors, 4x3 matrices (row 3 the
// translation, points as row vectors), lines, arcs and breps, computed for real.
using System;
using System.Collections.Generic;

namespace Tekla.Structures.Geometry3d
{
    public class Point
    {
        public double X;
        public double Y;
        public double Z;

        public Point()
        {
        }

        public Point(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public Point(Point point) : this(point.X, point.Y, point.Z)
        {
        }

        public static Point operator +(Point a, Point b) => new Point(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Point operator -(Point a, Point b) => new Point(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

        public static bool operator ==(Point a, Point b) => ReferenceEquals(a, b) || (a is not null && b is not null && a.X == b.X && a.Y == b.Y && a.Z == b.Z);
        public static bool operator !=(Point a, Point b) => !(a == b);

        public override bool Equals(object obj) => obj is Point other && this == other;
        public override int GetHashCode() => HashCode.Combine(X, Y, Z);
        public override string ToString() => $"({X:0.###}, {Y:0.###}, {Z:0.###})";
    }

    public class Vector : Point
    {
        public Vector()
        {
        }

        public Vector(double x, double y, double z) : base(x, y, z)
        {
        }

        public Vector(Point point) : base(point)
        {
        }

        public double GetLength() => Math.Sqrt(X * X + Y * Y + Z * Z);

        public Vector GetNormal()
        {
            var length = GetLength();
            return length == 0 ? new Vector() : new Vector(X / length, Y / length, Z / length);
        }

        public double Dot(Vector other) => X * other.X + Y * other.Y + Z * other.Z;

        public double GetAngleBetween(Vector other)
        {
            var lengths = GetLength() * other.GetLength();
            return lengths == 0 ? 0 : Math.Acos(Math.Max(-1, Math.Min(1, Dot(other) / lengths)));
        }

        public static Vector operator *(Vector v, double f) => new Vector(v.X * f, v.Y * f, v.Z * f);
    }

    /// <summary>
    /// A 4x3 matrix: rows 0 to 2 the axes, row 3 the translation; a point is a row vector.
    /// A new matrix is the identity.
    /// </summary>
    public class Matrix
    {
        private readonly double[,] values = { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 }, { 0, 0, 0 } };

        public double this[int row, int column]
        {
            get => values[row, column];
            set => values[row, column] = value;
        }

        public Point Transform(Point p) => new Point(
            p.X * this[0, 0] + p.Y * this[1, 0] + p.Z * this[2, 0] + this[3, 0],
            p.X * this[0, 1] + p.Y * this[1, 1] + p.Z * this[2, 1] + this[3, 1],
            p.X * this[0, 2] + p.Y * this[1, 2] + p.Z * this[2, 2] + this[3, 2]);
    }

    public static class MatrixFactory
    {
        /// <summary>
        /// Rotation by the angle (radians, clockwise seen from the axis' tip) about the axis through the origin.
        /// </summary>
        public static Matrix Rotate(double angle, Vector axis)
        {
            var u = axis.GetNormal();
            var c = Math.Cos(angle);
            var s = -Math.Sin(angle);
            var t = 1 - c;
            // Column form R; the row-vector matrix is its transpose.
            double[,] r =
            {
                { t * u.X * u.X + c, t * u.X * u.Y - s * u.Z, t * u.X * u.Z + s * u.Y },
                { t * u.X * u.Y + s * u.Z, t * u.Y * u.Y + c, t * u.Y * u.Z - s * u.X },
                { t * u.X * u.Z - s * u.Y, t * u.Y * u.Z + s * u.X, t * u.Z * u.Z + c }
            };
            var matrix = new Matrix();
            for (var row = 0; row < 3; row++)
            {
                for (var column = 0; column < 3; column++)
                {
                    matrix[row, column] = r[column, row];
                }
            }
            return matrix;
        }
    }

    public class Line
    {
        public Line(Point p1, Point p2)
        {
            Origin = new Point(p1);
            Direction = new Vector(p2 - p1);
        }

        public Point Origin { get; set; }
        public Vector Direction { get; set; }
    }

    public class LineSegment
    {
        public LineSegment(Point start, Point end)
        {
            StartPoint = start;
            EndPoint = end;
        }

        public Point StartPoint { get; set; }
        public Point EndPoint { get; set; }

        public double Length() => new Vector(EndPoint - StartPoint).GetLength();
    }

    public static class Intersection
    {
        /// <summary>
        /// The shortest segment between two lines; null for parallel lines.
        /// </summary>
        public static LineSegment LineToLine(Line line1, Line line2)
        {
            var d1 = line1.Direction;
            var d2 = line2.Direction;
            var w = new Vector(line1.Origin - line2.Origin);
            double a = d1.Dot(d1), b = d1.Dot(d2), c = d2.Dot(d2), d = d1.Dot(w), e = d2.Dot(w);
            var denominator = a * c - b * b;
            if (Math.Abs(denominator) < 1e-12)
            {
                return null;
            }
            var s = (b * e - c * d) / denominator;
            var t = (a * e - b * d) / denominator;
            return new LineSegment(line1.Origin + d1 * s, line2.Origin + d2 * t);
        }
    }

    /// <summary>
    /// An arc around a centre, from its start point counter-clockwise about the normal by the angle (radians).
    /// </summary>
    public class Arc
    {
        public Arc(Point centerPoint, Point startPoint, Vector normal, double angle)
        {
            CenterPoint = new Point(centerPoint);
            StartPoint = new Point(startPoint);
            Normal = normal.GetNormal();
            Angle = angle;
        }

        public Point CenterPoint { get; }
        public Point StartPoint { get; }
        public Vector Normal { get; }
        public double Angle { get; }
        public double Radius => new Vector(StartPoint - CenterPoint).GetLength();
        public Point EndPoint => MatrixFactory.Rotate(-Angle, Normal).Transform(StartPoint - CenterPoint) + CenterPoint;
    }

    public class CoordinateSystem
    {
    }

    /// <summary>
    /// A solid of vertices and faces; each face an outer wire of vertex indexes, with inner wires by face.
    /// </summary>
    public class FacetedBrep
    {
        public FacetedBrep(Vector[] vertices, int[][] outerWires, IDictionary<int, int[][]> innerWires)
        {
            Vertices = vertices;
            OuterWires = outerWires;
            InnerWires = innerWires;
        }

        public Vector[] Vertices { get; }
        public int[][] OuterWires { get; }
        public IDictionary<int, int[][]> InnerWires { get; }
    }
}
