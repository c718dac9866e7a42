/*
 * Keeps one shared, read-only PropertyChangedEventArgs per notified property name, so the
 * view-model classes can raise PropertyChanged without allocating a new args object on each
 * change. Each field is named after the property it announces, and its string must match that
 * property's name exactly, because listeners such as data bindings match notifications by
 * PropertyName; a mismatch leaves the bound value stale without any error being raised.
 */
using System.ComponentModel;

namespace Meldator.Bim2.Common.Models.ViewModel
{
    /// <summary>
    /// Internal, so only this assembly's models use these instances; PropertyChangedEventArgs
    /// exposes PropertyName read-only, so one instance can be shared by every object that raises
    /// it.
    /// </summary>
    internal static class PropertyChangedArgs
    {
        /// <summary>
        /// Each field name repeats its string; when renaming a property, change the field and the
        /// string together so existing raise calls keep pointing to the right name.
        /// </summary>
        internal static readonly PropertyChangedEventArgs ApiEnvironment = new PropertyChangedEventArgs("ApiEnvironment");
        internal static readonly PropertyChangedEventArgs AppDataPath = new PropertyChangedEventArgs("AppDataPath");
        internal static readonly PropertyChangedEventArgs AppEnvironment = new PropertyChangedEventArgs("AppEnvironment");
        /// <summary>
        /// Entries for CountrySpecifics, CurrentTranslation, CurrentView, IsConfigurationEnabled,
        /// LastViewState, Settings and SoftwareType match MainViewModel properties; the rest match
        /// SettingsModel property names.
        /// </summary>
        internal static readonly PropertyChangedEventArgs CountrySpecifics = new PropertyChangedEventArgs("CountrySpecifics");
        internal static readonly PropertyChangedEventArgs CurrentTranslation = new PropertyChangedEventArgs("CurrentTranslation");
        internal static readonly PropertyChangedEventArgs CurrentView = new PropertyChangedEventArgs("CurrentView");
        internal static readonly PropertyChangedEventArgs CustomerDataPath = new PropertyChangedEventArgs("CustomerDataPath");
        internal static readonly PropertyChangedEventArgs DeliveryGroupPath = new PropertyChangedEventArgs("DeliveryGroupPath");
        internal static readonly PropertyChangedEventArgs DisableUpdates = new PropertyChangedEventArgs("DisableUpdates");
        internal static readonly PropertyChangedEventArgs EncryptionKey = new PropertyChangedEventArgs("EncryptionKey");
        internal static readonly PropertyChangedEventArgs FileVersion = new PropertyChangedEventArgs("FileVersion");
        internal static readonly PropertyChangedEventArgs InstallationLanguage = new PropertyChangedEventArgs("InstallationLanguage");
        internal static readonly PropertyChangedEventArgs IsConfigurationEnabled = new PropertyChangedEventArgs("IsConfigurationEnabled");
        internal static readonly PropertyChangedEventArgs IsRevitAutoUpdateEnabled = new PropertyChangedEventArgs("IsRevitAutoUpdateEnabled");
        internal static readonly PropertyChangedEventArgs LastSynced = new PropertyChangedEventArgs("LastSynced");
        internal static readonly PropertyChangedEventArgs LastViewState = new PropertyChangedEventArgs("LastViewState");
        internal static readonly PropertyChangedEventArgs MeldatorDesignSoftwarePath = new PropertyChangedEventArgs("MeldatorDesignSoftwarePath");
        internal static readonly PropertyChangedEventArgs ListExportPath = new PropertyChangedEventArgs("ListExportPath");
        internal static readonly PropertyChangedEventArgs ProjectSettingsFilename = new PropertyChangedEventArgs("ProjectSettingsFilename");
        internal static readonly PropertyChangedEventArgs ProjectSettingsPath = new PropertyChangedEventArgs("ProjectSettingsPath");
        internal static readonly PropertyChangedEventArgs S3Environment = new PropertyChangedEventArgs("S3Environment");
        internal static readonly PropertyChangedEventArgs SelectedCountry = new PropertyChangedEventArgs("SelectedCountry");
        internal static readonly PropertyChangedEventArgs SelectedLanguage = new PropertyChangedEventArgs("SelectedLanguage");
        internal static readonly PropertyChangedEventArgs Settings = new PropertyChangedEventArgs("Settings");
        internal static readonly PropertyChangedEventArgs SoftwareType = new PropertyChangedEventArgs("SoftwareType");
        internal static readonly PropertyChangedEventArgs SoftwareVersion = new PropertyChangedEventArgs("SoftwareVersion");
    }
}
