/*
 * Assembles the generate event for a product. The main view's library reverse lookup turns the
 * product key and type into a family, a type and a collection file name. Attributes are optionally
 * fetched and mapped for the target software. The decrypted collection UI file supplies log
 * functions that are evaluated against the product. Settings, translation and country data are
 * read from the MainView singleton, and the insertion point data is packed into a view
 * configuration.
 */
using Meldator.Bim.Common.Functions.LogFunctions;
using Meldator.Bim2.Common.Api.AttributeApi;
using Meldator.Bim2.Common.Api.AttributeApi.Data;
using Meldator.Bim2.Common.Api.CountrySpecificApi.Data;
using Meldator.Bim2.Common.CadLink;
using Meldator.Bim2.Common.CadLink.Configs;
using Meldator.Bim2.Common.GeometryParser;
using Meldator.Bim2.Common.Models.GenericUiModel;
using Meldator.Bim2.Common.Models.GenericUiModel.Log;
using Meldator.Bim2.Common.Models.ProductModel;
using Meldator.Bim2.Common.SoftwareCommons;
using Meldator.Bim2.Common.Views.MainView.Helpers;
using Meldator.Bim2.Common.Views.MainView.Services;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Meldator.Bim2.Common.Views.MainView.Helpers
{
    internal class ProductHelper
    {
        /// <summary>
        /// Reads country, language, translation and version from the MainView singleton's view
        /// model, so the main view must already exist. The attribute sets fetched for the product
        /// and its GUI values are converted by GeometryParser into a dictionary for the given
        /// software.
        /// </summary>
        internal static async Task<Dictionary<object, object>> GetAttributes(Product product, string productKey, string collection, IDictionary<string, object> guiValues, SoftwareType software)
        {
            var selectedCountry = MainView.Instance.ViewModel.Settings.SelectedCountry;
            var selectedLanguage = MainView.Instance.ViewModel.Settings.SelectedLanguage;
            var translation = MainView.Instance.ViewModel.CurrentTranslation;

            SoftwareKeys softwareKeys = new SoftwareKeys()
            {
                PluginVersion = MainView.Instance.ViewModel.Settings.SoftwareVersion,
                SoftwareType = MainView.Instance.ViewModel.SoftwareType
            };
            CountrySpecifics countrySpecifics = MainView.Instance.ViewModel.CountrySpecifics;

            var client = new AttributeClient(collection, FileHelper.AttributePath, selectedCountry, selectedLanguage, translation, softwareKeys, FileHelper.CustomerFolder, FileHelper.FilePassword);
            IEnumerable<AttributeSet> attributes = null;
            // A failure while fetching attributes is logged and handed on to the caller.
            try
            {
                attributes = await client.GetAttributes(product, guiValues, countrySpecifics);
            }
            catch (Exception ex)
            {
                Framework.Logger.MeldatorLoggerFactory.Instance.GetLogger().Error("Failed to get attributes, reason: {0}", ex.Message);
                throw;
            }

            return GeometryParser.GeometryParser.GetSoftwareAttributes(attributes, software);
        }

        /// <summary>
        /// Builds a code from the level digit followed by the insertion point number. IsMin gives
        /// 0, IsMid gives 1 and anything else gives 2, so a mid point numbered 3 yields "13". IsMin
        /// is tested first and wins if both flags are set.
        /// </summary>
        private static string GetInsertionPointLocation(Product product)
        {
            int level = 0;
            if (product.Bim.InsertionPoint.SelectedInsertionPoint.IsMin) { level = 0; }
            else if (product.Bim.InsertionPoint.SelectedInsertionPoint.IsMid) { level = 1; }
            else { level = 2; }


            return $"{level}{product.Bim.InsertionPoint.InsertionPointNumber}";
        }

        private static InsertionPointConfig GetInsertionPointConfig(Product product)
        {
            return new InsertionPointConfig()
            {
                Levels = product.Bim.InsertionPoint.SelectedInsertionPoint.GetLevels(),
                RotationAngle = product.Bim.InsertionPoint.RotationAngle,
                ManualOffset = product.Bim.InsertionPoint.ManualOffset
            };
        }

        private static ViewConfiguration GetViewConfiguration(Product product, string productKey, string collection, string type)
        {
            return new ViewConfiguration()
            {
                ProductData = new LoadProductData()
                {
                    Reference = product.General.UiReference,
                    Product = collection,
                    Type = type,
                    InsertionPoint = GetInsertionPointConfig(product)
                },
                InsertionPointLocation = GetInsertionPointLocation(product)
            };
        }

        internal static async Task<GenerateEvent> GetGenerateEvent(Product product, string productKey, SoftwareType softwareType, IDictionary<string, object> mainGuiValues, bool addAttributes = true)
        {
            // Takes the first value of each product option as its GUI value. These product values
            // go to the attribute request, while mainGuiValues, which fall back to them when null,
            // drive the log functions.
            var guiValues = product.Options.ToDictionary(x => x.Key, x => x.Value.FirstOrDefault());
            if (mainGuiValues == null)
            {
                mainGuiValues = guiValues;
            }

            string selectedCountry = MainView.Instance.ViewModel.Settings.SelectedCountry;

            (string family, string type, string fileName) = MainView.Instance.libraryView.ReverseLookup(productKey, product.General.Type, selectedCountry);

            // Stays empty when addAttributes is false, so the event then carries no attributes.
            Dictionary<object, object> attributes = new Dictionary<object, object>();
            if (addAttributes)
            {
                // The family from the reverse lookup is passed as the product key and the type as
                // the collection, matching GetAttributes' parameter order.
                attributes = await GetAttributes(product, family, type, guiValues, softwareType);
            }

            string filePath = Path.Combine(FileHelper.CollectionsFolder, fileName);
            List<RevitFeature> revitFeatures = new List<RevitFeature>();
            // The collection file is stored encrypted with the shared file password. When it is
            // missing, no log functions run and the visibility list stays empty.
            if (File.Exists(filePath))
            {
                string json = File.ReadAllText(filePath);
                json = EncryptionHelper.DecryptString(FileHelper.FilePassword, json);
                Ui uiJson = JsonConvert.DeserializeObject<Ui>(json);

                revitFeatures = ApplyLogFunctions(product, softwareType, mainGuiValues, uiJson.LogFunctions);
            }

            return new GenerateEvent()
            {
                General = product.General,
                Bim = product.Bim,
                Attributes = attributes,
                Geometry = product.General.Geometry,
                ViewConfiguration = GetViewConfiguration(product, productKey, family, type),
                AllRevitVisibilities = revitFeatures
            };
        }

        /// <summary>
        /// Evaluates the log functions against the product and GUI values, then collects the
        /// resulting visibility actions from the evaluated product for SoftwareType.Revit only.
        /// Other software types and a null function list give an empty list.
        /// </summary>
        private static List<RevitFeature> ApplyLogFunctions(Product product, SoftwareType softwareType, IDictionary<string, object> guiValues, IEnumerable<LogFunction> logFunctions)
        {
            var revitFeatures = new List<RevitFeature>();

            if (logFunctions != null)
            {
                using (var evaluator = new LogFunctionHelper(logFunctions, softwareType))
                {
                    // Reassigning the parameter changes only the product used below for
                    // GetAllActions. The caller's reference is not replaced, so any change the
                    // generated event sees must come from Evaluate altering the passed object
                    // itself.
                    product = evaluator.Evaluate(product, guiValues);

                    if (SoftwareType.Revit.Equals(softwareType))
                    {
                        // Must run inside the using block, since the evaluator is disposed once
                        // the block ends.
                        revitFeatures = evaluator.GetAllActions(product, guiValues);
                    }
                }
            }

            return revitFeatures;
        }
    }
}
