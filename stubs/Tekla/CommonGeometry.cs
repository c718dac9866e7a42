// Stand-in for Tekla Structures' Tekla.Common.Geometry: vectors, planes, segments, angles and arcs, computed for real.
using System;

namespace Tekla.Common.Geometry
{
    public struct Vector3 : IEquatable<Vector3>
    {
        public Vector3(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public double GetLength() => Math.Sqrt(X * X + Y * Y + Z * Z);

        public UnitVector3 GetNormalized() => new UnitVector3(X, Y, Z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.X, -a.Y, -a.Z);
        public static Vector3 operator *(Vector3 a, double f) => new Vector3(a.X * f, a.Y * f, a.Z * f);
        public static Vector3 operator *(double f, Vector3 a) => a * f;
        public static Vector3 operator /(Vector3 a, double f) => new Vector3(a.X / f, a.Y / f, a.Z / f);

        public bool Equals(Vector3 other) => X == other.X && Y == other.Y && Z == other.Z;
        public override bool Equals(object obj) => obj is Vector3 other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(X, Y, Z);
        public override string ToString() => $"({X}, {Y}, {Z})";
    }

    public struct UnitVector3
    {
        public UnitVector3(double x, double y, double z)
        {
            var length = Math.Sqrt(x * x + y * y + z * z);
            X = length == 0 ? 0 : x / length;
            Y = length == 0 ? 0 : y / length;
            Z = length == 0 ? 0 : z / length;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public static implicit operator Vector3(UnitVector3 v) => new Vector3(v.X, v.Y, v.Z);
    }

    public struct Vector2
    {
        public Vector2(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }

        public UnitVector2 GetNormalized() => new UnitVector2(X, Y);

        /// <summary>
        /// The vector turned by 90 degrees counter-clockwise.
        /// </summary>
        public Vector2 Perpendicular() => new Vector2(-Y, X);

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.X + b.X, a.Y + b.Y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.X - b.X, a.Y - b.Y);
        public static Vector2 operator *(Vector2 a, double f) => new Vector2(a.X * f, a.Y * f);
    }

    public struct UnitVector2
    {
        public UnitVector2(double x, double y)
        {
            var length = Math.Sqrt(x * x + y * y);
            X = length == 0 ? 0 : x / length;
            Y = length == 0 ? 0 : y / length;
        }

        public double X { get; }
        public double Y { get; }

        public Vector2 Perpendicular() => new Vector2(-Y, X);

        public static implicit operator Vector2(UnitVector2 v) => new Vector2(v.X, v.Y);
    }

    public class Plane3
    {
        public Plane3(Vector3 a, Vector3 b, Vector3 c)
        {
            Origin = a;
            var u = b - a;
            var v = c - a;
            Normal = new Vector3(u.Y * v.Z - u.Z * v.Y, u.Z * v.X - u.X * v.Z, u.X * v.Y - u.Y * v.X).GetNormalized();
        }

        public Vector3 Origin { get; }
        public UnitVector3 Normal { get; }
    }

    public class Segment2
    {
        public Segment2(Vector2 start, Vector2 end)
        {
            Start = start;
            End = end;
        }

        public Vector2 Start { get; }
        public Vector2 End { get; }
        public UnitVector2 Direction => (End - Start).GetNormalized();
    }

    public class Segment3
    {
        public Segment3(Vector3 start, Vector3 end)
        {
            Start = start;
            End = end;
        }

        public Vector3 Start { get; }
        public Vector3 End { get; }
        public double Length() => (End - Start).GetLength();
    }

    public struct Angle
    {
        private Angle(double radians) => Radians = radians;

        public double Radians { get; }

        public static Angle FromRadians(double radians) => new Angle(radians);
    }

    /// <summary>
    /// An arc around a centre: from the start point, turning about the normal by the angle.
    /// </summary>
    public class Arc3
    {
        public Arc3(Vector3 center, Vector3 startPoint, Vector3 normal, Angle angle)
        {
            Center = center;
            StartPoint = startPoint;
            Normal = normal.GetNormalized();
            Angle = angle;
        }

        public Vector3 Center { get; }
        public Vector3 StartPoint { get; }
        public UnitVector3 Normal { get; }
        public Angle Angle { get; }
        public Angle StartAngle => Angle.FromRadians(0);

        /// <summary>
        /// The point at the given angle from the start point (Rodrigues' rotation about the normal).
        /// </summary>
        public Vector3 GetEdgePoint(Angle angle)
        {
            var r = StartPoint - Center;
            Vector3 k = Normal;
            var cos = Math.Cos(angle.Radians);
            var sin = Math.Sin(angle.Radians);
            var cross = new Vector3(k.Y * r.Z - k.Z * r.Y, k.Z * r.X - k.X * r.Z, k.X * r.Y - k.Y * r.X);
            var dot = k.X * r.X + k.Y * r.Y + k.Z * r.Z;
            return Center + r * cos + cross * sin + k * (dot * (1 - cos));
        }
    }

    public class Matrix3
    {
        private readonly double[,] values = { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };

        public double this[int row, int column]
        {
            get => values[row, column];
            set => values[row, column] = value;
        }

        public void SetColumn(int column, Vector3 vector)
        {
            values[0, column] = vector.X;
            values[1, column] = vector.Y;
            values[2, column] = vector.Z;
        }
    }
}

namespace Tekla.Common.Geometry.Primitives
{
    /// <summary>
    /// Only named by the code (an alias), never built or read.
    /// </summary>
    public struct Point
    {
    }
}
