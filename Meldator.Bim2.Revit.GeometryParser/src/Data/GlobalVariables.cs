/*
 * Holds one application-wide GUID string as a compile-time constant.
 */
namespace Meldator.Bim2.Revit.GeometryParser.Data
{
    internal static class GlobalVariables
    {
        public const string ApplicationID = "368BAE22-351D-4C84-B49F-D2F3C910E7EE";
    }
}
