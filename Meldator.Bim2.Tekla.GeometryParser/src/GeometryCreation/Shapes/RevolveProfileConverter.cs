/*
 * Turns a 2D profile into the faces of a solid of revolution about the Z axis. The profile is
 * first rotated so that it starts at the origin. Each later point, and points sampled along arcs,
 * is then swept into a ring of 16 vertices whose radius is its X and whose height is its Z. Quad
 * faces join each ring to the next one, and the first and last rings become end caps. The vertex,
 * normal and face lists only grow, so one instance serves one profile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Part;
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;

namespace Meldator.Bim2.Tekla.GeometryParser.GeometryCreation.Shapes
{
    public class RevolveProfileConverter
    {
        /// <summary>
        /// Every GenerateVertices call adds a full ring, so the vertices lie in blocks of
        /// SEGMENTS_COUNT, and Normals holds one entry per vertex in the same order.
        /// </summary>
        public List<global::Tekla.Common.Geometry.Vector3> Vertices { get; } = new List<global::Tekla.Common.Geometry.Vector3>();
        public List<global::Tekla.Common.Geometry.Vector3> Normals { get; } = new List<global::Tekla.Common.Geometry.Vector3>();
        public List<int[]> Faces { get; } = new List<int[]>();

        public const int SEGMENTS_COUNT = 16;

        /// <summary>
        /// Relies on Vertices holding whole rings. Each vertex outside the last ring gets a quad to
        /// the ring after it, and each face is an index array into Vertices.
        /// </summary>
        public void CreatePolyhedronData(List<ProfilePoint> Profile)
        {
            TesselateProfile(Profile, SEGMENTS_COUNT);

            var pointCount = Vertices.Count;
            var used = new bool[pointCount];

            for (var i = 0; i < pointCount - SEGMENTS_COUNT; i++)
            {
                int nextIdx, nextIdxRow;
                // The last vertex of a ring wraps to that ring's first vertex. For i = 15 this
                // gives nextIdx 0 and nextIdxRow 16, so the face is {31, 16, 0, 15}; for i = 3 it
                // is {19, 20, 4, 3}.
                if (i % SEGMENTS_COUNT == SEGMENTS_COUNT - 1)
                {
                    nextIdx = i - SEGMENTS_COUNT + 1;
                    nextIdxRow = i + 1;
                }
                else
                {
                    nextIdx = i + 1;
                    nextIdxRow = i + 1 + SEGMENTS_COUNT;
                }

                var curIdx = i;
                var curIdxRow = i + SEGMENTS_COUNT;

                // The corners follow the same order in every quad, so all side faces have the same
                // winding.
                Faces.Add(new [] { curIdxRow, nextIdxRow, nextIdx, curIdx });
            }

            var top = new int[SEGMENTS_COUNT];
            var bot = new int[SEGMENTS_COUNT];
            for (int i = 0; i < SEGMENTS_COUNT; i++)
            {
                var idx0 = i;
                var idx1 = pointCount - SEGMENTS_COUNT + i;

                top[i] = idx0;
                // The last ring is stored in reverse, so the bottom cap winds the opposite way to
                // the top cap, which uses ring 0 in order.
                bot[SEGMENTS_COUNT - i - 1] = idx1;
            }

            Faces.Add(top);
            Faces.Add(bot);
        }

        private int CheckPoint(int idx, bool[] used)
        {
            return idx;
        }

        #region tesselation

        public void TesselateProfile(List<ProfilePoint> Profile, int segmentCount)
        {
            var ReorderedProfile = ReorderProfile(Profile);

            // After reordering, the first and last entries are both the origin point, so the loop
            // skips them and they make no ring.
            for (int i = 1; i < ReorderedProfile.Count - 1; i++)
            {
                // facettize arc
                if (ReorderedProfile.ElementAt(i).Type == ProfilePoint.ProfilePointType.Arc_center_point)
                {
                    if (i < 2) continue;
                    var c = new global::Tekla.Common.Geometry.Vector3(ReorderedProfile.ElementAt(i).X, ReorderedProfile.ElementAt(i).Y,
                        ReorderedProfile.ElementAt(i).Z);
                    var p0 = new global::Tekla.Common.Geometry.Vector3(ReorderedProfile.ElementAt(i - 1).X,
                        ReorderedProfile.ElementAt(i - 1).Y,
                        ReorderedProfile.ElementAt(i - 1).Z);
                    var p1 = new global::Tekla.Common.Geometry.Vector3(ReorderedProfile.ElementAt(i - 2).X,
                        ReorderedProfile.ElementAt(i - 2).Y,
                        ReorderedProfile.ElementAt(i - 2).Z);
                    Arc arc = ArcHelper.GetArc(c, p1, p0);

                    TesselateArc(arc);
                    // The arc ends at the point before its centre, which gets its ring here; the
                    // centre itself makes none.
                    GenerateVertices(p0.ToPoint());
                    continue;
                }
                else if (ReorderedProfile.ElementAt(i).Type == ProfilePoint.ProfilePointType.PolyLine_Point && i > 1)
                {
                    // A line point that comes just before an arc point is skipped here, because
                    // the arc branch of the next point covers that span and adds its ring.
                    if (ReorderedProfile.ElementAt(i + 1).Type == ProfilePoint.ProfilePointType.Arc_center_point) continue;
                    {
                        var p0 = new global::Tekla.Common.Geometry.Vector3(ReorderedProfile.ElementAt(i - 1).X,
                            ReorderedProfile.ElementAt(i - 1).Y, ReorderedProfile.ElementAt(i - 1).Z);
                        var p1 = new global::Tekla.Common.Geometry.Vector3(ReorderedProfile.ElementAt(i).X, ReorderedProfile.ElementAt(i).Y, ReorderedProfile.ElementAt(i).Z);
                        var p2 = new global::Tekla.Common.Geometry.Vector3(ReorderedProfile.ElementAt(i - 2).X,
                            ReorderedProfile.ElementAt(i - 2).Y, ReorderedProfile.ElementAt(i - 2).Z);
                        Arc arc = null;
                        
                        // The tangent arc runs through the two previous points and this one; when
                        // it can be built, its inner points are added before the ring for this
                        // point.
                        if (ArcHelper.GetTangentArc(p2, p0, p1, out arc))
                        {
                            TesselateArc(arc);
                        }
                    }
                }

                GenerateVertices(new global::Tekla.Structures.Geometry3d.Point(ReorderedProfile.ElementAt(i).X,
                    ReorderedProfile.ElementAt(i).Y, ReorderedProfile.ElementAt(i).Z));
            }
        }

        public void TesselateArc(Arc arc)
        {
            var convertCenter = arc.ToArc3();

            //Counting segmentcount
            var segmentCount = arc.Angle / 0.1308995;//7.5 degrees
            // Trace for a 1.0 rad arc: 1.0 / 0.1308995 ≈ 7.64, so the step is 1.0 / 7 ≈ 0.143 rad,
            // and i runs from 1 to 6. That adds six rings at 1/7 to 6/7 of the arc, and neither
            // end of the arc gets a ring here.
            var angleDivision = arc.Angle / (int)segmentCount;

            for (int i = 1; i < segmentCount - 1; i++)
            {
                var currAngle = Angle.FromRadians(convertCenter.StartAngle.Radians + angleDivision * i);
                var pnt = convertCenter.GetEdgePoint(currAngle);
                GenerateVertices(pnt.ToPoint());
            }
        }
        #endregion

        private List<ProfilePoint> ReorderProfile(List<ProfilePoint> Profile)
        {
            var ReorderedProfile = new List<ProfilePoint>();
            // A profile that already starts at the origin is returned as the same list, and no
            // closing point is added to it.
            if (Profile.First().X == 0 && Profile.First().Y == 0 && Profile.First().Z == 0)
            {
                return Profile;
            }

            for (int i = 0; i < Profile.Count; i++)
            {
                if (Profile[i].X == 0 && Profile[i].Y == 0 && Profile[i].Z == 0)
                {
                    ReorderedProfile = Profile.GetRange(i, Profile.Count - i);
                    if (Profile.First().X == Profile.Last().X && Profile.First().Y == Profile.Last().Y && Profile.First().Z == Profile.Last().Z)
                    {
                        ReorderedProfile.InsertRange(ReorderedProfile.Count, Profile.GetRange(1, i - 1));
                    }
                    else
                    {
                        ReorderedProfile.InsertRange(ReorderedProfile.Count, Profile.GetRange(0, i));
                    }

                    break;
                }
            }

            // If no point lies at the origin, ReorderedProfile is still empty here, and First()
            // throws InvalidOperationException.
            ReorderedProfile.Add(ReorderedProfile.First());
            return ReorderedProfile;
        }

        #region Helper Methods

        private void GenerateVertices(global::Tekla.Structures.Geometry3d.Point profilePoint)
        {
            global::Tekla.Common.Geometry.Vector3 normal;
            normal = new global::Tekla.Common.Geometry.Vector3();
            // The normal switches between (0, -1, 0) and a vector with Y 0 and Z 1 from one ring
            // to the next, keyed on the last stored normal. The first ring gets (0, -1, 0).
            if (Normals.Count == 0 || Normals.Last().Z == 1)
            {
                normal.X = 0.0;
                normal.Y = -1;
                normal.Z = 0.0;
            }
            else
            {
                normal.Y = 0;
                normal.Z = 1;
            }

            var profilePointXValue = (profilePoint.X * 1000);

            // A point on the axis (X == 0) would collapse into a single spot, so it adds no ring
            // and no normals.
            if ((profilePointXValue) == 0)
                return;
            var angle = 2 * Math.PI / SEGMENTS_COUNT;
            for (int i = 0; i < SEGMENTS_COUNT; i++)
            {
                // Coordinates are scaled by 1000 and rounded to two decimals. A point with X 0.05
                // and Z 0.2 gives ring points on radius 50 at height 200, with one point every
                // 22.5 degrees.
                Vertices.Add(new global::Tekla.Common.Geometry.Vector3(Math.Round(profilePointXValue * Math.Cos(angle * i), 2),
                    Math.Round(profilePointXValue * Math.Sin(angle * i), 2), Math.Round(profilePoint.Z * 1000, 2)));
                Normals.Add(normal);
            }
        }

        #endregion
    }
}
