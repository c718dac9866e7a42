/*
 * Tags an enum member with a conversion rate and names; Equals(string) is true when any name
 * matches the text after both are upper-cased.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Meldator.Bim2.Common.Api.Common
{

    public class UnitAttribute : Attribute, IEquatable<string>
    {

        public readonly double Rate;
        public readonly IEnumerable<string> Names;
        
        public UnitAttribute(double rate, params string[] names)
        {
            Rate = rate;
            Names = names;
        }

        public bool Equals(string other) => Names.Any(x => x.ToUpper().Equals(other.ToUpper()));
    }
}
