/*
 * Turns a FullHitItem into a BimModel. ParseParts builds a dictionary of named geometry: rebar
 * sets, an optional csbs extrusion, the main insulation body, a direction arrow, and an extra
 * insulation block for each angled slotted bracket. ParseBimModel then adds an insertion box with
 * a fixed set of snap corners and two measurement points. Style groups and log levels are found by
 * case-insensitive substring matches on the part names, so those names are what ties the output
 * together. All lengths go through ToMeter, and the "fk-cor" type switches the body and
 * measurement points to an L-shaped layout.
 */
using Meldator.Bim2.Common.Api.HitSelectorApi.Data;
using Meldator.Bim2.Common.Models.ProductModel.Bim;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Part;
using Meldator.Bim2.Common.Models.ProductModel.InsertionPoint;
using Origin = Meldator.Bim2.Common.Models.ProductModel.Bim.Common.Origin;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Meldator.Bim2.Common.Api.HitSelectorApi.Converter
{
    internal static class BimModelConverter
    {
        /// <summary>
        /// Used both as the main body's key and as the substring that groups bodies in ParseStyles,
        /// ParseLog and the bracket-block numbering, so any key containing it counts as a body.
        /// </summary>
        private const string INSULATION_BODY_NAME = "insulation";

        /// <summary>
        /// A null input yields 0. ParseCsBs uses this so a missing csbs.z puts the profile at the
        /// item's base.
        /// </summary>
        public static double ToDouble(Double? d)
        {
			if (d == null)
				return 0;
			return (double)d;
		}

        /// <summary>
        /// ParseParts must run first, because the styles and log are computed from its keys.
        /// </summary>
        internal static BimModel ParseBimModel(FullHitItem hitItem)
        {
            IDictionary<string, Component> parts = ParseParts(hitItem);

            return new BimModel()
            {
                InsertionPoint = ParseInsertionPoint(hitItem),
                MeasurementPoints = GetMeasurementPoints(hitItem),
                ChainingPoint = new ChainingPoint() { IsInsertionPoint = true },
                Parts = parts,
                Styles = ParseStyles(parts.Keys),
                Log = ParseLog(parts.Keys)
            };
        }

        /// <summary>
        /// The points sit at opposite corners of the body, one on top and one on the base. Example:
        /// with thickness_mm 80, height_mm 200 and length_mm 1000, the default points are (0.04, 0,
        /// 0.2) and (-0.04, 1, 0). For "fk-cor" the first point's y becomes -1 + 0.08 = -0.92, the
        /// far end of the L's leg along -y.
        /// </summary>
        private static List<Point3D> GetMeasurementPoints(FullHitItem hitItem)
        {
            var width = ToMeter(hitItem.thickness_mm, hitItem.thickness);
            var height = ToMeter(hitItem.height_mm, hitItem.height);
            var length = ToMeter(hitItem.length_mm, hitItem.length);

            if (hitItem.type == "fk-cor")
            {
                return new List<Point3D>
                {
                    new Point3D(width /2, -length + width, height),
                    new Point3D(-width /2, length, 0)
                };
            }


            return new List<Point3D>
            {
                new Point3D(width /2, 0, height),
                new Point3D(-width /2, length, 0)
            };
        }

        /// <summary>
        /// The box matches the cuboid that CreateMainBody builds for non-"fk-cor" items: x is
        /// centred on the width, and y and z start at 0. Only the eight box corners (min or max x,
        /// min or max z, at both y ends) are offered as points. Every mid x or mid z option is
        /// false.
        /// </summary>
        internal static InsertionPoint ParseInsertionPoint(FullHitItem hitItem)
        {
            var width = ToMeter(hitItem.thickness_mm, hitItem.thickness);
            var height = ToMeter(hitItem.height_mm, hitItem.height);
            var length = ToMeter(hitItem.length_mm, hitItem.length);
            return new InsertionPoint()
            {
                InsertionBox = new Cuboid()
                {
                    MinPoint = new Point3D(-width / 2, 0, 0),
                    MaxPoint = new Point3D(width / 2, length, height)
                },
                AvailablePoints = new AvailablePoints()
                {
                    DefaultPoint = new List<string> { "z_max", "y_min", "x_max" },
                    Max = new AvailablePoints.YLevel() // max y
                    {
                        Min = new AvailablePoints.YLevel.XLevel() // max y, min x
                        {
                            Min = true, // max y, min x, min z
                            Mid = false, // max y, min x, mid z
                            Max = true // max y, min x, max z
                        },
                        Mid = new AvailablePoints.YLevel.XLevel() // max y, mid x
                        {
                            Min = false, // max y, mid x, min z
                            Mid = false, // max y, mid x, mid z
                            Max = false // max y, mid x, max z
                        },
                        Max = new AvailablePoints.YLevel.XLevel() // max y, max x
                        {
                            Min = true, // max y, max x, min z
                            Mid = false, // max y, max x, mid z
                            Max = true // max y, max x, max z
                        },
                    },
                    Min = new AvailablePoints.YLevel() // min y
                    {
                        Min = new AvailablePoints.YLevel.XLevel() // min y, min x
                        {
                            Min = true, // min y, min x, min z
                            Mid = false, // min y, min x, mid z
                            Max = true // min y, min x, max z
                        },
                        Mid = new AvailablePoints.YLevel.XLevel() // min y, mid x
                        {
                            Min = false, // min y, mid x, min z
                            Mid = false, // min y, mid x, mid z
                            Max = false // min y, mid x, max z
                        },
                        Max = new AvailablePoints.YLevel.XLevel() // min y, max x
                        {
                            Min = true, // min y, max x, min z
                            Mid = false, // min y, max x, mid z
                            Max = true // min y, max x, max z
                        },
                    },
                }
            };
        }


        /// <summary>
        /// Each key is added once with Dictionary.Add, so a repeated key would throw. The fixed
        /// names here are distinct, and mounting rebars get an index suffix.
        /// </summary>
        internal static IDictionary<string, Component> ParseParts(FullHitItem hitItem)
        {
            IDictionary<string, Component> parts = new Dictionary<string, Component>();
            // Captures the parts dictionary. A set is skipped when it is null or lacks positions
            // or d. The key is "rebar_" plus the name, so the shear entries become
            // "rebar_rebar_shear_negative" and "rebar_rebar_shear_positive". Every key contains
            // "rebar", which is what puts them in the "steel" style.
            void ParseAndAdd(string name, RebarBase rebar)
            {
                if (rebar == null)
                    return;

                if (rebar.positions == null || rebar.d == null)
                    return;


                parts.Add("rebar_" + name, RebarConverter.ParseRebar(rebar));
            }

            ParseAndAdd("bottom_rebars", hitItem.bottom_rebars);
            ParseAndAdd("top_rebars", hitItem.top_rebars);
            ParseAndAdd("rebar_shear_negative", hitItem.rebar_shear_negative);
            ParseAndAdd("rebar_shear_positive", hitItem.rebar_shear_positive);
            ParseAndAdd("stirrup_rebars", hitItem.stirrup_rebars);

            // A mounting rebar with no positions is given a one-element array holding 0.0, and
            // this changes the input item. As a result only a null d can skip it. Keys run
            // rebar_mounting_rebars_0, rebar_mounting_rebars_1 and so on, by index.
            if (hitItem.mounting_rebars != null)
            {
                for (int i = 0; i < hitItem.mounting_rebars.Count(); i++)
                {
                    var mountingRebar = hitItem.mounting_rebars.ElementAt(i);

                    if (mountingRebar.positions == null)
                     {
                       mountingRebar.positions = new double[1];
                     }


                    ParseAndAdd("mounting_rebars" + $"_{i}", mountingRebar);
                }
            }

			// csbs is added only when both the csbs object and its positions are present. It is
			// placed relative to the zero point.
			if (hitItem.csbs != null && hitItem.csbs.positions != null)
            {
                parts.Add("csbs", ParseCsBs(hitItem, new Point3D()));
            }

            // The main body and the arrow are always added, whatever else the item contains.
            parts.Add(INSULATION_BODY_NAME, CreateMainBody(hitItem));
            parts.Add("direction_arrow", CreateDirectionArrowExtrusion(hitItem));

            // generic objects checking for angle brackets
            if (hitItem.generic_objects != null && hitItem.generic_objects.Length != 0)
            {
                // Only names that exactly equal the M16 or M22 bracket string produce a block.
                // Null entries, empty names and any other name are skipped.
                foreach (var genericObject in hitItem.generic_objects)
                {
                    if (genericObject == null)
                        continue;

                    if (string.IsNullOrEmpty(genericObject.name))
                        continue;

                    if (!genericObject.name.Equals("angled_slotted_bracket_M16") && !genericObject.name.Equals("angled_slotted_bracket_M22"))
                        continue;

                    // create a new body
                    var dx = MM2M(15.0);
                    // The block is 15 mm in x, 200 mm in y and 54 mm in z. Note that dz is the y
                    // extent and dy the z extent in MaxPoint.
                    var dy = MM2M(54.0);
                    var dz = MM2M(200.0);

                    // The origin moves back by dx in x and by half of 200 mm in y. So the block
                    // ends at the bracket's x and is centred on it along y, for example y from
                    // origin.y - 0.1 to origin.y + 0.1.
                    var insulationBody = new Cuboid
                    {
                        Origins = new[]
                        {
                            new Origin(genericObject.origin.x - dx, genericObject.origin.y - dz / 2, genericObject.origin.z)
                            {
                                Rotations = RebarConverter.ParseRotations(genericObject.origin).ToList()
                            }
                        },
                        MinPoint = new Point3D(0, 0, 0),
                        MaxPoint = new Point3D(dx, dz, dy)
                    };

                    // The main body is already in the dictionary, so the first bracket block gets
                    // "insulation_1" and the next gets "insulation_2".
                    var insulationBodyCount = parts.Keys.Count(x => x.Contains(INSULATION_BODY_NAME));

                    parts.Add($"{INSULATION_BODY_NAME}_{insulationBodyCount}", insulationBody);
                }
            }

            return parts;
        }

        /// <summary>
        /// The millimetre value wins when both are set: (1500, 2.0) gives 1.5. When both are null
        /// the result is 0, so missing dimensions collapse geometry to zero size rather than
        /// failing.
        /// </summary>
        internal static double ToMeter(double? value_mm, double? value_m)
        {
            return value_mm != null ? MM2M(value_mm.Value)
                : value_m != null ? value_m.Value
                : 0;
        }

        internal static double MM2M(double value_mm)
        {
            return value_mm / 1000;
        }

        /// <summary>
        /// The profile is a closed outline in the x–z plane (y = 0); its first point repeats at the
        /// end. The shaft runs from x 32.5 mm to -0.5 mm with a half-width of 10 mm. The head
        /// widens to 22 mm and tapers to a tip at x -32.5 mm. The outline is extruded only 0.5 mm
        /// along y, then placed 50 mm along y and 0.5 mm above the body's top and rotated by Beta =
        /// π/2.
        /// </summary>
        internal static Extrusion CreateDirectionArrowExtrusion(FullHitItem hitItem)
        {
            var height = ToMeter(hitItem.height_mm, hitItem.height);

            var profile = new List<ProfilePoint>
                {
                    new ProfilePoint(new Point3D(MM2M(32.5), 0, MM2M(-10)), ProfilePoint.ProfilePointType.PolyLine_Point),
                    new ProfilePoint(new Point3D(MM2M(32.5), 0, MM2M( 10)), ProfilePoint.ProfilePointType.PolyLine_Point),
                    new ProfilePoint(new Point3D(MM2M(-0.5), 0, MM2M( 10)), ProfilePoint.ProfilePointType.PolyLine_Point),
                    new ProfilePoint(new Point3D(MM2M(-0.5), 0, MM2M( 22)), ProfilePoint.ProfilePointType.PolyLine_Point),
                    new ProfilePoint(new Point3D(MM2M(-32.5), 0, MM2M(  0)), ProfilePoint.ProfilePointType.PolyLine_Point),
                    new ProfilePoint(new Point3D(MM2M(-0.5), 0, MM2M(-22)), ProfilePoint.ProfilePointType.PolyLine_Point),
                    new ProfilePoint(new Point3D(MM2M(-0.5), 0, MM2M(-10)), ProfilePoint.ProfilePointType.PolyLine_Point),
                    new ProfilePoint(new Point3D(MM2M(32.5), 0, MM2M(-10)), ProfilePoint.ProfilePointType.PolyLine_Point),
                };

            var path = new List<ProfilePoint>
                {
                    new ProfilePoint(new Point3D(0, 0, 0), ProfilePoint.ProfilePointType.PolyLine_Point),
                    new ProfilePoint(new Point3D(0, MM2M(0.5), 0), ProfilePoint.ProfilePointType.PolyLine_Point),
                };

            var origin = new Origin
            {
                X = 0,
                Y = MM2M(50),
                Z = height + MM2M(0.5)
            };

            var rotation = new Rotation
            {
                Beta = Math.PI / 2
            };

            origin.Rotations.Add(rotation);

            return new Extrusion
            {
                Origins = new List<Origin> { origin },
                Profile = profile,
                Path = path,
            };
        }

		/// <summary>
		/// The closed 13-point outline in the x–z plane is csbLength wide and 86.8 mm tall. Both
		/// sides step in by 12.5 mm between z 29.2 mm and 57.6 mm, with sloped transitions to full
		/// width at 6 mm and 80.8 mm. It is extruded 40 mm along y. The returned extrusion has no
		/// origins, and the caller sets them.
		/// </summary>
		internal static Extrusion CreateCsbsExtrusion(double shiftY, double bodyWidth, double csbsZPos, double csbLength)
		{
			var pointFlip = new Point3D(shiftY - bodyWidth / 2, -MM2M(20), csbsZPos);
			var lines = new List<ProfilePoint>
			{
				new ProfilePoint(new Point3D(0 + 0, 0, 0), ProfilePoint.ProfilePointType.PolyLine_Point),
				new ProfilePoint(new Point3D(0 + csbLength, 0, 0), ProfilePoint.ProfilePointType.PolyLine_Point),
				new ProfilePoint(new Point3D(0 + csbLength, 0, 0 + MM2M(  6.0)), ProfilePoint.ProfilePointType.PolyLine_Point),
				new ProfilePoint(new Point3D(0 + csbLength - MM2M(12.5), 0, 0 + MM2M( 29.2)), ProfilePoint.ProfilePointType.PolyLine_Point),
				new ProfilePoint(new Point3D(0 + csbLength - MM2M(12.5), 0, 0 + MM2M( 57.6)), ProfilePoint.ProfilePointType.PolyLine_Point),
				new ProfilePoint(new Point3D(0 + csbLength           , 0, 0 + MM2M( 80.8)), ProfilePoint.ProfilePointType.PolyLine_Point),
				new ProfilePoint(new Point3D(0 + csbLength           , 0, 0 + MM2M( 86.8)), ProfilePoint.ProfilePointType.PolyLine_Point),
				new ProfilePoint(new Point3D(0 +           0           , 0, 0 + MM2M( 86.8)), ProfilePoint.ProfilePointType.PolyLine_Point),
				new ProfilePoint(new Point3D(0 +           0           , 0, 0 + MM2M( 80.8)), ProfilePoint.ProfilePointType.PolyLine_Point),
				new ProfilePoint(new Point3D(0 +           MM2M(12.5)  , 0, 0 + MM2M( 57.6)), ProfilePoint.ProfilePointType.PolyLine_Point),
				new ProfilePoint(new Point3D(0 +           MM2M(12.5)  , 0, 0 + MM2M( 29.2)), ProfilePoint.ProfilePointType.PolyLine_Point),
				new ProfilePoint(new Point3D(0 +           0           , 0, 0 + MM2M(  6.0)), ProfilePoint.ProfilePointType.PolyLine_Point),
				new ProfilePoint(new Point3D(0 +           0           , 0, 0)             , ProfilePoint.ProfilePointType.PolyLine_Point),
            };

			var path = new List<ProfilePoint>
			{
				new ProfilePoint(new Point3D(0, 0, 0), ProfilePoint.ProfilePointType.PolyLine_Point),
				new ProfilePoint(new Point3D(0, MM2M(40.0), 0), ProfilePoint.ProfilePointType.PolyLine_Point),
			};

			return new Extrusion
			{
				Profile = lines,
				Path = path
			};
		}

		/// <summary>
		/// The csbs length is the thickness plus 46.6 mm, which leaves 23.3 mm of overhang on each
		/// side. Example: thickness_mm 80 gives csbLength 0.1266 and origin X -0.0233 - 0.04 =
		/// -0.0633, so the profile spans x from -0.0633 to 0.0633.
		/// </summary>
		internal static Component ParseCsBs(FullHitItem hitItem, Point3D point)
        {
            var width = ToMeter(hitItem.thickness_mm, hitItem.thickness);
			var diameter = ToMeter(hitItem.thickness_mm, hitItem.thickness);

			var csbLength = width + 0.0466;

			var csbsZPos = ToDouble(hitItem.csbs.z);
			var extrusion = CreateCsbsExtrusion(+0.0233, diameter, csbsZPos, csbLength);

			var csbsOrigins = new List<Origin>();

			// Each position gets one origin, and an empty positions list yields an extrusion with
			// no origins. Subtracting 20 mm centres the 40 mm extrusion depth on each position.
			foreach (var position in hitItem.csbs.positions)
			{
				csbsOrigins.Add(new Origin
				{
					X = point.X - 0.0233 - diameter / 2,
					Y = point.Y + position - MM2M(20), // Y offset stems from csbs relativ
					Z = point.Z + csbsZPos,
				});
			}

			extrusion.Origins = csbsOrigins;

            return extrusion;
        }

        /// <summary>
        /// For "fk-cor" an L-shaped outline in the x–y plane is extruded upward by the height. With
        /// width 0.08 and length 1 the corners are (0.04,0), (0.04,-0.92), (-0.04,-0.92),
        /// (-0.04,0.08), (0.96,0.08) and (0.96,0). This gives two legs, each as long as length,
        /// meeting at a square corner of side width.
        /// </summary>
        internal static Component CreateMainBody(FullHitItem hitItem)
        {
            var width = ToMeter(hitItem.thickness_mm, hitItem.thickness);
            var height = ToMeter(hitItem.height_mm, hitItem.height);
            var length = ToMeter(hitItem.length_mm, hitItem.length);
            if (hitItem.type == "fk-cor")
            {
                Point3D position = new Point3D(width / 2, 0, 0);
                return new Extrusion
                {
                    Origins = new[] { new Origin(0,0,0,new List<Rotation>()) },

                    Profile = new List<ProfilePoint>
                    {
                        new ProfilePoint(new Point3D(position.X, position.Y, position.Z), ProfilePoint.ProfilePointType.PolyLine_Point),
                        new ProfilePoint(new Point3D(position.X, position.Y - length + width, position.Z), ProfilePoint.ProfilePointType.PolyLine_Point),
                        new ProfilePoint(new Point3D(position.X - width, position.Y - length + width, position.Z), ProfilePoint.ProfilePointType.PolyLine_Point),
                        new ProfilePoint(new Point3D(position.X - width, position.Y + width, position.Z), ProfilePoint.ProfilePointType.PolyLine_Point),
                        new ProfilePoint(new Point3D(position.X - width + length, position.Y + width, position.Z), ProfilePoint.ProfilePointType.PolyLine_Point),
                        new ProfilePoint(new Point3D(position.X - width + length, position.Y, position.Z), ProfilePoint.ProfilePointType.PolyLine_Point),
                        new ProfilePoint(new Point3D(position.X, position.Y, position.Z), ProfilePoint.ProfilePointType.PolyLine_Point)
                    },

                    Path = new List<ProfilePoint>
                    {
                        new ProfilePoint(new Point3D(position.X, position.Y, position.Z), ProfilePoint.ProfilePointType.PolyLine_Point),
                        new ProfilePoint(new Point3D(position.X, position.Y, position.Z + height), ProfilePoint.ProfilePointType.PolyLine_Point)
                    }
                };
            }

            // Other types get the same cuboid as ParseInsertionPoint's box.
            return new Cuboid()
            {
                MinPoint = new Point3D(-width / 2, 0, 0),
                MaxPoint = new Point3D(width / 2, length, height)
            };
        }

        /// <summary>
        /// Matching ignores case, and one name can fall into several groups. The Where queries are
        /// deferred, so they are evaluated against the key collection only when enumerated.
        /// </summary>
        internal static IDictionary<string, IEnumerable<string>> ParseStyles(IEnumerable<string> parts)
        {
            return new Dictionary<string, IEnumerable<string>>
            {
                { "steel", parts.Where(x => x.ToLower().Contains("rebar")) },
                { "csbs", parts.Where(x => x.ToLower().Contains("csbs")) },
                { "common", parts.Where(x => x.ToLower().Contains(INSULATION_BODY_NAME) || x.ToLower().Contains("direction_arrow")) }
            };
        }

        /// <summary>
        /// High lists every part. Medium and Low both hold the insulation bodies followed by the
        /// direction arrow, and AddRange materialises them at once.
        /// </summary>
        internal static LogModel ParseLog(IEnumerable<string> parts)
        {
            var high = parts.Where(x => x.ToLower().Contains("rebar"));
            var medium = parts.Where(x => x.ToLower().Contains("direction_arrow"));
            var low = parts.Where(x => x.ToLower().Contains("csbs"));

			var bodies = parts.Where(x => x.ToLower().Contains(INSULATION_BODY_NAME));


			var mediumParts = new List<string>();
            mediumParts.AddRange(bodies);
            mediumParts.AddRange(medium);

            var lowParts = new List<string>();
            lowParts.AddRange(bodies);
            lowParts.AddRange(medium);

			return new LogModel()
            {
                High = parts.ToList(),
                Medium = mediumParts,
                Low = lowParts
            };
        }
    }
}
