/*
 * Finds a family type by name and renames a family inside its own Revit transaction. RenameFamily
 * commits the rename or rolls it back. It therefore needs a document with no transaction already
 * open.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System;

namespace Meldator.Bim2.Revit.Families.Helpers;

public class FamilySymbolHelper
{
    public FamilySymbol? GetExistingType(Autodesk.Revit.DB.Family family, string typeName)
    {
        foreach (ElementId symbolId in family.GetFamilySymbolIds())
        {
            var result = family.Document.GetElement(symbolId) as FamilySymbol;

            // The search stops at the first id that does not resolve to a FamilySymbol, so later
            // types are never checked.
            if (result is null)
            {
                return null;
            }

            // The type name comparison is exact and case-sensitive.
            if (result.Name == typeName)
            {
                return result;
            }
        }
        return null;
    }

    public void RenameFamily(Document projectDoc, Autodesk.Revit.DB.Family fam, string familyName)
    {
        // If either argument is null, nothing happens.
        if (fam != null && projectDoc != null)
        {
            using var trans = new Transaction(projectDoc, "Rename Family");
            trans.Start();

            try
            {
                fam.Name = familyName;
                trans.Commit();
            }
            catch (Exception)
            {
                // A failed rename, such as one to a name already in use, is rolled back and not
                // reported, so the family keeps its old name.
                trans.RollBack();

            }
        }
    }
}
