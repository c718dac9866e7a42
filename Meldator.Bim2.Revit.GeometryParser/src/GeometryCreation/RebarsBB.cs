/*
 * Bundles a bounding box with the family visibility and parameter that go with it.
 */
using Autodesk.Revit.DB;

namespace Meldator.Bim2.Revit.GeometryParser.GeometryCreation
{

  public   struct RebarsBB
    {
        public BoundingBoxXYZ BB;
        public FamilyElementVisibility ElementVisibility;       
        public FamilyParameter Parameter;

    }
}
