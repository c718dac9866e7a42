/*
 * Extension methods that place InsertionPointPosition values. Each position carries an X and a Y
 * Location in its LocationAttribute; the third axis, the level, comes from the caller. IsSet and
 * Set walk the nested AvailablePoints flags from level to Y to X: GetZLayer picks by level and
 * GetYLayer picks by Y. Then the flag for X is read or written. CalculateOffset instead chooses
 * the min, mid or max coordinate of a cuboid on each axis.
 */
using System;
using Meldator.Bim2.Common.Api.Common;
using Meldator.Bim2.Common.Models.ProductModel.Bim;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Part;

namespace Meldator.Bim2.Common.Models.GenericUiModel.InsertionPoint
{
    public static class InsertionPointPositionHelper
    {
        /// <summary>
        /// The variable y holds the X-level flags for the chosen level and Y row. An X outside Min,
        /// Mid and Max throws ArgumentOutOfRangeException here.
        /// </summary>
        public static bool IsSet(this InsertionPointPosition position, AvailablePoints points, Location level)
        {
            var locationAttribute = position.GetAttributeOfType<LocationAttribute>();
            var z = GetZLayer(points, level);
            var y = GetYLayer(z, locationAttribute.Y);
            return IsSet(y, locationAttribute.X);
        }

        /// <summary>
        /// Only ever sets a flag to true; nothing here clears one. An X outside Min, Mid and Max
        /// does nothing, while IsSet would throw for it.
        /// </summary>
        public static void Set(this InsertionPointPosition position, AvailablePoints points, Location level)
        {
            var locationAttribute = position.GetAttributeOfType<LocationAttribute>();
            var z = GetZLayer(points, level);
            var y = GetYLayer(z, locationAttribute.Y);

            switch (locationAttribute.X)
            {
                case Location.Min:
                    y.Min = true;
                    break;
                case Location.Mid:
                    y.Mid = true;
                    break;
                case Location.Max:
                    y.Max = true;
                    break;
            }
        }

        /// <summary>
        /// Any level other than Min, Mid or Max throws ArgumentOutOfRangeException.
        /// </summary>
        private static AvailablePoints.YLevel GetZLayer(AvailablePoints points, Location level)
        {
            switch (level)
            {
                case Location.Min:
                    return points.Min;
                case Location.Mid:
                    return points.Mid;
                case Location.Max:
                    return points.Max;
                default:
                    throw new ArgumentOutOfRangeException($"level {level} is not known");
            }
        }

        /// <summary>
        /// Selects the flag row for a Y location; any other value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static AvailablePoints.YLevel.XLevel GetYLayer(AvailablePoints.YLevel zlevel, Location level)
        {
            switch (level)
            {
                case Location.Min:
                    return zlevel.Min;
                case Location.Mid:
                    return zlevel.Mid;
                case Location.Max:
                    return zlevel.Max;
                default:
                    throw new ArgumentOutOfRangeException($"level {level} is not known");
            }
        }

        private static bool IsSet(AvailablePoints.YLevel.XLevel ylevel, Location level)
        {
            switch (level)
            {
                case Location.Min: 
                    return ylevel.Min;
                case Location.Mid: 
                    return ylevel.Mid;
                case Location.Max: 
                    return ylevel.Max;
                default:
                    throw new ArgumentOutOfRangeException($"level {level} is not known");
            }
        }


        /// <summary>
        /// X and Y come from the position's attribute, and the Z location is passed in. Example: a
        /// cuboid from (0,0,0) to (10,20,4), with X=Mid, Y=Max and z=Min, gives (5,20,0).
        /// </summary>
        public static Point3D CalculateOffset(this InsertionPointPosition position, Cuboid cuboid, Location z)
        {
            var locationAttribute = position.GetAttributeOfType<LocationAttribute>();

            return new Point3D(
                Calculate(cuboid.MinPoint.X, cuboid.MaxPoint.X, locationAttribute.X),
                Calculate(cuboid.MinPoint.Y, cuboid.MaxPoint.Y, locationAttribute.Y),
                Calculate(cuboid.MinPoint.Z, cuboid.MaxPoint.Z, z));
        }

        /// <summary>
        /// Concatenates the numeric value of Y and then of X with no separator; for example, Y=2
        /// and X=0 give "20".
        /// </summary>
        public static string GetAsString(this InsertionPointPosition position)
        {
            var attribute = position.GetAttributeOfType<LocationAttribute>();
            return $"{(int)attribute.Y}{(int)attribute.X}";
        }

        /// <summary>
        /// Min and Max use Math.Min and Math.Max, so the order of start and end does not matter.
        /// Mid is the midpoint: 2 and 8 give 2+(8-2)/2=5, and 8 and 2 also give 5. Any other
        /// location throws InvalidLocationException.
        /// </summary>
        private static double Calculate(double start, double end, Location location)
        {
            switch (location)
            {
                case Location.Min:
                    return Math.Min(start, end);
                case Location.Mid:
                    return start + (end - start) / 2;
                case Location.Max:
                    return Math.Max(start, end);
                default:
                    throw new InvalidLocationException();
            }
        }

        /// <summary>
        /// Returns the first position, in Enum.GetValues order, whose attribute matches both x and
        /// y. If none matches, it returns TopLeft.
        /// </summary>
        public static InsertionPointPosition GetInsertionPoint(Location x, Location y)
        {
            foreach(InsertionPointPosition position in Enum.GetValues(typeof(InsertionPointPosition)))
            {
                var locationAttribute = position.GetAttributeOfType<LocationAttribute>();
                if(locationAttribute.X == x && locationAttribute.Y == y)
                {
                    return position;
                }
            }

            return InsertionPointPosition.TopLeft;
        }
    }
}
