using System;
using System.IO;
using Meldator.Bim2.Common.SoftwareCommons;

namespace Meldator.Bim2.Common.Views.MainView
{
    /// <summary>
    /// The folders of the plug-in, all below its plugin folder, and the data package's password.
    /// The data package is unzipped into <see cref="DataFolder"/>.
    /// </summary>
    public static class FileHelper
    {
        /// <summary>
        /// The key the data package files are encrypted with; empty outside production.
        /// </summary>
        public static string FilePassword { get; set; } = string.Empty;

        public static string SoftwareVersion { get; set; }

        /// <summary>
        /// The plugin's own folder; the settings' AppDataPath where it is set.
        /// </summary>
        public static string PluginFolder { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Meldator", "BIM-Plugin");

        public static string CustomerFolder { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Meldator", "BIM-Plugin", "customer");

        public static string LogFolder => Path.Combine(PluginFolder, "logs");

        public static string DataFolder => Path.Combine(PluginFolder, "data");

        public static string CollectionsFolder => Path.Combine(DataFolder, "collections");

        public static string GeneralFolder => Path.Combine(DataFolder, "general");

        public static string TranslationsPath => Path.Combine(DataFolder, "translations");

        public static string AttributePath => Path.Combine(DataFolder, "attributes");

        public static string PicturesPath => Path.Combine(DataFolder, "pictures");

        public static string ConfigurationPictures => Path.Combine(PicturesPath, "configuration");

        public static string PartListTemplatesPath => Path.Combine(DataFolder, "templates", "part_list");

        public static string OrderListTemplatesPath => Path.Combine(DataFolder, "templates", "order_list");

        /// <summary>
        /// The folder of one CAD software's own files, e.g. "tekla".
        /// </summary>
        public static string SoftwareFolder(SoftwareType softwareType) => Path.Combine(PluginFolder, softwareType.ToString().ToLower());
    }
}
