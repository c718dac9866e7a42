/*
 * Builds a Product from one full HIT item and the country's specifics. Convert takes the general
 * data from ParseGeneral and the Bim model from BimModelConverter, which reads the same item.
 * ParseGeneral merges the item's product attributes with fixed fields and materials. It also takes
 * the hierarchy as strings and the approval from the country's HIT certificate, and passes four
 * dimensions to BimModelConverter.ToMeter.
 */
using System.Collections.Generic;
using System.Linq;
using Meldator.Bim2.Common.Api.CountrySpecificApi.Data;
using Meldator.Bim2.Common.Api.HitSelectorApi.Data;
using Meldator.Bim2.Common.Models.ProductModel;
using Meldator.Bim2.Common.Models.ProductModel.General;

namespace Meldator.Bim2.Common.Api.HitSelectorApi.Converter
{
    /// <summary>
    /// Turns a HIT item into a product: the general data from the item and the country's HIT data,
    /// the Bim model from its geometry
    /// </summary>
    internal class HitItemConverter
    {
        private readonly FullHitItem hitItem;
        private readonly CountrySpecifics countrySpecifics;

        public HitItemConverter(FullHitItem hitItem, CountrySpecifics countrySpecifics)
        {
            this.hitItem = hitItem;
            this.countrySpecifics = countrySpecifics;
        }

        public Product Convert()
        {
            return new Product
            {
                General = ParseGeneral(),
                Bim = BimModelConverter.ParseBimModel(hitItem)
            };
        }

        private GeneralModel ParseGeneral()
        {
            // Copies the product attributes into a new dictionary so the added keys don't change
            // the item; a missing product map starts empty. The fixed keys set next replace any
            // product entries with the same names.
            var attributes = (hitItem.product ?? new Dictionary<string, object>()).ToDictionary(x => x.Key, x => x.Value);
            attributes["supplier"] = hitItem.supplier;
            attributes["brand"] = hitItem.brand;
            attributes["thread_size"] = hitItem.thread_size;
            attributes["typegroup_description"] = hitItem.typegroup_description;
            // Each material becomes its own attribute. For example, key "body" with value "steel"
            // gives "material_body": "steel". A missing material map adds nothing.
            foreach (var material in hitItem.materials ?? new Dictionary<string, string>())
            {
                attributes["material_" + material.Key] = material.Value;
            }

            // If the country specifics, their HIT data or the certificate is null, approvals
            // becomes an empty list instead of throwing. Both Reference and UiReference take the
            // item reference. Hierarchy values become strings, and null values stay null. Each
            // dimension passes both its _mm field and its plain field to ToMeter.
            var hit = countrySpecifics?.Hit;
            return new GeneralModel
            {
                Reference = hitItem.reference,
                UiReference = hitItem.reference,
                Type = hitItem.type,
                Hierarchy = (hitItem.hierarchy ?? new Dictionary<string, object>()).ToDictionary(x => x.Key, x => x.Value?.ToString()),
                Attributes = attributes,
                ApprovalsAndCertifications = new ApprovalsAndCertificationsModel
                {
                    approvals = hit?.Certificate == null ? new List<string>() : new List<string> { hit.Certificate }
                },
                Geometry = new GeometryModel
                {
                    Data = new Dictionary<string, object>
                    {
                        ["height"] = BimModelConverter.ToMeter(hitItem.height_mm, hitItem.height),
                        ["thickness"] = BimModelConverter.ToMeter(hitItem.thickness_mm, hitItem.thickness),
                        ["length"] = BimModelConverter.ToMeter(hitItem.length_mm, hitItem.length),
                        ["concrete_cover"] = BimModelConverter.ToMeter(hitItem.concrete_cover_mm, hitItem.concrete_cover)
                    }
                }
            };
        }
    }
}
