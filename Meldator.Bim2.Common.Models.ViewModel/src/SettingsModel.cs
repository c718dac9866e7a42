/*
 * Stores the plugin's user settings as a serializable object that notifies listeners when values
 * change: installation and export paths, the project settings file name, language and country, S3
 * and API environments, update switches and sync information. Each setter compares the new value
 * with the stored one, ordinally for strings, and raises PropertyChanged only when they differ.
 * Language and country also have their own LanguageChanged and CountryChanged events, fired after
 * PropertyChanged by the setters or on demand through the Notify methods. AppEnvironment and
 * IsProductionEnvironment derive their answers from the ApiEnvironment string, so its setter also
 * announces AppEnvironment.
 */
using System;
using System.ComponentModel;
using Meldator.Bim2.Common.SoftwareCommons;
using ProEng.Common.Settings;

namespace Meldator.Bim2.Common.Models.ViewModel
{
    /// <summary>
    /// Serializable lets formatter-based serialization write the field values; that is why the
    /// event delegates below are excluded with NonSerialized.
    /// </summary>
    [Serializable]
    public class SettingsModel : INotifyPropertyChanged
    {
        #region Constants

        /// <summary>
        /// The identifer to change to PRODUCTION environment.
        /// </summary>
        public const string PRODUCTION_IDENTIFIER = "PRODUCTION";

        #endregion

        private string encryptionKey = "";
        private string meldatorDesignSoftwarePath = string.Empty;
        private string listExportPath = string.Empty;
        private string deliveryGroupPath = string.Empty;
        private string projectSettingsPath = string.Empty;
        private string projectSettingsFilename = "Meldator BIM Plugin settings";
        private string language = "en";
        /// <summary>
        /// Language and country start as en and en-DE; those are the values reported until a setter
        /// or deserialization replaces them.
        /// </summary>
        private string country = "en-DE";
        private string installationLanguage = string.Empty;
        private string fileVersion = string.Empty;
        /// <summary>
        /// Both environments start as the lower-case word production; IsProductionEnvironment still
        /// returns true for it because it compares upper-cased text.
        /// </summary>
        private string s3Environment = "production";
        private string s3ApiEnv = "production";
        private string customerDataPath = string.Empty;
        private string appDataPath = string.Empty;
        private bool disableUpdates = false;
        private bool isRevitAutoUpdateEnabled = false;
        private string softwareVersion = string.Empty;
        private string lastSynced = string.Empty;

        /// <summary>
        /// field: puts NonSerialized on the delegate field that backs the event, so subscribers are
        /// not serialized with the settings and a deserialized object starts with no handlers.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// The encryption key to encrypt the settings.
        /// </summary>
        public string EncryptionKey
        {
            get { return encryptionKey; }
            set
            {
                // Ordinal comparison: values differing only in case or culture-specific form count
                // as a change and are announced.
                if (!string.Equals(encryptionKey, value, StringComparison.Ordinal))
                {
                    encryptionKey = value;
                    RaisePropertyChanged(PropertyChangedArgs.EncryptionKey);
                }
            }
        }

        /// <summary>
        /// The path of the installed MELDATOR software.
        /// </summary>
        public string MeldatorDesignSoftwarePath
        {
            get { return meldatorDesignSoftwarePath; }
            set
            {
                // Paths are stored as given, without normalisation, so the same folder written
                // with a different slash or letter case counts as a change.
                if (!string.Equals(meldatorDesignSoftwarePath, value, StringComparison.Ordinal))
                {
                    meldatorDesignSoftwarePath = value;
                    RaisePropertyChanged(PropertyChangedArgs.MeldatorDesignSoftwarePath);
                }
            }
        }

        /// <summary>
        /// The path for the material list export.
        /// </summary>
        public string ListExportPath
        {
            get { return listExportPath; }
            set
            {
                if (!string.Equals(listExportPath, value, StringComparison.Ordinal))
                {
                    listExportPath = value;
                    RaisePropertyChanged(PropertyChangedArgs.ListExportPath);
                }
            }
        }

        /// <summary>
        /// The path for the delivery group.
        /// </summary>
        public string DeliveryGroupPath
        {
            get { return deliveryGroupPath; }
            set
            {
                if (!string.Equals(deliveryGroupPath, value, StringComparison.Ordinal))
                {
                    deliveryGroupPath = value;
                    RaisePropertyChanged(PropertyChangedArgs.DeliveryGroupPath);
                }
            }
        }

        /// <summary>
        /// The path for the project settings.
        /// </summary>
        public string ProjectSettingsPath
        {
            get { return projectSettingsPath; }
            set
            {
                if (!string.Equals(projectSettingsPath, value, StringComparison.Ordinal))
                {
                    projectSettingsPath = value;
                    RaisePropertyChanged(PropertyChangedArgs.ProjectSettingsPath);
                }
            }
        }

        /// <summary>
        /// The filename for the project settings.
        /// </summary>
        public string ProjectSettingsFilename
        {
            get { return projectSettingsFilename; }
            set
            {
                if (!string.Equals(projectSettingsFilename, value, StringComparison.Ordinal))
                {
                    projectSettingsFilename = value;
                    RaisePropertyChanged(PropertyChangedArgs.ProjectSettingsFilename);
                }
            }
        }

        /// <summary>
        /// The selected language.
        /// </summary>
        public string SelectedLanguage
        {
            get { return language; }
            set
            {
                // The string != operator also compares ordinally, so this guard behaves like the
                // ordinal checks in the other setters.
                if (language != value)
                {
                    language = value;
                    // The field is assigned before both events, so PropertyChanged and then
                    // LanguageChanged handlers read the new language; this one builds a fresh args
                    // object instead of using the cached one.
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SelectedLanguage"));
                    LanguageChanged?.Invoke();
                }
            }
        }

        [field: NonSerialized]
        public event Action? LanguageChanged;

        /// <summary>
        /// Raises LanguageChanged without touching the value or PropertyChanged, so subscribers can
        /// be made to reload the language even when it has not changed.
        /// </summary>
        public void NotifyLanguageChanged()
        {
            LanguageChanged?.Invoke();
        }

        /// <summary>
        /// The selected country.
        /// </summary>
        public string SelectedCountry
        {
            get { return country; }
            set
            {
                if (!string.Equals(country, value, StringComparison.Ordinal))
                {
                    if (country != null && !country.Equals(value))
                    {
                        // As with the language, the field is assigned first and PropertyChanged is
                        // raised before CountryChanged.
                        country = value;
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SelectedCountry"));
                        CountryChanged?.Invoke();
                    }
                }
            }
        }

        [field: NonSerialized]
        public event Action? CountryChanged;

        /// <summary>
        /// Fires CountryChanged alone, leaving the value and PropertyChanged untouched.
        /// </summary>
        public void NotifyCountryChanged()
        {
            CountryChanged?.Invoke();
        }

        /// <summary>
        /// The installation language of the MELDATOR design software.
        /// </summary>
        public string InstallationLanguage
        {
            get { return installationLanguage; }
            set
            {
                if (!string.Equals(installationLanguage, value, StringComparison.Ordinal))
                {
                    installationLanguage = value;
                    RaisePropertyChanged(PropertyChangedArgs.InstallationLanguage);
                }
            }
        }

        /// <summary>
        /// The version of the delivery group/-path.
        /// </summary>
        public string FileVersion
        {
            get { return fileVersion; }
            set
            {
                if (!string.Equals(fileVersion, value, StringComparison.Ordinal))
                {
                    fileVersion = value;
                    RaisePropertyChanged(PropertyChangedArgs.FileVersion);
                }
            }
        }

        /// <summary>
        /// Gets or sets the environment of the used S3 server/EroFS/..
        /// </summary>
        public string S3Environment
        {
            get { return s3Environment; }
            set
            {
                // Independent of ApiEnvironment: changing one leaves the other and its
                // notifications alone.
                if (!string.Equals(s3Environment, value, StringComparison.Ordinal))
                {
                    s3Environment = value;
                    RaisePropertyChanged(PropertyChangedArgs.S3Environment);
                }
            }
        }

        /// <summary>
        /// Gets or sets the environment of the API calls.
        /// </summary>
        public string ApiEnvironment
        {
            get
            {
                return s3ApiEnv;
            }
            set
            {
                // ApiEnvironment is stored in the s3ApiEnv field, not in s3Environment.
                if (!string.Equals(s3ApiEnv, value, StringComparison.Ordinal))
                {
                    s3ApiEnv = value;
                    // AppEnvironment has no field of its own and is computed from ApiEnvironment,
                    // so it is announced here too, before ApiEnvironment itself, letting bindings
                    // to either refresh.
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("AppEnvironment"));
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ApiEnvironment"));
                }
            }
        }

        /// <summary>
        /// the environment to use (BETA, TEST, PRODUCTION)
        /// </summary>
        [SettingsIgnore]
        public AppEnvironment AppEnvironment => EnvironmentExtension.FromString(AppEnvironment.Production, ApiEnvironment);

        /// <summary>
        /// Determines if the environment is the production.
        /// </summary>
        public bool IsProductionEnvironment()
        {
            // Upper-cases with the invariant culture and compares with PRODUCTION_IDENTIFIER:
            // production, Production and PRODUCTION give true, while beta gives false; a null
            // ApiEnvironment makes ToUpperInvariant throw NullReferenceException.
            return ApiEnvironment.ToUpperInvariant().Equals(PRODUCTION_IDENTIFIER);
        }

        /// <summary>
        /// The path of the customer data (used in the MELDATOR configuration file generation).
        /// </summary>
        public string CustomerDataPath
        {
            get { return customerDataPath; }
            set
            {
                if (!string.Equals(customerDataPath, value, StringComparison.Ordinal))
                {
                    customerDataPath = value;
                    RaisePropertyChanged(PropertyChangedArgs.CustomerDataPath);
                }
            }
        }

        /// <summary>
        /// The path for the APP data (used for example in AddIn checks).
        /// </summary>
        public string AppDataPath
        {
            get { return appDataPath; }
            set
            {
                if (!string.Equals(appDataPath, value, StringComparison.Ordinal))
                {
                    appDataPath = value;
                    RaisePropertyChanged(PropertyChangedArgs.AppDataPath);
                }
            }
        }

        /// <summary>
        /// Determines if updates are disabled.
        /// </summary>
        public bool DisableUpdates
        {
            get { return disableUpdates; }
            set
            {
                // DisableUpdates and IsRevitAutoUpdateEnabled are separate flags; setting one
                // neither changes nor announces the other.
                if (disableUpdates != value)
                {
                    disableUpdates = value;
                    RaisePropertyChanged(PropertyChangedArgs.DisableUpdates);
                }
            }
        }

        /// <summary>
        /// Determines if the automatic version installation is enabled.
        /// </summary>
        public bool IsRevitAutoUpdateEnabled
        {
            get { return isRevitAutoUpdateEnabled; }
            set
            {
                if (isRevitAutoUpdateEnabled != value)
                {
                    isRevitAutoUpdateEnabled = value;
                    RaisePropertyChanged(PropertyChangedArgs.IsRevitAutoUpdateEnabled);
                }
            }
        }

        /// <summary>
        /// The software version, e.g. R23
        /// </summary>
        public string SoftwareVersion
        {
            get { return softwareVersion; }
            set
            {
                if (!string.Equals(softwareVersion, value, StringComparison.Ordinal))
                {
                    softwareVersion = value;
                    RaisePropertyChanged(PropertyChangedArgs.SoftwareVersion);
                }
            }
        }

        /// <summary>
        /// The last synced information with timestamp. [dd.mm.yyyy hh:mm => Delivery Group/-Path ..]
        /// </summary>
        public string LastSynced
        {
            get { return lastSynced; }
            set
            {
                // Kept as free text rather than a parsed date; only an ordinal string difference
                // counts as a change, so the same time written in another format is announced.
                if (!string.Equals(lastSynced, value, StringComparison.Ordinal))
                {
                    lastSynced = value;
                    RaisePropertyChanged(PropertyChangedArgs.LastSynced);
                }
            }
        }

        /// <summary>
        /// Protected so derived settings classes can raise PropertyChanged with the shared cached
        /// args; the null-conditional call does nothing when no handler is attached.
        /// </summary>
        protected void RaisePropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
