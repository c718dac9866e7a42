/*
 * Builds the attribute sets to write for a product from JSON attribute files kept in a static
 * folder and, optionally, in a customer folder. GetAttributes picks the files whose names match
 * the collection, product type and sub type, and reads them from most specific to least specific.
 * For each file it resolves values from six sources: customer values, the product's own data,
 * translations, country specifics, GUI input and generated values. The first set stored under a
 * key is kept, so more specific files and earlier sources take priority. Revit entries for other
 * countries are then dropped, and Allplan, Revit and Tekla entries repeated across sets stay only
 * in the set visited first.
 */
using Meldator.Bim2.Common.Api.AttributeApi.Api;
using Meldator.Bim2.Common.Api.AttributeApi.Data;
using Meldator.Bim2.Common.Api.CountrySpecificApi.Data;
using Meldator.Bim2.Common.Api.FileClientBase;
using Meldator.Bim2.Common.Api.TranslationApi;
using Meldator.Bim2.Common.Models.ProductModel;
using Meldator.Bim2.Common.SoftwareCommons;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Meldator.Bim2.Common.Api.AttributeApi
{
    /// <summary>
    /// Files are listed and read through the base class, which receives the static folder and the
    /// file password; GetFiles and GetFileContent come from there.
    /// </summary>
    public class AttributeClient : FileClientBase.FileClientBase, IAttributeClient
    {
        /// <summary>
        /// The least specific file name. It has one dot, so it sorts after every other matched
        /// file.
        /// </summary>
        private const string COMMON_FILE_NAME = "common.json";
        /// <summary>
        /// With two dots this sorts ahead of common.json, and level with collection.common.json;
        /// ties keep their earlier order in the file list.
        /// </summary>
        private const string CUSTOMER_COMMON_FILE_NAME = "common.customer.json";
        /// <summary>
        /// Read from the root of the customer folder. Its values are looked up by customer
        /// attribute keys exactly as they are written.
        /// </summary>
        private const string CUSTOMER_ATTRIBUTES = "customer_attributes.json";
        /// <summary>
        /// Holds the constructor's country argument unchanged; ConvertKey substitutes it for
        /// [SelectedCountryLanguage].
        /// </summary>
        private readonly string CountryLanguage;
        /// <summary>
        /// Derived from CountryLanguage by CountryHelper. It is used for placeholder substitution
        /// and for the case-insensitive country filters on sets and Revit entries.
        /// </summary>
        private readonly string Country;
        private readonly string Language;
        private readonly ITranslation Translation;
        private readonly string Collection;
        private readonly SoftwareKeys SoftwareKeys;

        /// <summary>
        /// May be null. In that case, or when the folder does not exist, customer attributes are
        /// skipped.
        /// </summary>
        private readonly string CustomerAttributesPath;

        /// <summary>
        /// Path.Combine with a single argument yields staticPath itself.
        /// </summary>
        public AttributeClient(string collection, string staticPath, string country, string language, ITranslation translation, SoftwareKeys softwareKeys, string customerAttributePath = null, string filePassword = "") : base(Path.Combine(staticPath), filePassword)
        {
            Collection = collection;
            CountryLanguage = country;
            Language = language;
            Translation = translation;
            // Computed once here, so every lookup and filter made by this client uses the same
            // country.
            Country = CountryHelper.GetCountry(CountryLanguage);
            SoftwareKeys = softwareKeys;
            CustomerAttributesPath = customerAttributePath;
        }

        /// <summary>
        /// Returns the customer value map together with a lazy sequence of customer attribute
        /// files.
        /// </summary>
        private async Task<(IDictionary<string, object> values, IEnumerable<string> attributeFiles)> GetCustomerAttributeFiles()
        {
            if(this.CustomerAttributesPath == null || !Directory.Exists(this.CustomerAttributesPath))
            {
                throw new NotSupportedException();
            }
            string path = Path.Combine(this.CustomerAttributesPath, CUSTOMER_ATTRIBUTES);

            var fileContent = await GetFileContent(path, true, false);

            var values = JsonConvert.DeserializeObject<IDictionary<string, object>>(fileContent);

            // Only the Attributes folder directly below each subfolder of the customer path is
            // searched. The sequence is lazy, so the folders are listed only when the caller
            // enumerates it, which happens inside its try block.
            var commonfiles = Directory.GetDirectories(CustomerAttributesPath)
                .Select(dir => GetFiles(Path.Combine(dir, "Attributes"), "*.json")).SelectMany(file => file);

            return (values, commonfiles);
        }


        public async Task<IEnumerable<AttributeSet>> GetAttributes(Product product, IDictionary<string, object> guiValues, CountrySpecifics countrySpecifics)
        {
            // Type and sub type are made file-name safe and lowercased because they are compared
            // with lowercased file names. A null type becomes empty, giving patterns such as
            // "abc..common.json".
            var type = ReplaceInvalidCharacters(product.General.Type).ToLower();
            var subType = ReplaceInvalidCharacters(product.General.SubType).ToLower();
            var collection = Collection.ToLower();

            // Static files from the base folder. Customer files are placed in front of them below.
            IEnumerable<string> files = GetFiles("*.json");

            IDictionary<string, object> customerAttributes = null;
            // Any failure in this block is swallowed, including the NotSupportedException for a
            // missing customer folder. customerAttributes then stays null and customer values are
            // not resolved.
            try
            {
                //Check CustomerAttributes
                var (values, customerFiles) = await this.GetCustomerAttributeFiles();

                // Each customer file is prepended, so the list ends up with the most-dotted
                // customer file first and all customer files ahead of the standard files. The
                // later ordering is stable, so among files with equal dot counts, customer files
                // still come first. Only the dots of the file name count, not of its folders.
                customerFiles.OrderBy(x => Path.GetFileName(x).Count(y => y == '.')).ToList().ForEach(file => files = files.Prepend(file));

                // Assigned only after the file list was built, so a failure while listing files
                // also leaves the customer values unused.
                customerAttributes = values;
            }
            catch(Exception)
            {
            }


            // With collection "abc", type "wall" and sub type "x", common.json has one dot,
            // abc.common.json two, and abc.wall.common.json and abc.wall.x.json three; each
            // customer variant has one more. Sorting by dot count, descending, puts the most
            // specific files first, and since AddOrReplace keeps the first value per key, those
            // files override less specific ones.
            var attributeFiles = files.Where(x =>
            {
                var info = new FileInfo(x);
                var name = info.Name.ToLower();
                return name.Equals(COMMON_FILE_NAME) ||
                name.Equals(collection + ".common.json") ||
                name.Equals(collection + "." + type + ".common.json") ||
                name.Equals(collection + "." + type + "." + subType + ".json") ||
                name.Equals(CUSTOMER_COMMON_FILE_NAME) ||
                name.Equals(collection + ".common.customer.json") ||
                name.Equals(collection + "." + type + ".common.customer.json") ||
                name.Equals(collection + "." + type + "." + subType + ".customer.json");
            }).OrderByDescending(x => Path.GetFileName(x).Count(y => y == '.')).ToList();

            // Keyed by attribute name across all files. The first set stored for a key is final.
            var attributes = new Dictionary<string, AttributeSet>();

            foreach (var file in attributeFiles)
            {
                string content;
                // Customer files are read with a different last argument to GetFileContent than
                // static files.
                if (file.EndsWith("customer.json"))
                {
                    content = await GetFileContent(file, false, false);
                }
                else
                {
                     content = await GetFileContent(file, false, true);
                }

                var att = JsonConvert.DeserializeObject<AttributeFile>(content);

                // The order of these six calls sets the priority within one file. For a key
                // present in several sections, the customer value wins over product data, which
                // wins over translations, and so on down to programmed values.
                AddOrReplace(GetCustomerAttributes(att, customerAttributes));
                AddOrReplace(GetEngineeringDBAttributes(att, product));
                AddOrReplace(GetTranslationAttributes(att, product, this.Translation));
                AddOrReplace(GetCountrySpecificAttributes(att, product, countrySpecifics));
                AddOrReplace(GetGuiAttributes(att, product, guiValues));
                AddOrReplace(GetProgrammedAttributes(att, product));

                //add or replace
                void AddOrReplace(IDictionary<string, AttributeSet> other)
                {
                    if (other == null)
                    {
                        return;
                    }

                    foreach (KeyValuePair<string, AttributeSet> element in other)
                    {
                        if (attributes.ContainsKey(element.Key))
                        {
                            continue;
                        }

                        // A set with a Countries list is kept only if the list holds the current
                        // country, compared case-insensitively. An empty list therefore excludes
                        // the set, while a null list admits every country.
                        if (element.Value.Countries != null)
                        {
                            if (!element.Value.Countries.Any(x => Country.ToLower().Equals(x.ToLower())))
                            {
                                continue;
                            }
                        }
                        attributes.Add(element.Key, element.Value);
                    }
                }
            }

            // A lazy view over the dictionary values. Count and ElementAt re-enumerate it on every
            // call but yield the same set objects, so the changes below land in the stored sets.
            var attributeSets = attributes.Select(x => x.Value);

            //remove duplicates
            for (int i = 0; i < attributeSets.Count(); i++)
            {
                var set = attributeSets.ElementAt(i);

                //remove revit duplicates inside of the set
                if (set.Revit != null)
                {
                    // Revit entries restricted to other countries are removed one at a time until
                    // none remain. Entries with a null Countries list stay.
                    var revitSet = set.Revit.ToList();

                    while (revitSet != null && revitSet.Any(r => r.Countries != null &&  !r.Countries.Any(x => Country.ToLower().Equals(x.ToLower()))))
                    {
                        revitSet.Remove( revitSet.First(r => r.Countries != null && !r.Countries.Any(x => Country.ToLower().Equals(x.ToLower()))));
                    }
                    set.Revit = revitSet;
                }
                

                //this set has priority over every other set
                for (int j = 0; j < attributeSets.Count(); j++)
                {
                    //skip same id
                    if(i == j)
                    {
                        continue;
                    }

                    var otherSet = attributeSets.ElementAt(j);

                    // Allplan entries match by Id, and Revit and Tekla entries match by Equals.
                    RemoveAllplanDuplicates(set, otherSet);
                    RemoveRevitDuplicates(set, otherSet);
                    RemoveTeklaDuplicates(set, otherSet);
                }
            }


            // Sets left with no Allplan, Revit or Tekla entries are dropped. The result is lazy
            // and is evaluated when the caller enumerates it.
            return attributeSets.Where(x =>
            {
                return (x.Allplan != null && x.Allplan.Count() > 0) ||
                    (x.Revit != null && x.Revit.Count() > 0) || (x.Tekla != null && x.Tekla.Count() > 0);
            });
        }

        /// <summary>
        /// Resolves each entry through GetCountrySpecificsValue and writes the value into the
        /// deserialized set. A failed lookup keeps whatever Value the file supplied, and entries
        /// whose Value is still null are dropped. GroupBy keeps the first entry per key.
        /// </summary>
        private IDictionary<string, AttributeSet> GetCountrySpecificAttributes(AttributeFile file, Product product, CountrySpecifics countrySpecifics)
        {
            if (file == null || file.CountrySpecific == null)
            {
                return null;
            }

            if (countrySpecifics == null)
            {
                return null;
            }

            return file.CountrySpecific.Select(x =>
            {
                try
                {
                    x.Value.Value = GetCountrySpecificsValue(countrySpecifics, product, x.Key);
                }
                catch (Exception)
                {

                }
                return x;

            }).Where(x => x.Value.Value != null).GroupBy(x => x.Key).Select(x => x.First()).ToDictionary(x => x.Key, x => x.Value);
        }

        /// <summary>
        /// Unlike the other sources, entries are kept even when the converted key is absent from
        /// guiValues or the lookup fails. A GUI entry is therefore always offered to AddOrReplace
        /// with its file value, possibly null, and blocks later sources that use the same key.
        /// </summary>
        private IDictionary<string, AttributeSet> GetGuiAttributes(AttributeFile file, Product product, IDictionary<string, object> guiValues)
        {
            if (file == null || file.Gui == null)
            {
                return null;
            }

            if (guiValues == null)
            {
                return null;
            }

            return file.Gui.Select(x =>
            {
                try
                {

                    string key = ConvertKey(x.Key, product);
                    if (!guiValues.ContainsKey(key))
                    {
                        return x;
                    }

                    x.Value.Value = guiValues[key];
                }
                catch (Exception)
                {

                }
                return x;

            }).GroupBy(x => x.Key).Select(x => x.First()).ToDictionary(x => x.Key, x => x.Value);
        }

        /// <summary>
        /// A translation rejected by IsValid leaves the file's value in place. Entries still null
        /// afterwards are dropped.
        /// </summary>
        private Dictionary<string, AttributeSet> GetTranslationAttributes(AttributeFile file, Product product, ITranslation translation)
        {
            if (file == null || file.Translations == null)
            {
                return null;
            }

            if (translation == null)
            {
                return null;
            }

            return file.Translations.Select(x =>
            {
                try
                {

                    string key = ConvertKey(x.Key, product);
                    string res = translation[key];

                    if (!TranslationApi.Translation.IsValid(res))
                    {
                        return x;
                    }

                    x.Value.Value = res;
                }
                catch (Exception)
                {

                }
                return x;

            }).Where(x => x.Value.Value != null).GroupBy(x => x.Key).Select(x => x.First()).ToDictionary(x => x.Key, x => x.Value);
        }

        /// <summary>
        /// Values come from the product through GetEngineeringDBValue. Any exception there, such as
        /// the KeyNotFoundException for an unknown path, leaves the file value unchanged.
        /// </summary>
        private Dictionary<string, AttributeSet> GetEngineeringDBAttributes(AttributeFile file, Product product)
        {
            if (file == null || file.EngineeringDB == null)
            {
                return null;
            }

            if (product == null)
            {
                return null;
            }

            return file.EngineeringDB.Select(x =>
            {
                try
                {
                    x.Value.Value = GetEngineeringDBValue(product, x.Key);
                }
                catch (Exception)
                {

                }
                return x;
            }).Where(x => x.Value.Value != null).GroupBy(x => x.Key).Select(x => x.First()).ToDictionary(x => x.Key, x => x.Value);
        }

        /// <summary>
        /// Customer values are looked up by the key exactly as written in the file. Unlike the
        /// other sources, ConvertKey is not applied here.
        /// </summary>
        private Dictionary<string, AttributeSet> GetCustomerAttributes(AttributeFile file, IDictionary<string, object> values)
        {
            if (file == null || file.CustomerAttributes == null)
            {
                return null;
            }

            if (values == null)
            {
                return null;
            }

            return file.CustomerAttributes.Select(x =>
            {
                try
                {
                    x.Value.Value = GetDictionaryKey(values, x.Key);
                }
                catch (Exception)
                {

                }
                return x;

            }).Where(x => x.Value.Value != null).GroupBy(x => x.Key).Select(x => x.First()).ToDictionary(x => x.Key, x => x.Value);
        }

        /// <summary>
        /// Removes from other the Revit entries that equal entries in thisSet; thisSet itself is
        /// not changed. If either list is null there is nothing to compare.
        /// </summary>
        private void RemoveRevitDuplicates(AttributeSet thisSet, AttributeSet other)
        {
            if (thisSet.Revit == null)
            {
                return;
            }
            if (other.Revit == null)
            {
                return;
            }

            // Copied to a list so entries can be removed, then assigned back to other.
            var otherSetRevit = other.Revit.ToList();

            foreach (var attribute in thisSet.Revit)
            {
                if (otherSetRevit.Any(x => x.Equals(attribute)))
                {
                    otherSetRevit.Remove(otherSetRevit.First(x => x.Equals(attribute)));
                }
            }

            other.Revit = otherSetRevit;
        }

        /// <summary>
        /// Works like the Revit variant, but entries match on Id alone. Two Allplan entries with
        /// the same Id and different content still count as duplicates.
        /// </summary>
        private void RemoveAllplanDuplicates(AttributeSet thisSet, AttributeSet other)
        {
            if (thisSet.Allplan == null)
            {
                return;
            }

            if (other.Allplan == null)
            {
                return;
            }


            var otherSetAllplan = other.Allplan.ToList();

            foreach (var attribute in thisSet.Allplan)
            {
                if (otherSetAllplan.Any(x => x.Id.Equals(attribute.Id)))
                {
                    otherSetAllplan.Remove(otherSetAllplan.First(x => x.Id.Equals(attribute.Id)));
                }
            }

            other.Allplan = otherSetAllplan;
        }

        /// <summary>
        /// Works like the Revit variant, comparing Tekla entries with Equals.
        /// </summary>
        private void RemoveTeklaDuplicates(AttributeSet thisSet, AttributeSet other)
        {
            if (thisSet.Tekla == null)
            {
                return;
            }

            if (other.Tekla == null)
            {
                return;
            }

            var otherSetTekla = other.Tekla.ToList();

            foreach (var attribute in thisSet.Tekla)
            {
                if (otherSetTekla.Any(x => x.Equals(attribute)))
                {
                    otherSetTekla.Remove(otherSetTekla.First(x => x.Equals(attribute)));
                }
            }

            other.Tekla = otherSetTekla;
        }


        /// <summary>
        /// Replaces '/' with '_', so a type such as "A/B" appears in file names as "A_B". A null or
        /// empty value gives an empty string.
        /// </summary>
        private string ReplaceInvalidCharacters(string type)
        {
            if (string.IsNullOrEmpty(type))
            {
                return "";
            }

            type = type.Replace('/', '_');
            return type;
        }

        /// <summary>
        /// Type and sub type are inserted raw here, not sanitized or lowercased as they are for
        /// file names. [SelectedSub_type], [SelectedSub-type] and [SelectedMaterial] all become the
        /// sub type; with type "Wall", "Name_[SelectedType]" becomes "Name_Wall".
        /// </summary>
        private string ConvertKey(string key, Product product)
        {
            string type = product.General.Type;
            string subType = product.General.SubType;

            key = key.Replace("[SelectedCountry]", Country);
            key = key.Replace("[SelectedCountryLanguage]", CountryLanguage);
            key = key.Replace("[SelectedLanguage]", Language);
            key = key.Replace("[SelectedProduct]", Collection);
            key = key.Replace("[SelectedType]", type);
            key = key.Replace("[SelectedSub_type]", subType);
            key = key.Replace("[SelectedSub-type]", subType);
            key = key.Replace("[SelectedMaterial]", subType);
            
            // Product attributes with a non-null key and value can be referenced as
            // [attributes.name]; "[attributes.width]" with width 200 becomes "200". Placeholders
            // for absent or null attributes stay in the key.
            if(product.General.Attributes != null)
            {
                var values = product.General.Attributes
                .Where(x => x.Key != null && x.Value != null)
                .ToDictionary(x => x.Key, x => x.Value.ToString());

                foreach (KeyValuePair<string, string> keyValue in values)
                {
                    var keyToFind = "[attributes." + keyValue.Key + "]";
                    var keyToReplace = keyValue.Value;

                    key = key.Replace(keyToFind, keyToReplace);
                }
            }

            return key;
        }

        /// <summary>
        /// The converted key is split on dots and lowercased, and the segments choose a product
        /// field: "General.Reference" returns product.General.Reference. A substituted value
        /// containing a dot adds segments. Unknown paths throw KeyNotFoundException and too few
        /// segments make ElementAt throw; callers catch both.
        /// </summary>
        private object GetEngineeringDBValue(Product product, string key)
        {
            key = ConvertKey(key, product);

            var values = key.Split('.').Select(x => x.ToLower());

            //general
            if (values.ElementAt(0).Equals("General".ToLower()))
            {
                if (values.ElementAt(1).Equals("Reference".ToLower()))
                {
                    return product.General.Reference;
                }
                else if (values.ElementAt(1).Equals("Type".ToLower()))
                {
                    return product.General.Type;
                }
                else if (values.ElementAt(1).Equals("sub_type"))
                {
                    return product.General.SubType;
                }
                else if (values.ElementAt(1).Equals("Hierarchy".ToLower()))
                {
                    // Hierarchy and Attributes are looked up with the lowercased third segment, so
                    // their keys must match that spelling.
                    return GetDictionaryKey(product.General.Hierarchy.ToDictionary(x => x.Key, x => (object)x.Value), values.ElementAt(2));
                }
                else if (values.ElementAt(1).Equals("Attributes".ToLower()))
                {
                    return GetDictionaryKey(product.General.Attributes, values.ElementAt(2));
                }
                else if (values.ElementAt(1).Equals("approvals_and_certifications".ToLower()))
                {
                    // Approvals are joined with ", ", and ", EPD" is added when epd is set:
                    // approvals A and B give "A, B, EPD". An empty approvals list makes Aggregate
                    // throw, and the caller catches it.
                    var aggregate = product.General.ApprovalsAndCertifications.approvals.Aggregate((current, next) => current + ", " + next);
                    if (product.General.ApprovalsAndCertifications.epd)
                    {
                        aggregate += ", EPD";
                    }
                    return aggregate;

                }
                else if (values.ElementAt(1).Equals("Geometry".ToLower()))
                {
                    if (values.Count() >= 2)
                    {
                        // Geometry is indexed by all segments after the second.
                        return product.General.Geometry[values.Skip(2)];
                    }
                }
            }
            //bim
            else if (values.ElementAt(0).Equals("Bim".ToLower()))
            {
                if (values.ElementAt(1).Equals("Classification".ToLower()))
                {
                    if (values.Count() >= 2)
                    {
                        IDictionary<string, string> dict = product.Bim.Classification;

                        // A missing classification map or key ends in KeyNotFoundException.
                        if (dict == null)
                            throw new KeyNotFoundException();

                        string classificationKey = values.ElementAt(2);
                        if (dict.ContainsKey(classificationKey))
                        {
                            return dict[classificationKey];
                        }
                    }
                }
            }
            throw new KeyNotFoundException();  //try optional catch it later


        }

        /// <summary>
        /// Unlike GetEngineeringDBValue, the segments are passed to LocalizedInformationHelper with
        /// their original casing.
        /// </summary>
        private object GetCountrySpecificsValue(CountrySpecifics countrySpecifics, Product product, string key)
        {
            key = ConvertKey(key, product);

            var values = key.Split('.');

            if (values.Count() == 0)
                throw new KeyNotFoundException();

            return LocalizedInformationHelper.GetValue(countrySpecifics, values);
        }

        /// <summary>
        /// Throws for a missing key but returns a stored null, which callers then filter out.
        /// </summary>
        private object GetDictionaryKey(IDictionary<string, object> dict, string key)
        {
            if (!dict.ContainsKey(key))
                throw new KeyNotFoundException();

            return dict[key];
        }

        /// <summary>
        /// There is no product check here, since ConvertKey reads product.General directly.
        /// GetProgrammedValue always returns a string, so an entry is dropped only if the
        /// computation throws and the file gave no value.
        /// </summary>
        private Dictionary<string, AttributeSet> GetProgrammedAttributes(AttributeFile file, Product product)
        {
            if (file == null || file.Programmed == null)
            {
                return null;
            }

            return file.Programmed.Select(x =>
            {
                try
                {
                    var key = ConvertKey(x.Key, product);

                    x.Value.Value = GetProgrammedValue(key);
                }
                catch (Exception)
                {

                }
                return x;

            }).Where(x => x.Value.Value != null).GroupBy(x => x.Key).Select(x => x.First()).ToDictionary(x => x.Key, x => x.Value);
        }

        /// <summary>
        /// Lowercases the key, then replaces tokens in sequence, each on the output of the previous
        /// step. Text inserted earlier is therefore scanned by later tokens, and "sw" matches
        /// anywhere, including inside longer words. "sw_country" becomes the software type, an
        /// underscore and the country. timestamp inserts the current ticks, so the value differs on
        /// every call.
        /// </summary>
        private object GetProgrammedValue(string key)
        {
            key = key.ToLower();
            key = key.Replace("pluginversion", this.SoftwareKeys.PluginVersion.ToString());
            key = key.Replace("sw", this.SoftwareKeys.SoftwareType.ToString());
            key = key.Replace("country", Country);
            key = key.Replace("timestamp", DateTime.Now.Ticks.ToString());
            return key;
        }
    }
}
