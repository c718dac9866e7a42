/*
 * Copies a fixed set of attribute values onto a Tekla part as user properties. The constructor
 * captures the shared StaticData.Attributes list and builds a map from user-property name to the
 * ParameterName to look up. Set walks that map and writes each found value as a string.
 */
using System.Collections.Generic;
using System.Linq;
using Meldator.Bim2.Tekla.Data;
using Tekla.Structures.Model;

namespace Meldator.Bim2.Tekla.Attributes {
    public class ArticleAttributes {
        private List<AttributeWrapper> TeklaAttributes { get; set; }
        private IDictionary<string, string> builtinAttributeKeys { get; set; }

        public ArticleAttributes() {
            if (StaticData.Attributes != null) {
                TeklaAttributes = StaticData.Attributes;
            }

            // Two keys, type and PRODUCT_CODE, both read the Type parameter, so both properties
            // get the same string.
            builtinAttributeKeys = new Dictionary<string, string>() {
                { "fabricator", "Fabricator name" },
                { "type", "Type" },
                { "nomination", "Product range" },
                { "art_number", "Product code" },
                { "PRODUCT_CODE", "Type" },
                { "PRODUCT_DESCR", "Product description" },
                { "IFC_CLASS_REF_CODE", "A" }
            };
        }

        public bool Set(Part teklaPart) {
            if (StaticData.Attributes != null) {
                foreach (var attribute in builtinAttributeKeys) {
                    try {
                        var value = TeklaAttributes.FirstOrDefault(a => a.Attribute.ParameterName == attribute.Value).Value;
                        if (value != null) {
                            teklaPart.SetUserProperty(attribute.Key, value.ToString());
                        }
                    } catch {
                        continue;
                    }
                }
            }
            return true;
        }
    }
}
