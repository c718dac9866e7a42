/*
 * Turns a list of profile points into a chain of Revit lines and arcs, either as a CurveArrArray
 * holding one CurveArray or as a CurveLoop. Each point from the second on ends a curve that starts
 * at the point before it, and its type picks the shape. An Arc point followed by a Midpoint entry
 * becomes an ArcHandler arc with that next point passed as the centre. An Arc point without one
 * uses GetTangentialArc with the two points before it. Midpoint entries add no curve of their own.
 */
using Autodesk.Revit.DB;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Part;
using Meldator.Bim2.Revit.GeometryParser.GeometryCreation.Helpers;
using System.Collections.Generic;

namespace Meldator.Bim2.Revit.GeometryParser.GeometryCreation.Converter
{
    public class ProfileConverter
    {
        public static CurveArrArray ToCurveArrArray(List<ProfilePoint> profile, XYZ normVec = null)
        {

            var curveArrArray = new CurveArrArray();
            var curveArray = new CurveArray();
            // Starting at 1 means the first point's type is never read, and a list with fewer than
            // two points yields an empty CurveArray.
            for (var i = 1; i < profile.Count; i++)
            {
                Curve arc;
                switch (profile[i].Type)
                {
                    case ProfilePoint.ProfilePointType.Arc:
                        Curve nextCurve = null;
                        if (i + 1 < profile.Count && profile[i + 1].Type == ProfilePoint.ProfilePointType.Midpoint)
                        {
                            nextCurve = ArcHandler.GetArcByCenterPoint(profile[i + 1].ToXYZ(), profile[i - 1].ToXYZ(), profile[i].ToXYZ(), normVec);
                        }
                        else if (i > 1)
                        {
                            // At i == 1 there is no point two back, so a first Arc point with no
                            // Midpoint after it falls through to a straight line. The same happens
                            // whenever the helper returns null.
                            nextCurve = ArcHandler.GetTangentialArc(profile[i - 2].ToXYZ(), profile[i - 1].ToXYZ(), profile[i].ToXYZ());
                        }

                        if (nextCurve != null)
                        {
                            curveArray.Append(nextCurve);
                        }
                        else
                        {
                            curveArray.Append(Line.CreateBound(profile[i - 1].ToXYZ(), profile[i].ToXYZ()));
                        }
                        break;
                    case ProfilePoint.ProfilePointType.Line:
                        arc = Line.CreateBound(profile[i - 1].ToXYZ(), profile[i].ToXYZ());
                        curveArray.Append(arc);
                        break;
                    case ProfilePoint.ProfilePointType.Midpoint:
                        continue;
                }

            }
            curveArrArray.Append(curveArray);
            return curveArrArray;
        }

        public static CurveLoop ToCurveLoop(List<ProfilePoint> profile, XYZ normVec = null)
        {
            var curves = new List<Curve>();
            for (var i = 1; i < profile.Count; i++)
            {
                switch (profile[i].Type)
                {
                    case ProfilePoint.ProfilePointType.Arc:
                        Curve arc = null;
                        if (i + 1 < profile.Count && profile[i + 1].Type == ProfilePoint.ProfilePointType.Midpoint)
                        {
                            // An arc whose start and end are exactly equal is a full circle, so it
                            // is added as two half arcs from the centre and start. The comparison
                            // is exact, so points that are equal only up to rounding take the
                            // single-arc branch. ToCurveArrArray has no such branch.
                            if ((profile[i - 1]).X == (profile[i]).X &&
                                (profile[i - 1]).Y == (profile[i]).Y &&
                                (profile[i - 1]).Z == (profile[i]).Z)
                            {
                                var halfArcs = ArcHandler.GetHalfArcsByCenterPoint(profile[i + 1].ToXYZ(), profile[i - 1].ToXYZ(), normVec);
                                curves.AddRange(halfArcs);
                                continue;
                            }
                            else
                            {
                                arc = ArcHandler.GetArcByCenterPoint(profile[i + 1].ToXYZ(), profile[i - 1].ToXYZ(), profile[i].ToXYZ(), normVec);
                            }
                        }
                        else if (i > 1)
                        {
                            arc = ArcHandler.GetTangentialArc(profile[i - 2].ToXYZ(), profile[i - 1].ToXYZ(), profile[i].ToXYZ());
                        }

                        if (arc != null)
                        {
                            curves.Add(arc);
                        }
                        else
                        {
                            curves.Add(Line.CreateBound(profile[i - 1].ToXYZ(), profile[i].ToXYZ()));
                        }
                        break;
                    case ProfilePoint.ProfilePointType.Line:
                        var line = Line.CreateBound(profile[i - 1].ToXYZ(), profile[i].ToXYZ());
                        curves.Add(line);
                        break;
                    case ProfilePoint.ProfilePointType.Midpoint:
                        continue;
                }

            }
            // Unlike the CurveArray built in ToCurveArrArray, CurveLoop.Create checks that the
            // curves join end to start, so a gap in the profile fails here.
            return CurveLoop.Create(curves);
        }
    }
}
