/*
 * Finds the first non-type element in a document whose Mark parameter equals a given string,
 * returning null when none matches.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace Meldator.Bim2.Revit.Families.Elements
{
	public class ElementHelper
	{
		public ElementHelper()
		{ }

		public Element? GetElementByName(Document familyDoc, string name)
		{
			List<Element> elementList = [];

			var builtInParameter = BuiltInParameter.ALL_MODEL_MARK;
			var pvp = new ParameterValueProvider(new ElementId(builtInParameter));
			FilterStringRuleEvaluator evaluator = new FilterStringEquals();
			// The rule reads the built-in Mark value of each element and tests it for equality
			// with the name.
			var rule = new FilterStringRule(pvp, evaluator, name);
			var elementParameterFilter = new ElementParameterFilter(rule);

			FilteredElementCollector fec = new FilteredElementCollector(familyDoc);
			elementList.AddRange(fec
				  .WhereElementIsNotElementType()
				  .WherePasses(elementParameterFilter)
				  .ToElements());
			// When several elements share the mark, only the first one the collector yields is
			// returned.
			if(elementList.Count > 0)
			{
				var element = elementList[0];
				return element;
			}
			
				return null;
		}
	}
}
