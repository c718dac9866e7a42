/*
 * Holds user settings for the plugin: software path, language, country, export, delivery-group and
 * project-settings locations, and the Revit auto-update switch.
 */
using System;

namespace Meldator.Bim2.Common.CadLink.Configs
{
    /// <summary>
    /// General user-configuration DTO for the application
    /// </summary>
    public class PluginSettings
    {
        public string MeldatorDesignSoftwarePath { get; set; } = String.Empty;
        /// <summary>
        /// Language and Country have no initializer, so they start as null while the path
        /// properties start empty.
        /// </summary>
        public string Language { get; set; }
        public string Country { get; set; }
        public string ListExportPath { get; set; } = String.Empty;
        public string DeliveryGroupPath { get; set; } = String.Empty;
        public string ProjectSettingsPath { get; set; } = String.Empty;
        public string ProjectSettingsFilename { get; set; } = "Meldator BIM Plugin settings";
        public bool IsRevitAutoUpdateEnabled { get; set; }
    }
}
