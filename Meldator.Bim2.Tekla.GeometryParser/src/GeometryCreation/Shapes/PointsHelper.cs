using System.Collections.Generic;
using System.Linq;
using Tekla.Common.Geometry;

namespace Meldator.Bim2.Tekla.GeometryParser.GeometryCreation.Shapes
{
	public class PointsHelper
	{
		/// <summary>
		/// Cette méthode prend en entrée un IFC Profile constitué de points directs et de points issus d'un arc courbe.
		/// Elle renvoie un ensemble de points purement défini de points qui seront ensuite utilisées pour créer  des segments dans Tekla
		/// </summary>
		/// <param name="profile"></param>
		/// <returns></returns>
		public static List<Vector3> GetPointsFromProfile(List<Common.Models.ProductModel.Bim.Part.ProfilePoint> profile)
		{
            var points = new List<Vector3>();

			// Profiles with more than two points are walked pairwise; shorter ones skip their
			// first point and are only scaled.
			if (profile.Count > 2)
			{
                //used if a tangential arc has been tesselated
				var useFirstPoint = false;

				var startPoint = new Vector3();
				var firstPoint = new Vector3();
				bool isFirstPoint = true;
				
				for (var i = 0; i < profile.Count; i++)
				{
					var pt = profile[i];

					if (isFirstPoint)
					{
						// Coordinates are multiplied by 1000 to convert metres to millimetres.
						firstPoint = new Vector3(pt.X * 1000, pt.Y * 1000, pt.Z * 1000);
						isFirstPoint = false;
					}
					else
					{
						var pt3d = new Vector3(pt.X * 1000, pt.Y * 1000, pt.Z * 1000);

						switch (pt.Type)
						{
							case Common.Models.ProductModel.Bim.Part.ProfilePoint.ProfilePointType.PolyLine_Point:
								// Each straight edge adds both end points, so shared vertices
								// appear twice in the output.
								points.Add(firstPoint);
								points.Add(pt3d);
								break;

							case Common.Models.ProductModel.Bim.Part.ProfilePoint.ProfilePointType.Arc_end_point:

								global::Tekla.Structures.Geometry3d.Arc arc = null;
								// Check if current point is not the last one and next one is an arc center
								// If true, then we have a circular arc profile

								if (i < profile.Count - 1 && profile[i + 1].Type == Common.Models.ProductModel.Bim.Part.ProfilePoint.ProfilePointType.Arc_center_point)
								{
                                    var arcCenter = new Vector3(profile[i + 1].X * 1000, profile[i + 1].Y * 1000, profile[i + 1].Z * 1000);

									var secondArc = ArcHelper.GetArc(arcCenter, firstPoint, pt3d);

									points.AddRange(ArcHelper.TesselateArc(secondArc));

									i++;
									// The previous point is kept because the next tangent arc uses
									// it as its tangent start.
									startPoint = firstPoint;
									firstPoint = pt3d;

									// The continue skips the shared update below, which has
									// already been done here for the skipped point.
									continue;
								}
								
								// On the first arc after the opening point, startPoint is still
								// the zero vector.
								if (ArcHelper.GetTangentArc(startPoint, firstPoint, pt3d, out arc))
								{
									points.AddRange(ArcHelper.TesselateArc(arc));
									useFirstPoint = true;
								}
								else
								{
									points.Add(firstPoint);
									points.Add(pt3d);
								}
								break;
						}
						startPoint = firstPoint;
						firstPoint = pt3d;
					}
				}

                // if a tangent arc was tesselated, the points are reversed
                if (useFirstPoint)
				{
					// Once any tangent arc has been tessellated, the whole list is reversed, not
					// only the arc points.
					points.Reverse();
				}
			}
			else
			{
				points = profile.Skip(1).Select(p => new Vector3(p.X, p.Y, p.Z) * 1000).ToList();
			}
            return points;
		}
	}
}
