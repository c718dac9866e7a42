/*
 * Builds or reuses a three-level nested Revit family: a geometry family is loaded into a
 * visibility family, which is loaded into a father family, which is loaded into the active
 * project. Create first follows any existing father, child and geometry families by names built
 * from StaticData, and returns the existing father type when every nested type and both visibility
 * parameters are found. Otherwise it opens or creates each family document from the template and
 * fills the geometry document. It then calls CreateInnerFamilySymbol twice, each call loading one
 * level into the next. Any exception inside Create makes it return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Newtonsoft.Json;
using Meldator.Bim2.Revit.Data;
using Meldator.Bim2.Revit.Families.Helpers;
using Autodesk.Revit.DB.Structure;
using Meldator.Bim2.Common.Models.GenericUiModel.InsertionPoint;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Part;
using Meldator.Bim2.Revit.GeometryParser.GeometryCreation.Converter;
using Meldator.Bim2.Revit.Parameters;
using Meldator.Bim2.Revit.Parameters.Helpers;
using Meldator.Bim2.Revit.Families.Templates;
using Location = Meldator.Bim2.Common.Models.GenericUiModel.InsertionPoint.Location;

namespace Meldator.Bim2.Revit.Families.Families;

public class FamilyCreator
{
	/// <summary>
	/// Set on each Create call; the outermost family is finally loaded into this document.
	/// </summary>
	private Document ActiveDocument { get; set; }
	private Autodesk.Revit.ApplicationServices.Application Application { get; set; }
	private TemplateLoader TemplateLoader { get; set; }
	private FamilyLoaderHelper FamilyLoaderHelper { get; set; }
	private SharedParameterHandler SharedParameterHandler { get; set; }
	private ParameterHelper ParameterHelper { get; set; }
	private FamilySymbolHelper FamilySymbolHelper { get; set; }

	public FamilyCreator(Autodesk.Revit.ApplicationServices.Application application, TemplateLoader templateLoader)
	{
		Application = application;
		TemplateLoader = templateLoader;

		FamilyLoaderHelper = new FamilyLoaderHelper();
		ParameterHelper = new ParameterHelper();
		FamilySymbolHelper = new FamilySymbolHelper();

		// The shared parameter file path is built from StaticData.FilePath plus a Templates
		// subfolder.
		SharedParameterHandler = new SharedParameterHandler(Application,
			System.IO.Path.Combine(StaticData.FilePath, "Templates\\Meldator_shared_parameters.txt"));
	}

	public FamilySymbol Create(UIDocument activeDocument)
	{
		ActiveDocument = activeDocument.Document;
		var rootSymbolName = StaticData.GeneralModel.Reference;
		// The father and child type names are built the same way: with Reference "R" and
		// InsertionPointNumber 2, both become "R_visible_2".
		var fatherSymbolName = StaticData.GeneralModel.Reference +
			"_visible_" + StaticData.BimModel.InsertionPoint.InsertionPointNumber;
		var childSymbolName = StaticData.GeneralModel.Reference +
			"_visible_" + StaticData.BimModel.InsertionPoint.InsertionPointNumber;
		var geometryVisibilityName = StaticData.GeneralModel.Reference +
			"_lvtip_" + StaticData.BimModel.InsertionPoint.InsertionPointNumber;
		var fatherVisibilityName = StaticData.GeneralModel.Reference + "_visibility_" +
			StaticData.BimModel.InsertionPoint.InsertionPointNumber;
		// Attributes is cast to a string-keyed dictionary, and a missing "supplier" or "brand" key
		// throws, which the catch below turns into null. For example, supplier "S", brand "B",
		// Type "T" and SubType "U" give "S B T U", "S B T U_Geometry" and "S B T U_Visibility_2".
		var fatherFamilyName = ((IDictionary<string, object>)StaticData.GeneralModel.Attributes)["supplier"].ToString() + " " +
			((IDictionary<string, object>)StaticData.GeneralModel.Attributes)["brand"].ToString() + " " + StaticData.GeneralModel.Type +
			" " + StaticData.GeneralModel.SubType;
		var geometryFamilyName = fatherFamilyName + "_Geometry";
		var childFamilyName = fatherFamilyName + "_Visibility_" +
			StaticData.BimModel.InsertionPoint.InsertionPointNumber;

		try
		{
			Document? document = null;
			Document? family = null;
			Document? fatherDocument = null;

			var fatherFamily = GetFamily(ActiveDocument, fatherFamilyName);
			FamilySymbol? fatherSymbol = null;
			FamilySymbol? childSymbol = null;
			FamilySymbol? rootSymbol = null;
			if(fatherFamily is not null)
			{
				// The nested family documents are opened top-down: the father from the project,
				// the child from the father, and the geometry family from the child.
				fatherDocument = ActiveDocument.EditFamily(fatherFamily);
				var childFamily = GetFamily(fatherDocument, childFamilyName);
				if(childFamily is not null)
				{
					family = fatherDocument.EditFamily(childFamily);
					var geometryFamily = GetFamily(family, geometryFamilyName);
					document = family.EditFamily(geometryFamily);
				}

				fatherSymbol = GetSymbol(fatherFamily, rootSymbolName);
				if(fatherSymbol is not null)
				{
					var visibilityParameter = fatherSymbol.LookupParameter(fatherVisibilityName);
					var secondfatherDocument = ActiveDocument.EditFamily(fatherSymbol.Family);
					// The type's family is opened again, and its first placed FamilyInstance is
					// taken as the child. If there are no instances, First throws and the method
					// returns null.
					var secondFatherFamilyList = new FilteredElementCollector(secondfatherDocument)
					   .OfClass(typeof(FamilyInstance))
					   .ToList();
					childSymbol = GetSymbol(((FamilyInstance)secondFatherFamilyList.First()).Symbol.Family, fatherSymbolName);
					if(childSymbol is not null)
					{
						var geometryVisibilityParameter = childSymbol.LookupParameter(geometryVisibilityName);
						var thirdfatherDocument = secondfatherDocument.EditFamily(childSymbol.Family);
						var thirdFatherFamilyList = new FilteredElementCollector(thirdfatherDocument)
							.OfClass(typeof(FamilyInstance))
							.ToList();
						rootSymbol = GetSymbol(
							((FamilyInstance)thirdFatherFamilyList.First()).Symbol.Family, childSymbolName);
						// The existing father type is reused only when all three nested types and
						// both visibility parameters are present; otherwise the hierarchy is
						// rebuilt.
						if(rootSymbol is not null && visibilityParameter is not null &&
							geometryVisibilityParameter is not null)
						{
							return fatherSymbol;
						}
					}
				}
			}
			// Any level that was not found gets a fresh family document from the template, so a
			// missing child also means a new geometry document.
			if(document is null)
			{
				document = Application.NewFamilyDocument(TemplateLoader.TemplatePath);
			}
			if(family is null)
			{
				family = Application.NewFamilyDocument(TemplateLoader.TemplatePath);
			}
			if(fatherDocument is null)
			{
				fatherDocument = Application.NewFamilyDocument(TemplateLoader.TemplatePath);
			}

			var transaction = new Autodesk.Revit.DB.Transaction(document);
			transaction.Start("GeometryFamilyTransaction");

			//create symbol
			if(rootSymbol is null)
			{
				document.FamilyManager.NewType(childSymbolName);
			}

			// If CreateAllPositions reports failure, the geometry transaction is rolled back and
			// null is returned before anything is loaded.
			var success = CreateAllPositions(document);

			if(!success)
			{
				transaction.RollBack();
				return null;
			}

			transaction.Commit();

			// The geometry document is loaded into the child family document, renamed, and its
			// type is looked up by childSymbolName.
			var loadedFamily = document.LoadFamily(family, new FamilyLoaderHelper(true));
			FamilySymbolHelper.RenameFamily(family, loadedFamily, geometryFamilyName);

			var inner = FamilySymbolHelper.GetExistingType(loadedFamily, childSymbolName);
			var visibilitySymbol = CreateInnerFamilySymbol(family, fatherDocument, inner,
					geometryVisibilityName, childFamilyName, fatherSymbolName, true);

			var secondInner = CreateInnerFamilySymbol(fatherDocument, ActiveDocument, visibilitySymbol, fatherVisibilityName,
				fatherFamilyName, rootSymbolName, false);

			// When the father type has the custom-data parameter, StaticData.ViewConfiguration is
			// stored on it as JSON.
			var customDataParameter = secondInner.LookupParameter("Custom Data MELDATOR");
			if(customDataParameter is not null)
			{
				var jsonCustData =
					JsonConvert.SerializeObject(StaticData.ViewConfiguration);

				customDataParameter.Set(jsonCustData);
			}

			return secondInner;
		}
		catch(Exception)
		{
			return null;
		}
	}

	private bool CreateAllPositions(Document geometryDocument)
	{
		return false;
	}

	/// <summary>
	/// Places one instance of the given type at the origin of document and makes sure a type named
	/// typename exists there. It then links a new visibility parameter to that instance and writes
	/// the shared attributes. Finally it loads document into fatherDocument, renames the loaded
	/// family to familyname and returns its typename type. It returns null if any of the three
	/// inputs is null.
	/// </summary>
	private FamilySymbol? CreateInnerFamilySymbol(Document document,
		Document fatherDocument,
		FamilySymbol symbol,
		string visibilityName,
		string familyname,
		string typename,
		bool createParameters = false)
	{
		if(document is null || fatherDocument is null || symbol is null)
			return null;
		var transaction = new Autodesk.Revit.DB.Transaction(document);
		transaction.Start("CreateInnerFamilyTransaction");
		// The type is activated inside the open transaction before it is placed as an instance.
		symbol.Activate();
		var operationbox = document.FamilyCreate.NewFamilyInstance(XYZ.Zero, symbol, StructuralType.NonStructural);
		bool exists = false;
		// A new type is added only when no existing type already has that name.
		foreach(FamilyType type in document.FamilyManager.Types)
		{
			if(type.Name == typename)
			{
				exists = true;
			}
		}
		if(!exists)
		{
			document.FamilyManager.NewType(typename);
		}
		var parameter = ParameterHelper.CreateVisibilityParameter(document.FamilyManager, visibilityName);

		transaction.Commit();

		ParameterHelper.AssociateElementParameterToFamilyParameter(document, operationbox, parameter);

		var parameterTransaction = new Autodesk.Revit.DB.Transaction(document, "setParametersTransaction");
		// A failure while writing the shared parameters is rolled back and ignored, so loading the
		// family still goes ahead.
		try
		{
			parameterTransaction.Start();
			SharedParameterHandler.CreateAndSet(document.FamilyManager, null, StaticData.Attributes);
			if(createParameters)
			{
				// For the visibility level only, the new parameter is set to 1 on the current
				// type.
				document.FamilyManager.Set(parameter, 1);
			}
			parameterTransaction.Commit();
		}
		catch
		{
			parameterTransaction.RollBack();
		}

		var loadedFamily = document.LoadFamily(fatherDocument, new FamilyLoaderHelper(true));
		FamilySymbolHelper.RenameFamily(fatherDocument, loadedFamily, familyname);
		return FamilySymbolHelper.GetExistingType(loadedFamily, typename);
	}

	private FamilySymbol? GetSymbol(Family? family, string familytypename)
	{
		if(family is null)
			return null;
		var symbol = FamilySymbolHelper.GetExistingType(family, familytypename);
		return symbol;
	}

	/// <summary>
	/// Returns the first Family in the document whose name equals familyname exactly, or null if
	/// there is none.
	/// </summary>
	private Family? GetFamily(Document fatherDocument, string familyname)
	{
		var existingfamilies = new FilteredElementCollector(fatherDocument).OfClass(typeof(Family));
		var familyInstance = existingfamilies
			.FirstOrDefault(e => e.Name.Equals(familyname)) as Family;
		return familyInstance;
	}

	/// <summary>
	/// Maps each usable insertion offset to a key made from the location's integer value followed
	/// by the position's string form. For example, location value 1 with position string "X" gives
	/// the key "1X".
	/// </summary>
	private IDictionary<string, XYZ> GetAllOffsetPositions()
	{
		var availablePoints = StaticData.BimModel.InsertionPoint.AvailablePoints;
		var insertionBox = StaticData.BimModel.InsertionPoint.InsertionBox;

		var positions = new Dictionary<string, XYZ>();

		foreach(Location location in Enum.GetValues(typeof(Location)))
		{
			foreach(InsertionPointPosition position in Enum.GetValues(typeof(InsertionPointPosition)))
			{

				// The Center position is always skipped, as is any position that is not set for
				// that location in availablePoints.
				if(position == InsertionPointPosition.Center)
					continue;
				if(!InsertionPointPositionHelper.IsSet(
				position,
				availablePoints,
				location))
				{
					continue;
				}

				var key = $"{(int)location}{InsertionPointPositionHelper.GetAsString(position)}";
				// Dictionary.Add throws if two location/position pairs produce the same key.
				positions.Add(key,
					InsertionPointPositionHelper.CalculateOffset(position, insertionBox, location).ToXYZ());
			}
		}

		return positions;
	}
}
