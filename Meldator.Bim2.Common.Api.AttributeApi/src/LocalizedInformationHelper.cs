/*
 * Resolves a path of key components against CountrySpecifics. The path leads from top-level fields
 * into per-language localized information and from there into a documentation dictionary. The
 * three GetValue overloads call one another in that order, each using its own components and
 * passing the rest down. Every level matches keys case-insensitively and throws
 * KeyNotFoundException for an unknown key.
 */
using Meldator.Bim2.Common.Api.CountrySpecificApi.Data;
using System.Collections.Generic;
using System.Linq;

namespace Meldator.Bim2.Common.Api.AttributeApi
{
    internal static class LocalizedInformationHelper
    {
        /// <summary>
        /// The path ["localized_information", "de", "documentation", "x"] passes ["de",
        /// "documentation", "x"] to the language overload. For ["legal_name"] the method returns
        /// LegalName, and any trailing components are ignored.
        /// </summary>
        public static object? GetValue(CountrySpecifics? countrySpecifics, IEnumerable<string> components)
        {
            if (!components.Any())
            {
                throw new KeyNotFoundException();
            }

            string key = components.ElementAt(0).ToLower();

            switch (key)
            {
                case "localized_information":
                    {
                        return GetValue(countrySpecifics.LocalizedInformation, components.Skip(1));
                    }
                case "legal_name":
                    {
                        return countrySpecifics.LegalName;
                    }
                case "legal_id":
                    {
                        return countrySpecifics.LegalId;
                    }
                case "support_tech":
                    {
                        return countrySpecifics.SupportTech;
                    }
                case "support_bim":
                    {
                        return countrySpecifics.SupportBim;
                    }
                default:
                    {
                        throw new KeyNotFoundException();
                    }
            }
        }

        /// <summary>
        /// The language is upper-cased and compared with upper-cased dictionary keys, so "de" finds
        /// "DE", and the first match wins. The second component then picks a field, and only
        /// "documentation" reads further components. A path that stops right after the language
        /// throws ArgumentOutOfRangeException from ElementAt, not KeyNotFoundException.
        /// </summary>
        private static object? GetValue(IDictionary<string, LocalizedInformation>? localizedInformations, IEnumerable<string> components)
        {
            string language = components.ElementAt(0).ToUpper();
            if (!localizedInformations.Any(x => x.Key.ToUpper().Equals(language)))
            {
                throw new KeyNotFoundException();
            }

            LocalizedInformation localizedInformation = localizedInformations.First(x => x.Key.ToUpper().Equals(language)).Value;
            string key = components.ElementAt(1).ToLower();

            switch (key)
            {
                case "website":
                    {
                        return localizedInformation.Website;
                    }
                case "website_update":
                    {
                        return localizedInformation.WebsiteUpdate;
                    }
                case "documentation_concretetoconcrete":
                    {
                        return localizedInformation.ConcreteConcreteDocumentation;
                    }
                case "documentation_steeltoconcrete":
                    {
                        return localizedInformation.SteelConcreteDocumentation;
                    }
                case "documentation":
                    {
                        return GetValue(localizedInformation.Documentation, components.Skip(2));
                    }
                default:
                    {
                        throw new KeyNotFoundException();
                    }
            }
        }

        /// <summary>
        /// Both sides are lower-cased, so "Product" finds a key "product". If two keys differ only
        /// in case, the first one enumerated is returned.
        /// </summary>
        private static object? GetValue(IDictionary<string, string> dictionary, IEnumerable<string> keys)
        {
            if (!keys.Any())
            {
                throw new KeyNotFoundException();
            }

            string product = keys.ElementAt(0).ToLower();
            if (!dictionary.Any(x => x.Key.ToLower() == product))
            {
                throw new KeyNotFoundException();
            }

            return dictionary.First(x => x.Key.ToLower() == product).Value;
        }
    }
}
