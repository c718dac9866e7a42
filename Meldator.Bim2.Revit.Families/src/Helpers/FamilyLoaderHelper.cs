/*
 * Answers Revit's callbacks for reloading a family that is already in the target document, and
 * looks up families and types by name. The explicit IFamilyLoadOptions methods are the ones Revit
 * calls during LoadFamily; the public ref-parameter overloads return a flag but leave their ref
 * arguments unchanged. Both flags start true, and the bool constructor sets them to the same
 * value, so with that constructor every callback gives one answer.
 */
using Autodesk.Revit.DB;
using System.Linq;

namespace Meldator.Bim2.Revit.Families.Helpers;

public class FamilyLoaderHelper : IFamilyLoadOptions
{
    /// <summary>
    /// Read only by the public OnFamilyFound overload; both interface callbacks read
    /// OverWriteParamsIfSharedFamilyInUse instead.
    /// </summary>
    public bool OverWriteParamsIfFamilyInUse = true;
    public bool OverWriteParamsIfSharedFamilyInUse = true;

    public FamilyLoaderHelper()
    {
        
    }

    public FamilyLoaderHelper(bool overwriteParams)
    {
        OverWriteParamsIfFamilyInUse = overwriteParams;
        OverWriteParamsIfSharedFamilyInUse = overwriteParams;
    }

    public bool OnFamilyFound(bool familyInUse, ref bool overwriteParameterValues)
    {
        return OverWriteParamsIfFamilyInUse;
    }

    public bool OnSharedFamilyFound(Family sharedFamily, bool familyInUse, ref FamilySource source, ref bool overwriteParameterValues)
    {
        return OverWriteParamsIfSharedFamilyInUse;
    }

    /// <summary>
    /// Returning true lets the load go on over the existing family, and a true out value replaces
    /// its parameter values with those from the loaded file.
    /// </summary>
    bool IFamilyLoadOptions.OnFamilyFound(
        bool familyInUse,
        out bool overwriteParameterValues)
    {
        overwriteParameterValues = OverWriteParamsIfSharedFamilyInUse;
        return OverWriteParamsIfSharedFamilyInUse;
    }

    bool IFamilyLoadOptions.OnSharedFamilyFound(
        Family sharedFamily,
        bool familyInUse,
        out FamilySource source,
        out bool overwriteParameterValues)
    {
        // FamilySource.Project keeps the project's copy of a shared nested family rather than the
        // one inside the loaded file.
        source = FamilySource.Project;
        overwriteParameterValues = OverWriteParamsIfSharedFamilyInUse;
        return OverWriteParamsIfSharedFamilyInUse;
    }

    public bool FamilyTypeExists(Autodesk.Revit.DB.Family? family, string familytypename)
    {
        if (family is null) return false;
        // A null family counts as having no types; otherwise the answer comes from
        // FamilySymbolHelper.GetExistingType.
        FamilySymbol? symbol = new FamilySymbolHelper().GetExistingType(family, familytypename);
        if (symbol != null)
        {
            return true;
        }
        return false;
    }

    public bool FamilyExists(Document doc, string familyname)
    {
        FilteredElementCollector collector = new FilteredElementCollector(doc);
        // Name matching uses string.Equals, so it is exact and case-sensitive.
        int count = collector.OfClass(typeof(Autodesk.Revit.DB.Family)).Count(e => e.Name.Equals(familyname));

        if (count > 0)
        {
            return true;
        }
        return false;
    }
    public Family? GetFamily(Document doc, string familyname)
    {
        FilteredElementCollector collector = new FilteredElementCollector(doc);
        int count = collector.OfClass(typeof(Autodesk.Revit.DB.Family)).Count(e => e.Name.Equals(familyname));
        // The element is fetched again by Id and cast; when no family carries the name, count is 0
        // and null is returned.
        var element = collector.OfClass(typeof(Autodesk.Revit.DB.Family)).FirstOrDefault(e => e.Name.Equals(familyname));

        if(count > 0)
        {
            return  doc.GetElement(element.Id) as Autodesk.Revit.DB.Family;
        }
        return null;
    }
}
