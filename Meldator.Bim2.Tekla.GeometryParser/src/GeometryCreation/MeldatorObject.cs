/*
 * Places a product from the shared BIM model into the Tekla model at a picked point and commits
 * the change. The Create overloads all lead to the three-argument form. That form puts a small
 * helper cuboid at the insertion point and sets the static material, class and main-part flags for
 * each part from the product name and part key. It then hands each part, with one shared
 * transform, to the PartsCreator. Afterwards the collected rebars are made on the last host
 * object, the parts are grouped into an assembly, given attributes and panel overrides, and
 * boolean-merged into one target part before the commit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.Common.Geometry;
using Tekla.Structures;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Meldator.Bim2.Common.Models.ProductModel.Bim;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Part;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;
using Meldator.Bim2.Common.Models.ProductModel.InsertionPoint;
using Meldator.Bim2.Tekla.Data;
using Meldator.Bim2.Tekla.Attributes;
using Meldator.Bim2.Tekla.GeometryParser.GeometryCreation.BaseObjects;
using Assembly = Tekla.Structures.Model.Assembly;
using Part = Tekla.Structures.Model.Part;
using ContourPlate = Tekla.Structures.Model.ContourPlate;

namespace Meldator.Bim2.Tekla.GeometryParser.GeometryCreation
{
    public class MeldatorObject
    {
        /// <summary>
        /// Made anew in each Create call that gets a model, then used to set attributes on the
        /// assembly and on every created part.
        /// </summary>
        private TeklaAttributeHandler teklaAttributeHandler { get; set; }
        private ArticleAttributes articleAttributes { get; set; }

        /// <summary>
        /// Set by every constructor call, so it refers to the creator of the most recently
        /// constructed MeldatorObject.
        /// </summary>
        public static BaseObjects.PartsCreator PartsCreatorInstance { get; set; }


        private BaseObjects.PartsCreator PartsCreator { get; set; } = new BaseObjects.PartsCreator();

        public MeldatorObject()
        {
            PartsCreatorInstance = PartsCreator;
        }

        /// <summary>
        /// Takes the model from StaticData; when it is null the call chain ends in false without
        /// creating anything.
        /// </summary>
        public bool Create(Vector3 ClickedPoint) => Create(ClickedPoint, StaticData.BimModel);

        /// <summary>
        /// Offsets are in metres and points in millimetres, hence the factor 1000; an offset of
        /// (0.1, 0, 0) moves both points by 100 mm along -X, and a manual offset of (0.1, 0, 0) by
        /// 100 mm along +X.
        /// </summary>
        public bool Create(Vector3 ClickedPoint, Vector3 DirectionPoint)
        {
            var shift = GetPickShift(StaticData.BimModel?.InsertionPoint);
            // Both points move by the same shift, so the direction between them is unchanged and
            // only the placement moves. Example: offset (0.1, 0, 0) and manual offset (0, 0.05, 0)
            // give a shift of (-100, 50, 0) mm.
            return Create(ClickedPoint + shift, DirectionPoint + shift, StaticData.BimModel);
        }

        /// <summary>
        /// What the insertion point adds to the picked points: its offset taken off and its manual
        /// offset added, metres to millimetres.
        /// </summary>
        public static Vector3 GetPickShift(Meldator.Bim2.Common.Models.ProductModel.InsertionPoint.InsertionPoint insertionPoint)
        {
            // With a null insertion point, or with neither offset set, the shift stays a zero
            // vector.
            var shift = new Vector3();
            if (insertionPoint?.Offset != null)
            {
                shift -= new Vector3(insertionPoint.Offset.X, insertionPoint.Offset.Y, insertionPoint.Offset.Z) * 1000;
            }
            if (insertionPoint?.ManualOffset != null)
            {
                shift += new Vector3(insertionPoint.ManualOffset.X, insertionPoint.ManualOffset.Y, insertionPoint.ManualOffset.Z) * 1000;
            }
            return shift;
        }

        public bool Create(Vector3 InsertionPoint, Meldator.Bim2.Common.Models.ProductModel.Bim.BimModel bim)
        {
            // The direction point is the insertion point moved back by the offset in millimetres;
            // with no offset both points are the same. Example: point (500, 0, 0) and offset (0.1,
            // 0, 0) give a direction point of (400, 0, 0), which is a direction along -X.
            var insertionPoint = bim?.InsertionPoint;
            var offsetPoint = InsertionPoint;
            if (insertionPoint?.Offset != null)
            {
                offsetPoint = InsertionPoint - new Vector3(insertionPoint.Offset.X, insertionPoint.Offset.Y, insertionPoint.Offset.Z) * 1000;
            }
            return Create(InsertionPoint, offsetPoint, bim);
        }

        public bool Create(Vector3 InsertionPoint, Vector3 DirectionPoint, Meldator.Bim2.Common.Models.ProductModel.Bim.BimModel bim)
        {
            // Each call starts from the defaults. Within a call the static flags carry over between
            // parts, so each rule below overwrites only what it sets; values from an earlier part
            // persist otherwise.
            IsMainPart = false;
            HardcodedMaterial = DEFAULT_MATERIAL;
            HardcodedClass = DEFAULT_CLASS;
            // The defaults are set before this check, so even a call that returns false leaves the
            // static flags reset.
            if (bim == null)
            {
                return false;
            }
            teklaAttributeHandler = new TeklaAttributeHandler();
            articleAttributes = new ArticleAttributes();
            // Rebars are collected while parts are made and are created only after the loop, on
            // whatever ends up in lastObject; clearing both here keeps a previous call's host and
            // rebars out.
            PartsCreator.rebars = new List<RebarObject>();
            PartsCreator.lastObject = null;
            // A 10 mm helper cuboid marks the insertion point; it stands in as the rebar host when
            // no part sets lastObject, and is deleted before commit unless it hosts rebars.
            Cuboid hiddenCuboid = new Cuboid()
            { MinPoint = new Point3D(0, 0, 0), MaxPoint = new Point3D(0.010, 0.010, 0.010) };
            hiddenCuboid.Origins = new List<Origin>() { new Origin() { X = 0, Y = 0, Z = 0 } };
            CuboidObject insertionPointCuboid = new CuboidObject(hiddenCuboid, new Matrix());
            insertionPointCuboid.Create(InsertionPoint);
            insertionPointCuboid.teklaCuboid.Profile.ProfileString = "1*1";
            insertionPointCuboid.teklaCuboid.Modify();
            // Cleared so the assembly, attribute and merge steps below see only parts added during
            // this call.
            PartsCreator.TeklaObjects = new List<Part>();
            var partIndex = 0;
            var rebarIndex = 0;
            foreach (var item in bim.Parts)
            {
                var partType = item.Key;
                var part = item.Value;
                // Every part is checked against the same product name, and the rules below run in
                // order, so a later matching rule overrides what an earlier one set for the same
                // part.
                var productName = StaticData.GeneralModel.Hierarchy["level_4"];
                HashSet<string> csPlateAndSpacerBar = new HashSet<string>()
                {
                    "HDB",
                    "HDB-s",
                    "HDB-S",
                    "SPA Wire anchors",
                    "Restraint ties",
                    "FA Flat anchors"
                };
                // For the HDB variants only the part keyed spacer_bar is the main part; all other
                // parts get the same class.
                if (productName == "HDB" || productName == "HDB-S" || productName == "HDB-s")
                {
                    MeldatorObject.HardcodedClass = "8";
                    MeldatorObject.IsMainPart = item.Key == "spacer_bar";
                }
                if (productName.StartsWith("DURA"))
                {
                    MeldatorObject.HardcodedClass = "8";
                    MeldatorObject.IsMainPart = true;
                }
                // Products in the set and those starting with DURA, HTA or HZA get this material;
                // the rebar-function case further down can still replace it.
                if (csPlateAndSpacerBar.Contains(productName) || productName.StartsWith("DURA") || productName.StartsWith("HTA") || productName.StartsWith("HZA"))
                {
                    MeldatorObject.HardcodedMaterial = "Steel_Undefined";
                }
                if (productName.StartsWith("HTA") || productName.StartsWith("HZA"))
                {
                    // If the material attribute is missing or the lookup throws, the error is
                    // swallowed and the class and main-part flag keep their earlier values.
                    // Example: material HDG gives class 8, any other value gives class 6.
                    try
                    {
                        var material = StaticData.GeneralModel.Attributes["material"].ToString();
                        MeldatorObject.HardcodedClass = material == "FV" || material == "HDG" ? "8" : "6";
                        MeldatorObject.IsMainPart = partType == "channel";
                    }
                    catch { }
                }
                if (productName.StartsWith("HIT"))
                {
                    // Only the insulation is the main part.
                    MeldatorObject.IsMainPart = false;
                    // Keys matched by none of the cases below keep the material and class left by
                    // the previous part, since only the main-part flag is reset here.
                    switch (item.Key)
                    {
                        case "insulation":
                            MeldatorObject.IsMainPart = true;
                            MeldatorObject.HardcodedMaterial = "INSUL_HARD";
                            MeldatorObject.HardcodedClass = "100";
                            break;
                        case "direction_arrow":
                            MeldatorObject.HardcodedMaterial = "Misc_Undefined";
                            MeldatorObject.HardcodedClass = "100";
                            break;
                        case "csbs":
                            MeldatorObject.HardcodedMaterial = "Concrete_Undefined";
                            MeldatorObject.HardcodedClass = "100";
                            break;
                        default:
                            // A key containing rebar gets steel and class 6 through the first
                            // check, and insulation_1 gets the same through its exact match.
                            if (item.Key.Contains("rebar"))
                            {
                                MeldatorObject.HardcodedMaterial = "Steel_Undefined";
                                MeldatorObject.HardcodedClass = "6";
                            }
                            switch (item.Key)
                            {
                                case "insulation_1":
                                    MeldatorObject.HardcodedMaterial = "Steel_Undefined";
                                    MeldatorObject.HardcodedClass = "6";
                                    break;
                            }
                            break;
                    }
                }
                if (productName == "SPA Wire anchors" || productName == "Restraint ties" || productName == "FA Flat anchors")
                {
                    if (item.Value is Extrusion)
                    {
                        MeldatorObject.HardcodedClass = "6";
                        MeldatorObject.IsMainPart = item.Key == "anchors";
                    }
                    else if (item.Value is Rebar)
                    {
                        var rebar = item.Value as Rebar;
                        if (rebar != null)
                        {
                            // rebarIndex counts every rebar of these products, function or not, so
                            // a non-function rebar is main only if it is also the first rebar met.
                            // Example: with a function rebar first and a plain one second, neither
                            // is main.
                            MeldatorObject.IsMainPart = !rebar.UseRebarFunction && rebarIndex == 0;
                            if (rebar.UseRebarFunction)
                            {
                                MeldatorObject.HardcodedClass = "8";
                                MeldatorObject.HardcodedMaterial = "Undefined";
                            }
                            else
                            {
                                // Plain rebars keep the steel material set by the earlier product
                                // rule.
                                MeldatorObject.HardcodedClass = "6";
                            }
                            rebarIndex++;
                        }
                    }
                }
                // The matrix depends only on the call arguments, so it is the same for every part.
                // The parts are moved to the insertion point before it applies, so it turns them
                // about that point.
                Matrix matrix = RotationHelper.Multiply(Translation(-InsertionPoint),
                    RotationHelper.GetRotationMatrix(InsertionPoint, DirectionPoint, bim.InsertionPoint.RotationAngle), Translation(InsertionPoint));
                // The transform maps a point x to (x - P)R + P, with P the insertion point and R
                // the rotation from GetRotationMatrix, so P itself stays fixed while each part
                // turns about it.
                PartsCreator.CreatePart(InsertionPoint, matrix, part, partType);
                partIndex++;
            }
            // When no part was set as host, the helper cuboid takes the rebars so they are still
            // created.
            if (PartsCreator.lastObject == null)
            {
                PartsCreator.lastObject = insertionPointCuboid;
            }
            if (PartsCreator.lastObject != null)
            {
                // Rebars are created only now, after every part exists, and all of them go onto
                // the single host in lastObject.
                foreach (var item in PartsCreator.rebars)
                {
                    item.Create(PartsCreator.lastObject);
                }
            }
            // No assembly is made when no part was created.
            if (PartsCreator.TeklaObjects.Count > 0)
            {
                var assembly = AssemblyCreator.CreateAssembly(PartsCreator.TeklaObjects);
                teklaAttributeHandler.CreateAndSet(assembly);
            }
            var panel = StaticData.CustomDataModel;
            foreach (var part in PartsCreator.TeklaObjects)
            {
                teklaAttributeHandler.CreateAndSet(part);
                articleAttributes.Set(part);
                // A material or class given in the panel takes the place of the product's own.
                if (!string.IsNullOrEmpty(panel.Material) || panel.Class >= 0)
                {
                    // An empty panel material means no material override and a negative panel
                    // class means no class override. Example: an empty material with class 3 keeps
                    // the part's material and sets its class to 3. Modify runs only when at least
                    // one override applies.
                    part.Material.MaterialString = string.IsNullOrEmpty(panel.Material) ? part.Material.MaterialString : panel.Material;
                    part.Class = panel.Class >= 0 ? panel.Class.ToString() : part.Class;
                    part.Modify();
                }
            }
            var parts = PartsCreator.TeklaObjects.ToList();
            // Merging runs on a copy of the list after attributes and overrides are set, so every
            // part carries them before it becomes an operative of the target.
            MergeObjects(parts);
            // Rebars made on the helper, when no part could take them, would go with it.
            if (PartsCreator.lastObject != insertionPointCuboid || PartsCreator.rebars.Count == 0)
            {
                insertionPointCuboid.teklaCuboid.Delete();
            }
            // Create reports the outcome of committing the model changes.
            return new Model().CommitChanges();
        }

        /// <summary>
        /// Builds a pure translation: the vector goes into row 3, the translation row that Multiply
        /// adds after rotating.
        /// </summary>
        private static Matrix Translation(Vector3 vector)
        {
            var matrix = new Matrix();
            matrix[3, 0] = vector.X;
            matrix[3, 1] = vector.Y;
            matrix[3, 2] = vector.Z;
            return matrix;
        }

        /// <summary>
        /// Combine the multiple parts using the boolean
        /// </summary>
        private bool MergeObjects(List<Part> teklaParts)
        {
            var result = true;
            try
            {
                var articleSubPart = StaticData.UITranslations["cad.tekla.subpart"];

                // Parts named "Sub-assemblies MELDATOR" are skipped as merge targets unless no
                // other part exists, in which case the first part is used.
                var mergeTargets = teklaParts.Where(x => x.Name != "Sub-assemblies MELDATOR");

                // With no parts at all, the First calls below throw and the outer catch turns that
                // into false.
                if (mergeTargets.Count() == 0)
                {
                    if (teklaParts.Count > 0)
                    {
                        mergeTargets = new List<Part> { teklaParts.First() };
                    }
                    else
                    {
                        result = false;
                    }
                }
                else
                {
                    result = false;
                }

                // Parts are compared by reference, so only the target is left out; every other
                // part, sub-assemblies included, is merged into it.
                var merges = teklaParts.Where(b => b != mergeTargets.First()).ToList();
                var target = mergeTargets.First();
                // The target takes the panel's name, or else the general model reference, so the
                // merged part carries it.
                var name = string.IsNullOrEmpty(StaticData.CustomDataModel.Name) ? StaticData.GeneralModel.Reference : StaticData.CustomDataModel.Name;
                // Modify runs only when the name actually changes.
                if (target.Name != name)
                {
                    target.Name = name;
                    target.Modify();
                }
                foreach (var item in merges)
                {
                    try
                    {
                        var booleanPart = new BooleanPart
                        {
                            Type = BooleanPart.BooleanTypeEnum.BOOLEAN_ADD,
                            Father = target
                        };
                        // Each other part gets class BlOpCl and becomes a boolean-add operative of
                        // the target, so its shape is joined to the target's.
                        item.Class = "BlOpCl";
                        booleanPart.SetOperativePart(item);
                        booleanPart.Insert();
                    }
                    catch (Exception ex)
                    {
                        // A failed merge sets the result to false, but the loop goes on with the
                        // remaining parts.
                        result = false;
                    }
                }
            }
            catch
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Per-part settings shared across all instances: Create resets them at its start and sets
        /// them before each part from the product name and part key.
        /// </summary>
        public static bool IsMainPart { get; set; } = false;
        public static string HardcodedMaterial { get; set; } = DEFAULT_MATERIAL;
        public static string HardcodedClass { get; set; } = DEFAULT_CLASS;
        private const string DEFAULT_MATERIAL = "Misc_Undefined";
        private const string DEFAULT_CLASS = "9999";
    }
}
