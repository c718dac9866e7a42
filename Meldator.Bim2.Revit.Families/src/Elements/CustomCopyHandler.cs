/*
 * Resolves type-name clashes during a Revit copy by keeping the types already present in the
 * destination document.
 */
using Autodesk.Revit.DB;

namespace Meldator.Bim2.Revit.Families.Elements;

public class CustomCopyHandler : IDuplicateTypeNamesHandler
{
	public DuplicateTypeAction OnDuplicateTypeNamesFound(DuplicateTypeNamesHandlerArgs args)
	{
		return DuplicateTypeAction.UseDestinationTypes;
	}
}
