/*
 * Turns a compact bend code into a chain of straight and bent rebar segments, and into solid parts
 * for them. ProcessBendCode first parses the code into the RebarSegments linked list. It then
 * walks that list once to do three things: trim each straight, place every segment in the X–Z
 * plane, and add parts to RebarParts (an Extrusion per straight, a Revolve per bend and a
 * FreeRotation per twisted straight). A last pass drops empty segments and turns every later
 * segment about each twisted straight, so RebarSegments and EndPoint carry the twists while the
 * parts are built from the flat positions. diameter, bendDiameter, endAngle and lastDeltaEndTrim
 * are shared between these steps, so the steps must run in this order.
 */
using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Part;
using Meldator.Bim2.Common.SoftwareCommons;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;

namespace Meldator.Bim2.Common.Models.ProductModel.Converters.Bim
{
    public class BendCodeConverter
    {
        private readonly SoftwareType CadProgramm;

        /// <summary>
        /// Parts built by the latest calculation; the list is cleared at the start of each
        /// calculation.
        /// </summary>
        public List<Component> RebarParts = new List<Component>();

        /// <summary>
        /// After processing, this holds only bends with a non-zero angle and straights with a
        /// non-zero length, and their points already include the twists.
        /// </summary>
        public LinkedList<RebarSegment> RebarSegments { get; private set; } = new LinkedList<RebarSegment>();

        /// <summary>
        /// Every kept segment is appended here as well, and nothing in this class clears it.
        /// </summary>
        public List<RebarSegment> TestAllplanList { get; private set; } = new List<RebarSegment>();

        /// <summary>
        /// Bar diameter after scaling by 1/1000. It sets the profile radius, the trims and the bend
        /// centerline radius.
        /// </summary>
        private double diameter;
        public double Diameter
        {
            get { return diameter; }
            set { diameter = value; }
        }


        /// <summary>
        /// Running heading in radians in the X–Z plane. Each bend adds half its angle at the bend
        /// itself and the other half at the straight that follows it.
        /// </summary>
        private double endAngle = 0;
        public double EndAngle
        {
            get { return endAngle; }
        }

        /// <summary>
        /// End of the last kept segment, taken after the twists are applied.
        /// </summary>
        private Point3D endPoint = new Point3D();
        public Point3D EndPoint
        {
            get { return endPoint; }
        }

        /// <summary>
        /// Bend diameter from the latest 's' entry. Only bends parsed after that entry use it.
        /// </summary>
        private double bendDiameter;
        /// <summary>
        /// Trim for the next bend, written by GetStraightTrim and read right afterwards by the
        /// straight case to place the corner point.
        /// </summary>
        private double lastDeltaEndTrim;
        /// <summary>
        /// Product of all twists met so far during CleanRebarSegmentList.
        /// </summary>
        private Matrix4x4 twistMatrix = Matrix4x4.Identity;




        /// <summary>
        /// Returns false only when parsing fails. In that case RebarParts keeps the parts of the
        /// earlier call, while RebarSegments holds the partial parse.
        /// </summary>
        public bool ProcessBendCode(string bendCode)
        {
            if (!ParseBendCode(bendCode))
                return false;
            else
            {
                CalculateSegmentsAndParts();
                return true;
            }
        }


        /// <summary>
        /// Each entry is a number followed by a letter. For example, "12d48s500l90w300l" gives
        /// diameter 0.012 and bend diameter 0.048, then a straight of 0.5, a bend of π/2 and a
        /// straight of 0.3. Parsing fails only on leftover text with no letter, or on a 'd' or 's'
        /// number that won't parse. Bad 'l', 'w' and 'b' numbers are skipped silently.
        /// </summary>
        private bool ParseBendCode(string bendCode)
        {
            RebarSegments.Clear();
            // A zero-angle placeholder comes first, so every straight has a predecessor to read
            // its trim and half angle from.
            RebarSegments.AddLast(new RebarSegment(RebarSegmentType.Bent));

            string code = bendCode.Replace(" ", "");

            while (!string.IsNullOrEmpty(code))
            {
                // The first letter found closes the current entry, and the text before it is that
                // entry's number.
                int splitIndex = code.IndexOfAny(new char[] { 'd', 's', 'l', 'w', 'b' });

                if (splitIndex < 0)
                    return false;

                if (code.ElementAt(splitIndex) == 'd')
                {
                    if (!double.TryParse(code.Substring(0, splitIndex),
                        NumberStyles.Any, CultureInfo.InvariantCulture,
                        out diameter))
                        return false;

                    diameter /= 1000.0;
                }
                else if (code.ElementAt(splitIndex) == 's')
                {
                    if (!double.TryParse(code.Substring(0, splitIndex),
                        NumberStyles.Any, CultureInfo.InvariantCulture,
                        out bendDiameter))
                        return false;

                    bendDiameter /= 1000.0;

                    // Only while the list holds nothing but the placeholder does the placeholder
                    // take the bar diameter as its bend diameter.
                    if (RebarSegments.Count == 1 && RebarSegments.Last().BendDiameter == 0.0)
                    {
                        RebarSegments.Last().BendDiameter = diameter;
                    }
                }
                else if (code.ElementAt(splitIndex) == 'l')
                {
                    if (double.TryParse(code.Substring(0, splitIndex),
                        NumberStyles.Any, CultureInfo.InvariantCulture,
                        out double length))
                    {
                        var lineSegment = new RebarSegment(RebarSegmentType.Straight);
                        lineSegment.Length = length / 1000.0;
                        RebarSegments.AddLast(lineSegment);
                    }
                }
                else if (code.ElementAt(splitIndex) == 'w')
                {
                    if (double.TryParse(code.Substring(0, splitIndex),
                        NumberStyles.Any, CultureInfo.InvariantCulture,
                        out double angle))
                    {
                        // Exactly ±180 is split into two half bends joined by a straight whose
                        // length is the bend diameter plus two bar diameters. For example, 180
                        // with 0.048 and 0.012 gives two π/2 bends around a straight of 0.072.
                        if (Math.Abs(angle) == 180)
                        {
                            var bowSegment = new RebarSegment(RebarSegmentType.Bent);
                            bowSegment.DeltaAngle = (angle / 2.0) * Math.PI / 180.0;
                            bowSegment.BendDiameter = bendDiameter;

                            RebarSegments.AddLast(bowSegment);

                            // Add 180deg U Segments, because OAllplanRebarShapeService doesnt work with > 90 deg bow segments correctly
                            var uSegment = new RebarSegment(RebarSegmentType.Straight);
                            uSegment.Length = bowSegment.BendDiameter + (diameter * 2.0);
                            RebarSegments.AddLast(uSegment);

                            var bowSegment2 = new RebarSegment(RebarSegmentType.Bent);
                            bowSegment2.DeltaAngle = (angle / 2.0) * Math.PI / 180.0;
                            bowSegment2.BendDiameter = bendDiameter;

                            RebarSegments.AddLast(bowSegment2);
                        }
                        else
                        {
                            var bowSegment = new RebarSegment(RebarSegmentType.Bent);
                            bowSegment.DeltaAngle = angle * Math.PI / 180.0;
                            bowSegment.BendDiameter = bendDiameter;

                            RebarSegments.AddLast(bowSegment);
                        }
                    }
                }
                else if (code.ElementAt(splitIndex) == 'b')
                {
                    if (double.TryParse(code.Substring(0, splitIndex),
                        NumberStyles.Any, CultureInfo.InvariantCulture,
                        out double angle))
                    {
                        // The twist goes onto the segment before it, not onto a new one.
                        RebarSegments.Last().DeltaAngle = angle * Math.PI / 180.0;
                    }
                }
                // Removes the entry together with its letter; the loop ends once the rest is
                // empty.
                code = code.Remove(0, splitIndex + 1);
            }

            // Add Last small straight bit to know the end angle
            RebarSegments.AddLast(new RebarSegment(RebarSegmentType.Bent));
            // This zero-angle bend and the straight after it, which ends up with zero length, are
            // dropped again by CleanRebarSegmentList.
            RebarSegments.Last().BendDiameter = bendDiameter;
            RebarSegments.AddLast(new RebarSegment(RebarSegmentType.Straight));
            return true;
        }

        /// <summary>
        /// The walk starts at the placeholder and carries lastPointEnd from one segment to the
        /// next, so the chain stays connected. Straight lengths are shortened in place, which is
        /// why ProcessBendCode parses the code again before every run.
        /// </summary>
        private void CalculateSegmentsAndParts()
        {
            // The heading angle and the parts of earlier calls are reset.
            endAngle = 0;
            RebarParts.Clear();

            var head = RebarSegments.First;
            Point3D lastPointEnd = new Point3D(0.0, 0.0, 0.0);
            Point3D lastCornerPoint = new Point3D();

            while (head != null)
            {
                switch (head.Value.Type)
                {
                    case RebarSegmentType.Straight:
                        {
                            // Example: a 0.5 straight between two π/2 bends with a bend diameter
                            // of 0.048 and a bar diameter of 0.012 loses 0.036 at each end,
                            // leaving 0.428.
                            head.Value.Length -= GetStraightTrim(head); // line shrinken because of bending radius

                            head.Value.StartPoint = lastPointEnd;
                            // Previous always exists because the list starts with the placeholder
                            // bend. This line adds the second half of that bend's angle.
                            endAngle += head.Previous.Value.DeltaAngle / 2.0;

                            head.Value.EndPoint = new Point3D(
                                    lastPointEnd.X + Math.Cos(endAngle) * head.Value.Length,
                                    0,
                                    lastPointEnd.Z + Math.Sin(endAngle) * head.Value.Length);

                            // The corner extends this straight by the next bend's trim and is
                            // handed to the next bend as its CornerPoint.
                            lastCornerPoint = new Point3D(
                                lastPointEnd.X + Math.Cos(endAngle) * (head.Value.Length + lastDeltaEndTrim),
                                0,
                                lastPointEnd.Z + Math.Sin(endAngle) * (head.Value.Length + lastDeltaEndTrim));


                            lastPointEnd = head.Value.EndPoint;
                            // A straight trimmed to exactly zero gets no cylinder.
                            if (head.Value.Length != 0)
                            {
                                RebarParts.Add(CreateCylinder(head.Value, endAngle));
                            }

                            // A 'b' twist stored on this straight becomes a FreeRotation part
                            // along it.
                            if (head.Value.DeltaAngle != 0)
                            {
                                RebarParts.Add(CreateFreeRotationComponent(head.Value));
                            }

                            head = head.Next;
                            break;
                        }
                    case RebarSegmentType.Bent:
                        {
                            // Add Bow
                            head.Value.StartPoint = lastPointEnd;
                            // The center uses the heading from before this bend's own half angle
                            // is added.
                            head.Value.CenterPoint = GetBendingCenterPoint(head.Value, endAngle);

                            if (head.Value.DeltaAngle != 0)
                            {
                                RebarParts.Add(CreateBow(head.Value, endAngle));
                            }

                            head.Value.CornerPoint = lastCornerPoint;

                            // Heading plus half the bend angle points along the chord from the
                            // start of the arc to its end.
                            endAngle += head.Value.DeltaAngle / 2.0;

                            head.Value.EndPoint = GetBendingEndPoint(head.Value, endAngle);
                            lastPointEnd = head.Value.EndPoint;
                            head = head.Next;
                            break;
                        }
                }
            }

            // Runs after all parts exist, so the parts keep the untwisted positions.
            CleanRebarSegmentList();
        }

        /// <summary>
        /// Rebuilds the list without empty segments and applies each straight's twist to every
        /// segment kept after it.
        /// </summary>
        private void CleanRebarSegmentList()
        {
            var cleanList = new LinkedList<RebarSegment>();

            twistMatrix = Matrix4x4.Identity;

            foreach (var segment in RebarSegments)
            {
                if (segment.Type == RebarSegmentType.Bent && segment.DeltaAngle == 0.0)
                {
                    continue;
                }
                // Rounding to five decimals also drops near-zero straights, so GetRotationMatrix
                // never gets a zero-length axis.
                if (segment.Type == RebarSegmentType.Straight && Math.Round(segment.Length, 5) == 0.0)
                {
                    continue;
                }

                // Earlier twists move this segment first, so its own twist axis below is built
                // from twisted points.
                if (!twistMatrix.IsIdentity)
                    TransformSegment(segment, twistMatrix);

                if (segment.Type == RebarSegmentType.Straight && segment.DeltaAngle != 0)
                {
                    Matrix4x4 matrix = GetRotationMatrix(segment.StartPoint, segment.EndPoint, segment.DeltaAngle);
                    // With the row-vector order of System.Numerics, earlier twists act first and
                    // this one after them.
                    twistMatrix = Matrix4x4.Multiply(twistMatrix, matrix);
                }

                cleanList.AddLast(segment);
                TestAllplanList.Add(segment);
            }

            endPoint = cleanList.Last().EndPoint;

            RebarSegments.Clear();
            RebarSegments = cleanList;
        }

        /// <summary>
        /// Sums the trims at both ends of a straight: tan(|Δ|/2)·(bend diameter/2 + bar diameter),
        /// capped at that same radius. For 90° with 0.048 and 0.012, tan 45° = 1 gives 0.036, which
        /// is exactly the cap.
        /// </summary>
        private double GetStraightTrim(LinkedListNode<RebarSegment> head)
        {
            double firstTrim = 0.0;
            if (head.Previous != null)
            {
                firstTrim = Math.Tan(Math.Abs(head.Previous.Value.DeltaAngle / 2.0)) * ((head.Previous.Value.BendDiameter / 2.0) + diameter);
                if (head.Previous.Value.DeltaAngle == 0.0)
                {
                    firstTrim = 0;
                }
                // The cap is reached at 90°, so sharper bends trim no more than a 90° bend does.
                firstTrim = Math.Min(firstTrim, (head.Previous.Value.BendDiameter / 2.0) + diameter);
            }
            double secondTrim = 0.0;
            if (head.Next != null)
            {
                secondTrim = Math.Tan(Math.Abs(head.Next.Value.DeltaAngle / 2.0)) * ((head.Next.Value.BendDiameter / 2.0) + diameter);
                lastDeltaEndTrim = secondTrim;
                secondTrim = Math.Min(secondTrim, (head.Next.Value.BendDiameter / 2.0) + diameter);
                // The corner offset is capped at the centerline radius (bend diameter/2 + bar
                // diameter/2) instead.
                lastDeltaEndTrim = Math.Min(lastDeltaEndTrim, head.Next.Value.BendDiameter / 2.0 + diameter / 2.0);
            }
            return firstTrim + secondTrim;
        }

        /// <summary>
        /// Steps from the arc start perpendicular to the heading, to the left for positive angles
        /// and to the right for negative ones. For example, a start of (0.5, 0, 0) at heading 0
        /// with a radius of 0.03 gives (0.5, 0, 0.03).
        /// </summary>
        private Point3D GetBendingCenterPoint(RebarSegment bowSegment, double currentAngle)
        {
            double signedRad = 1.0;
            if (bowSegment.DeltaAngle < 0)
                signedRad = -1.0;

            double angleToRotateCenter = currentAngle + (Math.PI / 2 * signedRad);

            var centerPoint = new Point3D(
                bowSegment.StartPoint.X + Math.Cos(angleToRotateCenter) * ((bowSegment.BendDiameter / 2.0) + (diameter / 2.0)),
                0.0,
                bowSegment.StartPoint.Z + Math.Sin(angleToRotateCenter) * ((bowSegment.BendDiameter / 2.0) + (diameter / 2.0)));

            return centerPoint;
        }

        private Point3D GetBendingEndPoint(RebarSegment bowSegment, double currentAngle)
        {
            // The chord is 2·r·sin(Δ/2). With r = 0.03 and Δ = π/2 that gives about 0.0424, laid
            // along the mid-bend heading.
            double chordLength = Math.Abs(((bowSegment.BendDiameter / 2.0) + (diameter / 2.0)) * Math.Sin(bowSegment.DeltaAngle / 2.0) * 2.0);
            var endPoint = new Point3D(
                bowSegment.StartPoint.X + Math.Cos(currentAngle) * chordLength,
                0.0,
                bowSegment.StartPoint.Z + Math.Sin(currentAngle) * chordLength);

            return endPoint;
        }

        /// <summary>
        /// Builds a circle of radius diameter/2 in the X–Y plane: a start point, then pairs of arc
        /// end and arc center. Unsegmented, it is one full arc from the top back to the top.
        /// Segmented, it is four quarter arcs that start and end at +X.
        /// </summary>
        private List<ProfilePoint> GetCircleProfile(Point3D centerPoint, bool segmented = false)
        {
            var profilePoints = new List<ProfilePoint>
            {
                new ProfilePoint(new Point3D(0.0, (diameter / 2.0), 0.0) + centerPoint, ProfilePoint.ProfilePointType.Arc_end_point)
            };

            if (segmented)
            {
                profilePoints.Add(new ProfilePoint(new Point3D(-(diameter / 2.0), 0.0, 0.0) + centerPoint, ProfilePoint.ProfilePointType.Arc_end_point));
                profilePoints.Add(new ProfilePoint(new Point3D(0.0, -(diameter / 2.0), 0.0) + centerPoint, ProfilePoint.ProfilePointType.Arc_end_point));
                profilePoints.Add(new ProfilePoint(new Point3D((diameter / 2.0), 0.0, 0.0) + centerPoint, ProfilePoint.ProfilePointType.Arc_end_point));
            }

            // The start point is a copy of the last arc end, which closes the outline.
            var circleOutlineProfile = new ProfilePoint(profilePoints.Last())
            {
                Type = ProfilePoint.ProfilePointType.PolyLine_Point
            };

            var profile = new List<ProfilePoint>(new[] { circleOutlineProfile });

            var arcCenter = new ProfilePoint(centerPoint, ProfilePoint.ProfilePointType.Arc_center_point);
            foreach (var point in profilePoints)
            {
                profile.Add(point);
                profile.Add(arcCenter);
            }

            return profile;
        }

        /// <summary>
        /// The revolve sits at the bend center, turned about Z so that its profile lies at the arc
        /// start. It sweeps the signed bend angle about its local Y axis.
        /// </summary>
        private Revolve CreateBow(RebarSegment bowSegment, double currentAngle)
        {
            var bow = new Revolve();

            bow.SweepAngle = bowSegment.DeltaAngle;

            double zAngle = Math.PI / 2.0;
            if (bow.SweepAngle < 0)
                zAngle *= -1;

            var origin = new Origin(
                        bowSegment.CenterPoint.X,
                        bowSegment.CenterPoint.Y,
                        bowSegment.CenterPoint.Z,
                        new List<Rotation>() { new Rotation(0, 0, zAngle - currentAngle) } //axis rotation
                    );

            bow.Origins = new List<Origin>() { origin };

            // The profile is moved out by the centerline radius, so revolving it traces the bar's
            // center along the bend.
            bow.Profile = GetCircleProfile(new Point3D((diameter + bowSegment.BendDiameter) / 2.0, 0, 0), true);
            bow.AxisDirections = new Point3D(0.0, 1.0, 0.0);

            return bow;
        }

        /// <summary>
        /// The origin sits at the straight's start and is turned about Z by π/2 minus the heading.
        /// The circle is then extruded along local Z by the trimmed length.
        /// </summary>
        private Extrusion CreateCylinder(RebarSegment straight, double currentAngle)
        {
            var extrusion = new Extrusion();

            var origin = new Origin(straight.StartPoint.X,
                0.0,
                straight.StartPoint.Z, //origin
                new List<Rotation>() { new Rotation(0, 0, Math.PI / 2 - currentAngle) }//axis rotation
                );

            extrusion.Origins = new List<Origin>() { origin };

            extrusion.Path = new List<ProfilePoint>() {  new ProfilePoint(
                                new Point3D(),
                                ProfilePoint.ProfilePointType.PolyLine_Point),
                         new ProfilePoint(
                                new Point3D(0.0, 0.0, straight.Length),
                                ProfilePoint.ProfilePointType.PolyLine_Point)
            };

            extrusion.Profile = GetCircleProfile(new Point3D());
            return extrusion;
        }

        /// <summary>
        /// Rotates about the line through both points. Because the segment's end lies on that line,
        /// the rotation is built around it. Values are narrowed to float.
        /// </summary>
        private Matrix4x4 GetRotationMatrix(Point3D startPoint, Point3D endPoint, double angle)
        {
            var axis = endPoint - startPoint;
            var axisVector = new Vector3((float)axis.X, (float)axis.Y, (float)axis.Z);
            axisVector = Vector3.Normalize(axisVector);

            var matrix = Matrix4x4.CreateFromAxisAngle(axisVector, (float)angle);

            var trans1 = Matrix4x4.CreateTranslation((float)-endPoint.X, (float)-endPoint.Y, (float)-endPoint.Z);
            var trans2 = Matrix4x4.CreateTranslation((float)endPoint.X, (float)endPoint.Y, (float)endPoint.Z);

            // Row-vector order: move to the origin, rotate, then move back.
            matrix = Matrix4x4.Multiply(trans1, matrix);
            matrix = Matrix4x4.Multiply(matrix, trans2);

            return matrix;
        }

        private Point3D MultiplyVectorMatrix(Point3D point, Matrix4x4 twistMatrix)
        {
            // Treats the point as a row vector with w = 1, so it uses the fourth row as the
            // translation.
            var newPoint = new Point3D(
                twistMatrix.M11 * point.X +
                twistMatrix.M21 * point.Y +
                twistMatrix.M31 * point.Z + twistMatrix.M41,
                twistMatrix.M12 * point.X +
                twistMatrix.M22 * point.Y +
                twistMatrix.M32 * point.Z + twistMatrix.M42,
                twistMatrix.M13 * point.X +
                twistMatrix.M23 * point.Y +
                twistMatrix.M33 * point.Z + twistMatrix.M43);

            return newPoint;
        }
        /// <summary>
        /// All four points are moved, including those a straight never sets.
        /// </summary>
        private void TransformSegment(RebarSegment segment, Matrix4x4 twistMatrix)
        {
            segment.StartPoint = MultiplyVectorMatrix(segment.StartPoint, twistMatrix);
            segment.EndPoint = MultiplyVectorMatrix(segment.EndPoint, twistMatrix);
            segment.CenterPoint = MultiplyVectorMatrix(segment.CenterPoint, twistMatrix);
            segment.CornerPoint = MultiplyVectorMatrix(segment.CornerPoint, twistMatrix);
        }

        private FreeRotation CreateFreeRotationComponent(RebarSegment segment)
        {
            var freeRotation = new FreeRotation();

            freeRotation.StartPoint = segment.StartPoint;
            freeRotation.EndPoint = segment.EndPoint;
            freeRotation.RotationAngle = segment.DeltaAngle;

            return freeRotation;
        }
    }
}
