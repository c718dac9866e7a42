/*
 * Writes the shared StaticData.Attributes list onto Tekla model objects. Both CreateAndSet
 * overloads skip entries with no Attribute or no Value, turn spaces in ParameterKey into
 * underscores, and return true in every case. For a part, the tab name chooses between a dynamic
 * attribute and a user property. For an assembly, every written value becomes a user property with
 * an lvt_ prefix, numbers are formatted with the invariant culture, and Modify is called once
 * after the loop.
 */
using Develoh.Bim.TS.Helpers;
using Meldator.Bim2.Tekla.Data;
using System.Collections.Generic;
using Tekla.Structures.Model;

namespace Meldator.Bim2.Tekla.Attributes
{
    public class TeklaAttributeHandler
    {
        private List<AttributeWrapper> TeklaAttributes { get; set; }

        public TeklaAttributeHandler() {
            if (StaticData.Attributes != null)
            {
                TeklaAttributes = StaticData.Attributes;
            }
        }

        /// <summary>
        /// Parameters from the "Meldator" tab go to dynamic attributes with a lowercased key; all
        /// others become user properties with the key as given.
        /// </summary>
        public bool CreateAndSet(Part teklaPart) {
            if (StaticData.Attributes != null)
            {
                foreach (var attribute in TeklaAttributes)
                {
                    if (attribute.Attribute == null)
                    {
                        continue;
                    }
                    var value = attribute.Value;
                    if (value != null)
                    {
                        // Example: key "Fire Rating" on the Meldator tab becomes dynamic attribute
                        // fire_rating; on any other tab it stays Fire_Rating as a user property.
                        var key = attribute.Attribute.ParameterKey.Replace(" ", "_");
                            if (attribute.Attribute.TabName == "Meldator")
                            {
                                key = key.ToLower();
                                teklaPart.SetDynamicAttribute(key, value.ToString());
                            }
                            else
                            {
                                teklaPart.SetUserProperty(key, value.ToString());
                            }
                        
                    }
                }
            }

            return true;
        }

        public bool CreateAndSet(Assembly teklaAssembly) {
            if (StaticData.Attributes != null)
            {
                foreach (var attribute in TeklaAttributes)
                {
                    if (attribute.Attribute == null)
                    {
                        continue;
                    }
                    // Example: ParameterKey "Fire Rating" becomes lvt_fire_rating.
                    var key = $"lvt_{attribute.Attribute.ParameterKey.Replace(" ", "_").ToLower()}";

                    if (attribute.Value != null)
                    {
                        // Only int, double and string values are written; a value of any other
                        // runtime type produces no property.
                        if (attribute.Value is int)
                        {
                            var value = (int)attribute.Value;
                            teklaAssembly.SetUserProperty(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        }

                        if (attribute.Value is double)
                        {
                            var value = (double)attribute.Value;
                            // Example: 0.25 becomes 250 and is written as "250", with no
                            // culture-dependent decimal separator.
                            value = value * 1000; //its in m, but should be in mm
                            teklaAssembly.SetUserProperty(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        }

                        if (attribute.Value is string text)
                        {
                            teklaAssembly.SetUserProperty(key, text);
                        }
                    }
                }
                // Modify runs once, after all properties are set, and only when the shared list is
                // non-null.
                teklaAssembly.Modify();
            }
            
            return true;
        }
    }
}
