/*
 * Builds the family geometry for the model in StaticData.BimModel. Each part is created in its own
 * transaction, with detail-level visibility taken from the model's log and an optional visibility
 * parameter, and the ids it produces are collected in CreatedIds. Qualifying rebars are also
 * gathered into per-parameter boxes, which are built after all parts, and the ids are grouped at
 * the end. Once Create has set BBId, GetBBGeoReferencePlane finds the top face of the
 * "bounding_box" part, and GetSecondGroupGeoReferencePlane finds the lowest face of the last id in
 * SecondCreatedIds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Meldator.Bim2.Common.Models.GenericUiModel.Log;
using Meldator.Bim2.Revit.Data;
using Meldator.Bim2.Revit.GeometryParser.GeometryCreation.BaseObjects;
using Meldator.Bim2.Revit.GeometryParser.GeometryCreation.Bounding_box;
using Meldator.Bim2.Revit.GeometryParser.GeometryCreation.Converter;
using Meldator.Bim2.Revit.GeometryParser.GeometryCreation.Helpers;
using Meldator.Bim2.Revit.Parameters.Helpers;

namespace Meldator.Bim2.Revit.GeometryParser.GeometryCreation;

public class MeldatorObject
{
    /// <summary>
    /// Holds the first element created for the part named "bounding_box" when that part shows at
    /// coarse detail; it stays null until Create sets it.
    /// </summary>
    public ElementId BBId { get; set; }


    private Document Document;

    public List<ElementId> CreatedIds { get; set; } = new List<ElementId>();
    public List<ElementId> SecondCreatedIds { get; set; } = new List<ElementId>();

    public MeldatorObject(Document document)
    {
        Document = document;
    }


    /// <summary>
    /// Creates 3D geometries of family
    /// </summary>
    /// <returns>True, if the geometry of every part has been created</returns>
    public bool Create(Document activeDoc, List<RevitFeature> allVisibilities, XYZ InsertionPoint, bool createGroup = true)
    {
        var bim = StaticData.BimModel;
        XYZ totalOffset = XYZ.Zero;
        Transform totalTransformation = Transform.Identity;

        // Without an offset, parts are placed at the origin with the identity transform.
        if (bim.InsertionPoint.Offset != null)
        {
            totalOffset = bim.InsertionPoint.Offset.ToXYZ();
            totalTransformation = TransformHelper.GetInsertionTransformation(bim.InsertionPoint);
        }

        var parameterVisibilitiesByPart = ArrangeParametersByPart(allVisibilities);

        // Rebar boxes are built only if the model carries no part with either of these names.
        var createBoundingBox = !bim.Parts.ContainsKey("rebar_bounding_box")
            && !bim.Parts.ContainsKey("rebars_bounding_box");
        var rebarsBoundingBoxHelper = new RebarsBBHelper(Document);
        var allPartsCreated = true;
        foreach (var part in bim.Parts)
        {
            if (part.Value == null)
                continue;

            // Parts listed in none of the log's detail levels are skipped entirely.
            var visibility = GetVisibility(part.Key, bim.Log);
            if (visibility == null)
                continue;

            bool isPartIncludedInBoundingBox = createBoundingBox & rebarsBoundingBoxHelper.AddPartBoundingBox(part.Value);

            if (isPartIncludedInBoundingBox)
            {
                // Such a rebar then shows at coarse and fine only; at medium, the box built by
                // RebarsBBHelper takes its place.
                visibility.IsShownInMedium = false;
            }

            StaticData.CurrentPartName = part.Key;
            Transaction createPart = new Transaction(Document);
            createPart.Start("NewTransactionForCreatingGeometry");
            BaseObject created = null;
            FamilyParameter partParameter = null;
            try
            {
                if (parameterVisibilitiesByPart.ContainsKey(part.Key))
                    partParameter = parameterVisibilitiesByPart[part.Key];
                // A part that throws is rolled back, skipped from CreatedIds and from the rebar
                // box, and makes Create return false.
                created = PartsCreator.CreatePart(part.Value, totalOffset, totalTransformation, Document, visibility, partParameter, true);
                CreatedIds.AddRange(created.CreatedIds);
                
                // BBId takes this part's first id, so GetBBGeoReferencePlane reads that element's
                // geometry.
                if (visibility.IsShownInCoarse &&
                    part.Key == "bounding_box")
                {
                    BBId = created.CreatedIds.ElementAt(0);
                }

            }
            catch (Exception e)
            {
                createPart.RollBack();
                allPartsCreated = false;
                continue;
            }
                
            createPart.Commit();
            // Boxes are merged only after the part's transaction is committed, and only for parts
            // that were created without throwing.
            if(isPartIncludedInBoundingBox && created != null)
            {
                rebarsBoundingBoxHelper.CalculateBoundingBox(created.CreatedIds, partParameter);
            }
        }


        // Box parts are created with totalOffset but no rotation, and they join CreatedIds before
        // grouping.
        CreatedIds.AddRange(rebarsBoundingBoxHelper.GetCreatedIds(totalOffset));

        if (createGroup)
        {
            Transaction group = new Transaction(Document);
            group.Start("Group Create");
            // All ids, including the box parts, form one group; SecondCreatedIds gets a separate
            // group only when it has items.
            Document.FamilyCreate.NewGroup(CreatedIds);
            if(SecondCreatedIds.Count > 0)
            {
                Document.FamilyCreate.NewGroup(SecondCreatedIds);
            }
            group.Commit();
        }
        return allPartsCreated;
    }

    /// <summary>
    /// Maps log levels to detail levels: Low to coarse, Medium to medium and High to fine. A part
    /// listed in Low and High, for example, shows at coarse and fine but not at medium; a part in
    /// no level returns null.
    /// </summary>
    private FamilyElementVisibility GetVisibility(string partName, Common.Models.ProductModel.Bim.LogModel log)
    {
        FamilyElementVisibility visibility = new FamilyElementVisibility(FamilyElementVisibilityType.Model);
        visibility.IsShownInCoarse = true;
        visibility.IsShownInMedium = true;
        visibility.IsShownInFine = true;

        bool wasPartFound = log.Low.Contains(partName) ||
                            log.Medium.Contains(partName) ||
                            log.High.Contains(partName);

        if (!wasPartFound)
            return null;

        if (!log.Low.Contains(partName))
            visibility.IsShownInCoarse = false;

        if (!log.Medium.Contains(partName))
            visibility.IsShownInMedium = false;

        if (!log.High.Contains(partName))
            visibility.IsShownInFine = false;

        return visibility;

    }


    /// <summary>
    /// Creates one visibility parameter per named feature, each in its own transaction, and maps
    /// each connected part name to it; parts of unnamed features map to null. Dictionary.Add throws
    /// if a part name appears under two features.
    /// </summary>
    private Dictionary<string, FamilyParameter> ArrangeParametersByPart(List<RevitFeature> allVisibilities)
    {
        var parametersByPart = new Dictionary<string, FamilyParameter>();
        if (allVisibilities == null)
            return parametersByPart;

        foreach (var visibility in allVisibilities)
        {
            FamilyParameter visibilityParameter = null;
            if (visibility.Name != null)
            {
                Transaction createParameter = new Transaction(Document);
                createParameter.Start("NewTransactionForCreatingFamilyParameter");
                visibilityParameter = new ParameterHelper().CreateVisibilityParameter(Document.FamilyManager, visibility.Name);
                createParameter.Commit();
            }

            foreach (var part in visibility.ConnectedBimParts)
            {
                parametersByPart.Add(part, visibilityParameter);
            }
            
        }

        return parametersByPart;
    }

    public Reference GetBBGeoReferencePlane()
    {
        Reference topFace = null;
        // Returns null when no bounding-box part was recorded or when no face matches.
        if (BBId == null)
            return topFace;
        Options Option = new Options();
        // References must be computed here, or the faces would carry no Reference to return.
        Option.ComputeReferences = true;
        GeometryElement Geo = Document.GetElement(BBId).get_Geometry(Option);
        double HighestValue = Double.MinValue;
        foreach (GeometryObject geoItem in Geo)
        {
            Solid sol = geoItem as Solid;
            if (sol != null)
            {
                foreach (Face face in sol.Faces)
                {
                    try
                    {
                        PlanarFace planarFace = face as PlanarFace;
                        var normal = planarFace.FaceNormal;
                        // Only faces whose normal points exactly straight up pass. A tilted face
                        // is skipped, and so is a non-planar one, because its null cast throws and
                        // the empty catch swallows the error.
                        if (normal.X != 0 || normal.Y != 0 || normal.Z != 1)
                            continue;

                        // Of all upward faces the highest one wins; because of >=, a later face at
                        // the same height replaces an earlier one.
                        if(planarFace.Origin.Z >= HighestValue)
                        {
                            topFace = planarFace.Reference;
                            HighestValue = Math.Max(HighestValue, planarFace.Origin.Z);
                        }
                    }
                    catch
                    {

                    }
                }
            }
        }
        return topFace;
    }

    public Reference GetSecondGroupGeoReferencePlane()
    {
        Options Option = new Options();
        Option.ComputeReferences = true;
        Reference bottomFace = null;
        if (SecondCreatedIds.Count() == 0)
            return bottomFace;
        // Only the last id in SecondCreatedIds is examined.
        GeometryElement Geo = Document.GetElement(SecondCreatedIds.Last()).get_Geometry(Option);
        double LowestValue = Double.MaxValue;
        foreach (GeometryObject geoItem in Geo)
        {
            Solid sol = geoItem as Solid;
            if (sol != null)
            {
                foreach (Face face in sol.Faces)
                {
                    try
                    {
                        PlanarFace planarFace = face as PlanarFace;
                        var normal = planarFace.FaceNormal;
                        // Mirrors the top-face search: only exactly downward normals pass, the
                        // lowest origin wins, and on ties the later face wins.
                        if (normal.X != 0 || normal.Y != 0 || normal.Z != -1)
                            continue;

                        if (planarFace.Origin.Z <= LowestValue)
                        {
                            bottomFace = planarFace.Reference;
                            LowestValue = Math.Min(LowestValue, planarFace.Origin.Z);
                        }
                    }
                    catch
                    {

                    }
                }

            }
        }
        return bottomFace;
    } 
}
