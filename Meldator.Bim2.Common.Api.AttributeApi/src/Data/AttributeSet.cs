/*
 * Groups one attribute's Allplan, Revit and Tekla mappings with an untyped value, an optional
 * country list and a key; any member may be null.
 */
using System.Collections.Generic;

namespace Meldator.Bim2.Common.Api.AttributeApi.Data
{
    public class AttributeSet
    {
        public IEnumerable<AllplanAttribute>? Allplan { get; set; }

        public IEnumerable<RevitAttribute>? Revit { get; set; }

        public IEnumerable<TeklaAttribute>? Tekla { get; set; }

        public object? Value { get; set; }

        public IEnumerable<string>? Countries { get; set; }

        public string? Key { get; set; }
    }
}
