/*
 * Builds a Revit family for the current product from a family template and loads it into the
 * active project. The constructor picks the template file from revit_definitions.json by the
 * product type in StaticData, with a fixed face-based template as fallback. CreateFamily creates
 * or opens the family, nests generated geometry through CreateTypeFamily when the type is missing,
 * adds the type and shared parameters, loads the family, and stores the view configuration on the
 * type. Names, model data and translations come mostly from StaticData. The GeneralModel, BimModel
 * and Attributes properties must be set by the caller.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Meldator.Bim2.Common.CadLink;
using Meldator.Bim2.Common.Models.ProductModel.Bim;
using Meldator.Bim2.Common.Models.ProductModel.General;
using Meldator.Bim2.Revit.Data;
using Meldator.Bim2.Revit.Families.Elements;
using Meldator.Bim2.Revit.Families.Helpers;
using Meldator.Bim2.Revit.GeometryParser.GeometryCreation;
using Meldator.Bim2.Revit.Parameters;
using Meldator.Bim2.Revit.Parameters.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Meldator.Bim2.Revit.Families.Templates;

public class TemplateLoader
{
    private Application Application { get; set; }
    private Document ActiveDocument { get; set; }
    private ElementHelper ElementHelper { get; set; }
    private FamilySymbolHelper FamilySymbolHelper { get; set; }
    private SharedParameterHandler SharedParameterHandler { get; set; }
    private string StructuralConnectionTemplatePath { get; set; }

    public string TemplatePath { get => StructuralConnectionTemplatePath; }

    public GeneralModel? GeneralModel { get; set; }
    public BimModel? BimModel { get; set; }
    public ViewConfiguration? ViewConfiguration { get; set; }
    public IDictionary<object, object>? Attributes { get; set; }
    public FamilyManager? FamilyManager { get; set; }
    public string LastCurrentType { get; set; }

    public TemplateLoader(Application application, UIDocument activeDocument)
    {
        Application = application;
        ElementHelper = new ElementHelper();
        FamilySymbolHelper = new FamilySymbolHelper();

        var rootFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        var basePath = StaticData.FilePath;

        SharedParameterHandler = new SharedParameterHandler(Application, $@"{Path.Combine(basePath, @"Templates\Meldator_shared_parameters.txt")}");
        ActiveDocument = activeDocument.Document;

        var jsonFile = Path.Combine(basePath, "Templates", "revit_definitions.json");

        try
        {
            var jsonContent = File.ReadAllText(jsonFile);
            var revitFamilyTemplateObject = revit_definitions_class.DeserializeRevitFamilyTemplates(jsonContent);

            // The type key is matched without regard to case. Value.ToString() gives the entry's
            // JSON text, and the fourth quote-delimited piece is the first property's value. For
            // example, { "revit_family_template": "a.rft" } splits into "{ ",
            // "revit_family_template", ": ", "a.rft", …, so index 3 is "a.rft". When no key
            // matches, the default pair's null Value throws and the fallback below is used.
            var templateDefinitionStringContent = revitFamilyTemplateObject.templates
                .FirstOrDefault(x => x.Key.ToLower() == StaticData.GeneralModel.Type.ToLower())
                .Value.ToString().Split('\"')[3].Trim('\"');

            // Templates are kept in a subfolder named after the running Revit version number.
            StructuralConnectionTemplatePath = Path.Combine(basePath, "Templates", application.VersionNumber, templateDefinitionStringContent);
        }
        catch (Exception)
        {
            // Any failure, such as a missing file, an unknown type or an unexpected entry shape,
            // lands here.
            StructuralConnectionTemplatePath = Path.Combine(basePath, "Templates", application.VersionNumber, "General_Model_face_based_structural_connection.rft");
        }
    }

    public FamilySymbol? CreateFamily()
    {
        FamilySymbol? result = null;
        // Only this property is null-checked, yet the names below are built from
        // StaticData.GeneralModel.
        if (GeneralModel is null) return result;
        var typeName = StaticData.GeneralModel.Reference;

        // Default name is "supplier brand Type". HDB and HDB-S append SubType. A level_4 of "HIT"
        // overrides both: supplier "S", brand "B", Type "abc" gives "S B HIT ABC".
        string familyName = $"{StaticData.GeneralModel.Attributes["supplier"]} {StaticData.GeneralModel.Attributes["brand"]} {StaticData.GeneralModel.Type}";
        if (StaticData.GeneralModel.Type == "HDB" || StaticData.GeneralModel.Type == "HDB-S")
        {
            familyName = $"{StaticData.GeneralModel.Attributes["supplier"]} {StaticData.GeneralModel.Attributes["brand"]} {StaticData.GeneralModel.Type} {StaticData.GeneralModel.SubType}";
        }
        if (StaticData.GeneralModel.Hierarchy["level_4"] == "HIT")
        {
            familyName = $"{StaticData.GeneralModel.Attributes["supplier"]} {StaticData.GeneralModel.Attributes["brand"]} {StaticData.GeneralModel.Hierarchy["level_4"]} {StaticData.GeneralModel.Type.ToUpper()}";
        }

        var familyExists = FamilyExists(familyName);
        Autodesk.Revit.DB.Family? family = null;
        // A document is always made from the template. When the family already exists, it is
        // swapped for an editable copy of the project's family.
        Document familyDocument = Application.NewFamilyDocument(StructuralConnectionTemplatePath);
        
        Transaction transaction = new Transaction(familyDocument);
        try
        {
            transaction.Start("NewTransactionForCreatingFamily");

            if (familyExists)
            {
                family = GetFamily(familyName);
                familyDocument = ActiveDocument.EditFamily(family);
            }

            CopyPasteOptions copyOpts = new CopyPasteOptions();
            copyOpts.SetDuplicateTypeNamesHandler(new CustomCopyHandler());
            FamilyManager familyManager = familyDocument.FamilyManager;
            FamilyManager = familyManager;
            transaction.Commit();

            // For a new family, family is still null, so CreateTypeFamily always runs. It opens
            // its own transactions on familyDocument, which is why it sits between the two
            // transactions here.
            bool containTypeName = FamilyTypeExists(family, typeName);
            if (!containTypeName)
            {
                CreateTypeFamily(familyDocument, ActiveDocument, TemplatePath, typeName);
            }

            transaction = new Transaction(familyDocument);
            transaction.Start("NewTransactionForCreatingFamily");

            // A new family always gets the type. An existing one gets it only if it is still
            // missing.
            if (familyExists)
            { 
                if (!FamilyTypeExists(family, typeName))
                {
                    familyManager.NewType(typeName);
                }
            }
            else
            {
                familyManager.NewType(typeName);

            }

            // For a new family, family is null at this point.
            SharedParameterHandler.CreateAndSet(familyManager, family, Attributes);

            new ParameterHelper().SetTypeVisibility(familyManager, typeName, true);

            // The family document's transaction is closed before loading, which Revit requires.
            // Loads with overwrite enabled, so reloading replaces the family and its parameter
            // values already in the project.
            transaction.Commit();
            family = familyDocument.LoadFamily(ActiveDocument, new FamilyLoaderHelper(true));

            // Only a new family is renamed, so later FamilyExists calls find it under familyName.
            if (!familyExists)
            {
                FamilySymbolHelper.RenameFamily(ActiveDocument, family, familyName);
            }

            // result stays null when the loaded family has no type named typeName.
            result = FamilySymbolHelper.GetExistingType(family, typeName);
            


            if (family is not null)
            {
                try
                {
                    var param = familyDocument.OwnerFamily.get_Parameter(BuiltInParameter.OMNICLASS_DESCRIPTION);
                    param.Set("TEST2");
                }
                catch
                {

                }
            }

            // The type in the project is changed in a project transaction. Throws when no type
            // named typeName exists; the catch below then rolls back this step.
            transaction = new Transaction(ActiveDocument);
            transaction.Start("StoreViewConfiguration");
            var customDataMeldatorParameter = result.LookupParameter("Custom Data MELDATOR");

            if (customDataMeldatorParameter is not null)
            {
                string json = JsonConvert.SerializeObject(StaticData.ViewConfiguration);
                customDataMeldatorParameter.Set(json);
            }

            // Set before the commit, so it reflects the last type processed in this call.
            LastCurrentType = typeName;

            transaction.Commit();


        }
        catch (Exception)
        {
            // Only the open transaction is undone; earlier commits, the load and the rename stay.
            // result may already hold the loaded type when the view configuration step fails.
            if (transaction.GetStatus() == TransactionStatus.Started)
            {
                transaction.RollBack();
            }
        }


        return result;
    }

    public Family CreateTypeFamily(Document fatherDocument, Document activeDoc, string TemplatePath, string typeName)
    {
        // A separate child family is made from the same template to hold the generated geometry.
        Document childDocument = Application.NewFamilyDocument(TemplatePath);

        Transaction transaction = new Transaction(childDocument);
        transaction.Start("NewTransactionForCreatingFamily");

        try
        {
            // Geometry creation errors are ignored, so the child can be loaded without geometry.
            MeldatorObject meldatorObject = new MeldatorObject(childDocument);
            meldatorObject.Create(activeDoc, BimModel, XYZ.Zero);
        }
        catch (Exception)
        {

        }
        // For example, "A=1 B" becomes "A_1_B_Vis".
        string innerFamilyTypeParameterName = typeName.Replace("=", "_").Replace(" ", "_") + "_Vis";

        

        childDocument.FamilyManager.NewType(typeName);

        // The child's transaction is committed before LoadFamily, because loading needs both
        // documents free of open transactions.
        transaction.Commit();

        transaction = new Transaction(fatherDocument);
        transaction.Start("NewTransactionAddingVisibility");

        FamilyManager familyManager = fatherDocument.FamilyManager;
        // The visibility parameter exists in the father before the nested family is placed, so
        // AddTypeFamily can bind the instance's visibility to it.
        FamilyParameter pVisibility = new ParameterHelper().CreateVisibilityParameter(familyManager, innerFamilyTypeParameterName);

        transaction.Commit();

        Autodesk.Revit.DB.Family family = childDocument.LoadFamily(fatherDocument, new FamilyLoaderHelper(true));

        try
        {
            // A second nested copy is added with its own visibility parameter; any failure there
            // is ignored.
            CreateTypeVisibilityFamily(fatherDocument, TemplatePath, typeName);
        }
        catch
        {
            
        }

        // RenameFamily runs its own transaction on fatherDocument, so it sits between the
        // committed transactions.
        FamilySymbolHelper.RenameFamily(fatherDocument, family, typeName);


        transaction = new Transaction(fatherDocument);
        transaction.Start("NewTransactionForCreatingFamilyAgain");

        AddTypeFamily(family, fatherDocument, pVisibility);

        transaction.Commit();

        transaction = new Transaction(fatherDocument);

        transaction.Start("SetOffsetDim");
        // Adds or reuses the offset dimension and ties it to a length parameter in the father
        // family.
        CreateReferencePlane(fatherDocument);

        transaction.Commit();


        return family;
    }

    private void CreateReferencePlane(Document OuterFamilyDocument)
    {
        // Used when the translation key is missing, which throws and is caught, or when the lookup
        // returns text starting with "notfound".
        var translated = "Offset from Face MELDATOR";

        try
        {
            var translatedTemp = StaticData.Translations["cad.revit.offset_from_face"];
            if (!translatedTemp.ToLower().StartsWith("notfound"))
            {
                translated = translatedTemp;
            }
        }
        catch { }

        var familyInstances = new FilteredElementCollector(OuterFamilyDocument).OfClass(typeof(FamilyInstance)).ToList();
        // First() throws when the document has no family instance. The dimension measures to this
        // instance's host face.
        var familyInst = familyInstances.First() as FamilyInstance;

        var levels = new FilteredElementCollector(OuterFamilyDocument).OfClass(typeof(Autodesk.Revit.DB.Level)).ToList();
        var collector = new FilteredElementCollector(OuterFamilyDocument).WhereElementIsNotElementType().OfClass(typeof(Autodesk.Revit.DB.View));
        // Throws when the family has no section view.
        var elements = collector.First(x => x.GetType() == typeof(ViewSection));

        // An existing dimension whose name contains the label is reused instead of adding another.
        var dimExists = new FilteredElementCollector(OuterFamilyDocument).OfClass(typeof(Dimension)).ToList().FirstOrDefault(x => x.Name.Contains(translated)) as Dimension;



        if (dimExists == null)
        {
            XYZ p1 = XYZ.Zero;
            // The dimension line runs along Z from (0,0,1) to the origin, measuring from the first
            // level to the host face.
            XYZ p2 = new XYZ(0, 0, 1);
            Line line = Line.CreateBound(p2, p1);


            ReferenceArray referenceArr = new ReferenceArray();
            referenceArr.Append(new Reference(levels.First()));

            referenceArr.Append(familyInst.HostFace);

            dimExists = OuterFamilyDocument.FamilyCreate.NewDimension(elements as View, line, referenceArr);
        }
        // If missing, the parameter is added as an instance length parameter under Constraints.
        FamilyParameter offsetFromFaceParameter = OuterFamilyDocument.FamilyManager.get_Parameter(translated);
        if (offsetFromFaceParameter == null)
        {
            offsetFromFaceParameter = OuterFamilyDocument.FamilyManager.AddParameter(translated, GroupTypeId.Constraints, SpecTypeId.Length, true);
        }

        // Labeling the dimension lets the parameter drive the offset.
        dimExists.FamilyLabel = offsetFromFaceParameter;
    }

    public Family CreateTypeVisibilityFamily(Document fatherDocument, string TemplatePath, string typeName)
    {
        Document childDocument = Application.NewFamilyDocument(TemplatePath);

        Transaction transaction = new Transaction(childDocument);
        transaction.Start("NewTransactionForCreatingFamily");

        // The insertion point number keeps this name apart from CreateTypeFamily's: "A B" at point
        // 2 gives "A_B_Vis_2".
        string innerFamilyTypeParameterName = typeName.Replace("=", "_").Replace(" ", "_") + "_Vis_" + StaticData.BimModel.InsertionPoint.InsertionPointNumber;

        transaction.Commit();

        transaction = new Transaction(fatherDocument);
        transaction.Start("NewTransactionAddingVisibility");

        FamilyManager familyManager = fatherDocument.FamilyManager;
        FamilyParameter pVisibility = new ParameterHelper().CreateVisibilityParameter(familyManager, innerFamilyTypeParameterName);

        transaction.Commit();

        // Both transactions are committed before loading, as LoadFamily requires.
        Autodesk.Revit.DB.Family family = childDocument.LoadFamily(fatherDocument, new FamilyLoaderHelper(true));

        transaction = new Transaction(fatherDocument);
        transaction.Start("NewTransactionForCreatingFamilyAgain");

        AddTypeFamily(family, fatherDocument, pVisibility);

        transaction.Commit();

        return family;
    }

    public FamilySymbol AddTypeFamily(Family InnerFamily, Document OuterFamilyDocument, FamilyParameter familyVisibilityParameter)
    {
        FamilySymbol? genericType = null;
        FamilyInstance? familyInstance = null;
        // Only the first type of the nested family is used.
        foreach (ElementId elementId in InnerFamily.GetFamilySymbolIds())
        {
            genericType = OuterFamilyDocument.GetElement(elementId) as FamilySymbol;

            break;
        }

        if (genericType != null)
        {
            if (!genericType.IsActive)
            {
                // Revit requires a type to be active before an instance of it can be placed.
                genericType.Activate();
            }
            var collector = new FilteredElementCollector(OuterFamilyDocument).WhereElementIsNotElementType().OfClass(typeof(Autodesk.Revit.DB.View));
            var elements = collector.First(x => x.GetType() == typeof(ViewSection));

            var originPoint = new XYZ(0, 0, 0);
            var offsetPoint = new XYZ(0, 0, 0);
            var pointOutside = new XYZ(-5, 0, 0);
            var pointOutside2 = new XYZ(0,0,1);
            var pointOutside3 = new XYZ(0, -1, 0);
            var pointOutside4 = new XYZ(0, 5, 0);
            var pointOutside5 = new XYZ(0, 5.1, 0);
            var pointOutside6 = new XYZ(1, 0, 0);

            var referencePlanes = new FilteredElementCollector(OuterFamilyDocument).WhereElementIsNotElementType().OfClass(typeof(Autodesk.Revit.DB.ReferencePlane)).ToList();

            // The plane is found by name, so repeated calls share one plane. It is created through
            // (0,5,0) and (0,5.1,0) with cut vector (1,0,0) in the active view.
            var customReferencePlane = referencePlanes.FirstOrDefault(x => x.Name == "CustomRefPlane") as ReferencePlane;

            if (customReferencePlane == null)
            {
                customReferencePlane = OuterFamilyDocument.FamilyCreate.NewReferencePlane(pointOutside4, pointOutside5, pointOutside6, OuterFamilyDocument.ActiveView);
                customReferencePlane.Name = "CustomRefPlane";
            }

            XYZ p1 = XYZ.Zero;
            XYZ p2 = new XYZ(-5, 0, 0);
            Line line = Line.CreateBound(p1, p2);
  
            try
            {
                // A failure in placement is swallowed, which leaves familyInstance null and skips the
                // visibility link.
                familyInstance = OuterFamilyDocument.FamilyCreate.NewFamilyInstance(customReferencePlane.GetReference(), XYZ.Zero, pointOutside5, genericType);
            }
            catch { }
        }

        if (familyInstance != null)
        {
            Parameter parameter = familyInstance.get_Parameter(BuiltInParameter.IS_VISIBLE_PARAM);
            if (parameter != null)
            {
                if (familyVisibilityParameter != null)
                {
                    // The association is skipped when the instance's visibility is already bound
                    // to this same parameter, compared by Id.
                    var associatedParameter = OuterFamilyDocument.FamilyManager.GetAssociatedFamilyParameter(parameter);

                    if (associatedParameter == null || associatedParameter.Id.IntegerValue != familyVisibilityParameter.Id.IntegerValue)
                        OuterFamilyDocument.FamilyManager.AssociateElementParameterToFamilyParameter(parameter, familyVisibilityParameter);
                }
            }
            
        }

        // Returns the type even when placement failed, and null when InnerFamily has no types.
        return genericType;
    }

    private bool FamilyTypeExists(Family? family, string familytypename)
    {
        if (family is null) return false;
        FamilySymbol? symbol = FamilySymbolHelper.GetExistingType(family, familytypename);
        if (symbol != null)
        {
            return true;
        }
        return false;
    }

    private bool FamilyExists(string familyname)
    {
        FilteredElementCollector collector = new FilteredElementCollector(ActiveDocument);
        // Same exact, case-sensitive name match as in FamilyLoaderHelper, but always against the
        // active project.
        int count = collector.OfClass(typeof(Autodesk.Revit.DB.Family)).Count(e => e.Name.Equals(familyname));

        if (count > 0)
        {
            return true;
        }
        return false;
    }

    private Family? GetFamily(string familyname)
    {
        FilteredElementCollector collector = new FilteredElementCollector(ActiveDocument);
        // Returns the first family with that exact name, or null.
        return collector.OfClass(typeof(Autodesk.Revit.DB.Family)).FirstOrDefault(e => e.Name.Equals(familyname)) as Autodesk.Revit.DB.Family;
    }


    private bool IsShowRebarsAndCSB()
    {
        // A missing key, or a value that is not a boolean, counts as true.
        ViewConfiguration.ProductData.GuiValues.TryGetValue("show_rebars_csb", out var showRebarsAndCSBRaw);
        var result = showRebarsAndCSBRaw as bool?;
        result ??= true;
        return result!.Value;
    }
}
