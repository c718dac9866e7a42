/*
 * Contract for a geometry object that builds itself at an insertion point with a given family
 * visibility, optionally as the main object, and yields a Revit solid for an origin.
 */
using Autodesk.Revit.DB;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Part;

namespace Meldator.Bim2.Revit.GeometryParser.GeometryCreation.BaseObjects
{
    public interface BaseObjectInterface
    {
        ComponentType Type { get; }
        string Name { get; set; }


        bool Create(XYZ InsertionPoint, FamilyElementVisibility Visibility, bool MainObject);

        Solid CreateSolid(Origin origin);
    }
}
