/*
 * Enumerations for the deployment environment and the software type; None is the default
 * SoftwareType value.
 */
namespace Meldator.Bim2.Common.SoftwareCommons
{
    public enum AppEnvironment
    {
        Production,
        Staging,
        Testing
    }
    
    public enum SoftwareType
    {
        None,
        Allplan,
        Tekla,
        Revit,
        TESTING
    }
}
