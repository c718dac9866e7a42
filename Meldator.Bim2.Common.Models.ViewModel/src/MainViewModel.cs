/*
 * Holds the shared UI state of the plugin and announces changes to bound listeners through
 * INotifyPropertyChanged. The state is the active software type, the view now shown and the one
 * shown before it, whether the configuration dialog is available, the current translation, the
 * settings and the country-specific data. Each setter compares the new value with the stored one
 * and raises PropertyChanged with a cached PropertyChangedArgs instance only when they differ.
 * Country-specific data has a second route: CountrySpecificsChanged stores the new data through
 * the property and then raises OnCountrySpecificsChanged for subscribers that want the data
 * itself.
 */
using Meldator.Bim2.Common.Api.CountrySpecificApi.Data;
using Meldator.Bim2.Common.Api.TranslationApi;
using Meldator.Bim2.Common.CadLink;
using Meldator.Bim2.Common.SoftwareCommons;
using System;
using System.ComponentModel;

namespace Meldator.Bim2.Common.Models.ViewModel
{
    public sealed class MainViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        private SoftwareType softwareType = SoftwareType.None;
        private ViewState currentView = ViewState.Welcome;
        private ViewState lastViewState = ViewState.Welcome;
        private bool isConfigurationEnabled = false;
        /// <summary>
        /// The translation, settings and country data start as new instances, so bindings read an
        /// object from construction on rather than null.
        /// </summary>
        private ITranslation currentTranslation = new Translation();
        private SettingsModel settings = new SettingsModel();
        private CountrySpecifics countrySpecifics = new CountrySpecifics();

        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// The current software type. (Possible: Explorer, Inventor, Revit)
        /// </summary>
        public SoftwareType SoftwareType
        {
            get { return softwareType; }
            set
            {
                // Enum comparison; assigning the current value raises nothing, so handlers only
                // run on a real change.
                if (softwareType != value)
                {
                    softwareType = value;
                    RaisePropertyChanged(PropertyChangedArgs.SoftwareType);
                }
            }
        }

        /// <summary>
        /// <seealso cref="ViewState"/> View: Welcome, Explorer, Inventor, Revit
        /// </summary>
        public ViewState CurrentView
        {
            get { return currentView; }
            set
            {
                if (currentView != value)
                {
                    currentView = value;
                    RaisePropertyChanged(PropertyChangedArgs.CurrentView);
                }
            }
        }

        /// <summary>
        /// The last view before loading directly to a PL
        /// </summary>
        public ViewState LastViewState
        {
            get { return lastViewState; }
            set
            {
                if (lastViewState != value)
                {
                    lastViewState = value;
                    RaisePropertyChanged(PropertyChangedArgs.LastViewState);
                }
            }
        }

        /// <summary>
        /// The status whether the Configuration Dialog 
        /// is currently available or not
        /// </summary>
        public bool IsConfigurationEnabled
        {
            get { return isConfigurationEnabled; }
            set
            {
                if (isConfigurationEnabled != value)
                {
                    isConfigurationEnabled = value;
                    RaisePropertyChanged(PropertyChangedArgs.IsConfigurationEnabled);
                }
            }
        }

        /// <summary>
        /// The translation based on the current language.
        /// </summary>
        public ITranslation CurrentTranslation
        {
            get { return currentTranslation; }
            set
            {
                // Static object.Equals tolerates null on either side and defers to the type's own
                // Equals; where that is reference equality, assigning the same instance raises
                // nothing, and changes made inside the existing instance are not announced here.
                if (!Equals(currentTranslation, value))
                {
                    currentTranslation = value;
                    RaisePropertyChanged(PropertyChangedArgs.CurrentTranslation);
                }
            }
        }

        /// <summary>
        /// All plugin settings
        /// </summary>
        public SettingsModel Settings
        {
            get { return settings; }
            set
            {
                if (!Equals(settings, value))
                {
                    settings = value;
                    RaisePropertyChanged(PropertyChangedArgs.Settings);
                }
            }
        }

        /// <summary>
        /// The country specific settings.
        /// </summary>
        public CountrySpecifics CountrySpecifics
        {
            get { return countrySpecifics; }
            set
            {
                if (!Equals(countrySpecifics, value))
                {
                    countrySpecifics = value;
                    RaisePropertyChanged(PropertyChangedArgs.CountrySpecifics);
                }
            }
        }

        /// <summary>
        /// Raises when the country prefixes are changed.
        /// </summary>
        public event Action<CountrySpecifics>? OnCountrySpecificsChanged;

        /// <summary>
        /// To raise the updates.
        /// </summary>
        public void CountrySpecificsChanged(CountrySpecifics newData)
        {
            // Assigning through the property first means PropertyChanged fires (only if the
            // instance differs) and handlers of the event below already read the new value from
            // CountrySpecifics.
            this.CountrySpecifics = newData;
            // Raised on every call, even when the same instance is passed again and the property
            // setter stayed silent.
            OnCountrySpecificsChanged?.Invoke(newData);
        }

        private void RaisePropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // The null-conditional call skips raising when nobody has subscribed.
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
