/*
 * Plain data for a Revit feature: a name, a formula, and connected BIM part names starting as an
 * empty list.
 */
using System.Collections.Generic;

namespace Meldator.Bim2.Common.Models.GenericUiModel.Log
{
    public class RevitFeature
    {
        public string Name { get; set; }
        public string Formula { get; set; }
        public List<string> ConnectedBimParts { get; set; } = new List<string>();
    }
}
