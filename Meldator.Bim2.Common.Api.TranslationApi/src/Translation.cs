/*
 * Answers dotted, case-insensitive translation keys from one loaded TranslationFile. The indexer
 * lowercases the key and takes its first segment as the section. It resolves the remaining
 * segments against the GUI maps, a named product's sections, or a CAD usage map. Failures come
 * back as "notfound: " or "invalid: " plus the lowercased key, which IsValid detects.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Meldator.Bim2.Common.Api.TranslationApi {
    public interface ITranslation {
        string Culture { get; }
        string this[string key] { get; }
        IDictionary<string, string> GetCadTranslations(string cad);
    }

    public class Translation : ITranslation {
        public string Culture { get; private set; }
        public TranslationFile File { get; private set; }

        public Translation(string culture, TranslationFile file) {
            Culture = culture;
            File = file;
        }

        /// <summary>
        /// Gives an empty culture and an empty file, so every well-formed lookup through the
        /// indexer reports not found.
        /// </summary>
        public Translation() {
            Culture = string.Empty;
            File = new TranslationFile();
        }

        public IDictionary<string, TranslationFile> translations { get; private set; }

        /// <summary>
        /// Example: "Products.Valve.Type_Name.DN50" becomes segments products, valve, type_name,
        /// dn50. The product whose lowercased name is valve is chosen, and its TypeName entry whose
        /// lowercased key is dn50 is returned. If either is absent, the result is "notfound:
        /// products.valve.type_name.dn50".
        /// </summary>
        public string this[string key] {
            get {
                if (key == null) {
                    return "no_key_provided";
                }
                var internalKey = key.ToLower();
                try {
                    var segments = internalKey.Split('.');

                    // A key with no dot, such as "gui_general", is reported as invalid rather than
                    // looked up.
                    if (!internalKey.Contains(".")) {
                        throw new FormatException();
                    }

                    if (segments.Length < 1) {
                        throw new FormatException();
                    }

                    switch (segments[0]) {

                        case "gui_general":
                            // Only the second segment is used here, so "gui_general.save.extra"
                            // looks up save.
                            return GetDictionaryValue(File.GuiGeneral, segments[1]);

                        case "gui_configuration":
                            return GetDictionaryValue(File.GuiConfiguration, segments[1]);

                        case "products": {

                                if (segments.Length < 3) {
                                    throw new FormatException();
                                }

                                var product = segments[1];
                                if (File.Products.Any(x => x.Key.ToLower().Equals(product))) {
                                    ProductTranslation translation = File.Products.First(x => x.Key.ToLower().Equals(product)).Value;
                                    // The four named sections read a fourth segment, so a
                                    // three-segment key like products.valve.type_name raises an
                                    // index error that is caught below and reported as invalid.
                                    // Any other third segment is looked up directly in Other.
                                    switch (segments[2]) {
                                        case "type_description":
                                            return GetDictionaryValue(translation.TypeDescription, segments[3]);
                                        case "type_name":
                                            return GetDictionaryValue(translation.TypeName, segments[3]);
                                        case "material":
                                            return GetDictionaryValue(translation.Material, segments[3]);
                                        case "sub_type_description":
                                            return GetDictionaryValue(translation.SubTypeDescription, segments[3]);
                                        default:
                                            return GetDictionaryValue(translation.Other, segments[2]);
                                    }
                                } else throw new KeyNotFoundException();
                            }
                        case "cad":
                            if (segments.Length < 3) {
                                throw new FormatException();
                            }
                            var usage = segments.ElementAt(1);
                            var cadTranslation = segments.ElementAt(2);
                            // Like the other sections, CAD lookups ignore the case of stored keys;
                            // a missing usage or entry throws KeyNotFoundException, reported as
                            // not found.
                            return GetDictionaryValue(GetCadTranslations(usage), cadTranslation);

                        default:
                            throw new KeyNotFoundException();

                    }
                } catch (KeyNotFoundException) {
                    return "notfound: " + internalKey;
                } catch (FormatException) {
                    return "invalid: " + internalKey;
                } catch (IndexOutOfRangeException) {
                    return "invalid: " + internalKey;
                }
            }
        }

        /// <summary>
        /// Compares each stored key, lowercased, against key, which callers pass already
        /// lowercased. A missing key throws KeyNotFoundException so the indexer can report it as
        /// not found.
        /// </summary>
        private string GetDictionaryValue(IDictionary<string, string> translation, string key) {
            if (translation.Any(x => x.Key.ToLower().Equals(key))) {
                return translation.FirstOrDefault(x => x.Key.ToLower().Equals(key)).Value;
            }
            throw new KeyNotFoundException();
        }

        /// <summary>
        /// Matches the markers by substring, so any text containing notfound or invalid anywhere
        /// counts as not valid; null is not valid either.
        /// </summary>
        public static bool IsValid(string translation) {
            return translation != null
                && !translation.Contains("notfound")
                && !translation.Contains("invalid");
        }

        /// <summary>
        /// Builds a lowercased copy of the CAD map on each call. An unknown usage returns a new
        /// empty map rather than throwing, and two stored usages that differ only in case make
        /// ToDictionary throw.
        /// </summary>
        public IDictionary<string, string> GetCadTranslations(string cad) {
            cad = cad.ToLower();
            var result = File.CadTranslations.ToDictionary(x => x.Key.ToLower(), x => x.Value);
            if (!result.ContainsKey(cad)) {
                return new Dictionary<string, string>();
            }
            return result[cad];
        }
    }
}
