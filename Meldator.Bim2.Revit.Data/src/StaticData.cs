using System.Collections.Generic;
using Meldator.Bim2.Common.CadLink;
using Meldator.Bim2.Common.Models.GenericUiModel;
using Meldator.Bim2.Common.Models.ProductModel.Bim;
using Meldator.Bim2.Common.Models.ProductModel.General;
using Meldator.Bim2.Common.Models.ProductModel.InsertionPoint;
using Meldator.Bim2.Common.Models.GenericUiModel.Log;
using Meldator.Bim2.Common.Api.TranslationApi;

namespace Meldator.Bim2.Revit.Data
{
    /// <summary>
    /// Static class containing the generateevent and used throughout the project.
    /// </summary>
    public static class StaticData
    {
        /// <summary>
        /// These flags are shared process-wide, so whoever sets one must also reset it; nothing in
        /// this class clears them.
        /// </summary>
        public static bool FamilyPlacing = false;

        /// <summary>
        /// Bool informing wether is a multipart profile
        /// </summary>
        public static bool IsMultiPart = false;

        public static bool LDSImport = false;

        public static string MultiPartReference { get; set; }

        /// <summary>
        /// The insertion point of the profile
        /// </summary>

        public static InsertionPoint InsertionPoint { get; set; }

        /// <summary>
        /// All generate events generated
        /// </summary>
        public static List<GenerateEvent> GenerateEvents = new List<GenerateEvent>();


        /// <summary>
        /// Main generate event constaining the Main part generate event data!

        /// </summary>
        public static GenerateEvent MainPartGenerateEvent = new GenerateEvent();


        /// <summary>
        /// Store the uploaded file path
        /// </summary>
        public static string FilePath { get; set; }

        public static GeneralModel GeneralModel { get; set; }
        public static BimModel BimModel { get; set; }

        /// <summary>
        /// The dictionary from the event is assigned directly, so changes made through either
        /// reference are seen by both.
        /// </summary>
        public static IDictionary<object, object> Attributes { get; set; }

        public static IDictionary<object, object> MultiPartAttributes { get; set; }
        public static ViewConfiguration ViewConfiguration { get; set; }


        public static string CurrentPartName { get; set; }

        /// <summary>
        /// Stays null until SetData runs with a non-null event.
        /// </summary>
        public static List<RevitFeature> AllVisibilities { get; set; } = null;


        public static ViewState activeTab { get; set; }


        public static ITranslation Translations { get; set; }


        /// <summary>
        /// Use the GenerateEvent data to set all required static data
        /// </summary>
        /// <param name="generateEvent"></param>
        public static void SetData(GenerateEvent generateEvent)
        {
            // A null event is ignored, and all values from the previous call stay in place.
            if (generateEvent == null)
                return;

            // Only these five members are refreshed here. MultiPartAttributes, InsertionPoint,
            // FilePath, CurrentPartName and the flags keep whatever was set elsewhere.
            GeneralModel = generateEvent.General;
            ViewConfiguration = generateEvent.ViewConfiguration;
            BimModel = generateEvent.Bim;
            Attributes = generateEvent.Attributes;
            AllVisibilities = generateEvent.AllRevitVisibilities;
        }
    }
}
