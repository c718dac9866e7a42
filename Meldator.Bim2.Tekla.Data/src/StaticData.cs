using System.Collections.Generic;
using Meldator.Bim2.Common.Api.TranslationApi;
using Meldator.Bim2.Common.CadLink;
using Meldator.Bim2.Common.Models.ProductModel.Bim;
using Meldator.Bim2.Common.Models.ProductModel.General;

namespace Meldator.Bim2.Tekla.Data
{
    /// <summary>
    /// The product being built and the panel's Tekla settings, shared by the CAD link, the plug-ins
    /// and the geometry creation in one Tekla process.
    /// </summary>
    public static class StaticData
    {
        public static ITranslation UITranslations { get; set; } = new Translation();

        public static CustomTeklaContainerModel CustomDataModel { get; set; } = new CustomTeklaContainerModel();

        public static BimModel BimModel { get; set; }

        public static List<AttributeWrapper> Attributes { get; set; } = new List<AttributeWrapper>();

        public static GeneralModel GeneralModel { get; set; }

        public static ViewConfiguration ViewConfiguration { get; set; }

        public static MultiGenerateEvent MultiGenerateEvent { get; set; }

        /// <summary>
        /// Takes a product's data for the next build.
        /// </summary>
        public static void SetData(GenerateEventWrapper data)
        {
            BimModel = data.Bim;
            Attributes = data.AttributesWrapper;
            GeneralModel = data.General;
            ViewConfiguration = data.ViewConfiguration;
        }
    }
}
