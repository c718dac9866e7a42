/*
 * Backs the plugin's settings panel: language and country choice, folder paths, and saving or
 * loading settings files. The constructor reads the available translation cultures and country
 * languages before the XAML is built. Assigning MainViewModel hooks language change events to
 * UpdateCulture, which picks a valid culture, loads its translation and persists the settings.
 * Path edits, country changes and loaded files all end in StoreRegistry, which writes the current
 * SettingsModel under a key derived from the software version.
 */
using Meldator.Bim2.Common.Api.CountrySpecificApi;
using Meldator.Bim2.Common.Api.TranslationApi;
using Meldator.Bim2.Common.Models.ViewModel;
using Meldator.Bim2.Common.Views.MainView.Dialog;
using Serilog;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Meldator.Bim2.Common.Views.MainView.Settings
{
    /// <summary>
    /// Pairs a culture with a short label; CultureName reads through to Culture.Name.
    /// </summary>
    public class CultureEntry
    {
        public CultureInfo Culture { get; set; }
        public string Display { get; set; }
        public string CultureName { get => Culture.Name; }
    }
    public partial class SettingsView : UserControl
    {
        /// <summary>
        /// Country language entries sorted by their Display text, filled once in the constructor.
        /// </summary>
        public IEnumerable<Api.CountrySpecificApi.Data.LanguageEntry> COUNTRIES { get; set; }
        /// <summary>
        /// Resolves SelectedLanguage to a name present in Cultures, falling back to the
        /// installation language when it is empty. The try block throws only to reach the fallback
        /// path, when the name is empty or has no exact match.
        /// </summary>
        private void UpdateCulture()
        {
            if (string.IsNullOrEmpty(MainViewModel.Settings.SelectedLanguage)) {
                MainViewModel.Settings.SelectedLanguage = MainViewModel.Settings.InstallationLanguage;
            }
            try {
                if (string.IsNullOrEmpty(MainViewModel.Settings.SelectedLanguage)) { throw new CultureNotFoundException(); }
                if (Cultures.All(x => x.Culture.Name != MainViewModel.Settings.SelectedLanguage)) { throw new CultureNotFoundException(); }
            }
            catch {
                // Fallback order is the first culture whose name contains the selected text, then
                // one containing "en", then the first culture. Example: "de" matches no name
                // exactly, so it becomes the first name containing "de", such as "de-DE".
                var culture = MainViewModel.Settings.SelectedLanguage == null ? null : Cultures.FirstOrDefault(x => x.Culture.Name.Contains(MainViewModel.Settings.SelectedLanguage))?.Culture;
                if (culture == null)
                    culture = Cultures.FirstOrDefault(x => x.Culture.Name.Contains("en"))?.Culture;
                if (culture == null)
                    culture = Cultures.FirstOrDefault()?.Culture;
                
                MainViewModel.Settings.SelectedLanguage = culture.Name;
            }

            try
            {
                // The translation is loaded before StoreRegistry, so a language that fails to load
                // is reported and not persisted. A fallback-corrected SelectedLanguage still stays
                // in memory.
                MainViewModel.CurrentTranslation = TranslationClient.GetCulture(MainViewModel.Settings.SelectedLanguage);

                StoreRegistry();
                Logger.Information("Updated plugin language to: {0}", MainViewModel.Settings.SelectedLanguage);
            }
            catch (Exception ex)
            {
                MainView.Instance.ShowFatalDialog("Invalid language file content", ex.Message, () => { return; });
                Logger.Error("Invalid language file content {0}", ex.Message);
            }
        }
        /// <summary>
        /// Registered under the name MainViewModel with SettingsView as owner, because
        /// GetCurrentMethod runs inside this class's static initialization. The change callback
        /// subscribes UpdateCulture to the current Settings' LanguageChanged and runs UpdateCulture
        /// at once. It resubscribes and reruns whenever the model reports a new Settings object.
        /// </summary>
        public static readonly DependencyProperty SharedModelProperty = DependencyProperty.Register(nameof(MainViewModel), typeof(MainViewModel), System.Reflection.MethodBase.GetCurrentMethod().DeclaringType, new PropertyMetadata(null, (s, e) =>
        {
            var view = s as SettingsView;

            view.MainViewModel.PropertyChanged += (s1, e1) =>
            {
                if (e1.PropertyName == nameof(view.MainViewModel.Settings))
                {
                    // Handlers are added again for each new Settings instance, such as the one
                    // Load_settings assigns from a file.
                    view.MainViewModel.Settings.LanguageChanged += () => view.UpdateCulture();

                    view.UpdateCulture();
                }
            };
            view.MainViewModel.Settings.LanguageChanged += () => view.UpdateCulture();

            view.UpdateCulture();
        }));

        public MainViewModel MainViewModel { get => (MainViewModel)GetValue(SharedModelProperty); set { SetValue(SharedModelProperty, value); } }

        public IEnumerable<CultureEntry> Cultures { get; set; }

        private readonly TranslationClient TranslationClient;
        private readonly Api.CountrySpecificApi.Api.ICountrySpecificsClient CountrySpecificsClient;

        private readonly ILogger Logger;

        public SettingsView()
        {
            TranslationClient = new TranslationClient(FileHelper.TranslationsPath, FileHelper.FilePassword);
            Logger = Framework.Logger.MeldatorLoggerFactory.Instance.GetLogger();
            // Keeps only the translation culture names that match a specific or installed culture
            // case-insensitively; unmatched names are dropped. The query is deferred, so each
            // enumeration repeats this lookup, while TranslationClient.GetCultures itself runs
            // once here.
            Cultures = TranslationClient
                .GetCultures()
                .Select(x => CultureInfo.GetCultures(CultureTypes.SpecificCultures | CultureTypes.InstalledWin32Cultures).FirstOrDefault(c => c.Name.Equals(x, StringComparison.OrdinalIgnoreCase)))
                .Where(x => x != null)
                .Select(x =>
                {
                    // Display is the native name up to the first space, e.g. "Deutsch
                    // (Deutschland)" becomes "Deutsch".
                    var nativeName = x.NativeName;
                    var split = nativeName.Split(new char[] { ' ' });
                    if (split != null && split.Length > 0)
                    {
                        nativeName = split[0];
                    }
                    return new CultureEntry { Culture = x, Display = nativeName };
                });

            CountrySpecificsClient = new CountrySpecificsClient(FileHelper.GeneralFolder, FileHelper.FilePassword);
            COUNTRIES = CountrySpecificsClient.GetLanguages().OrderBy(x => x.Display);
            // Cultures and COUNTRIES are plain properties without change notification. They are
            // set before InitializeComponent so that the XAML sees filled values while it is being
            // built.
            InitializeComponent();
        }

        /// <summary>
        /// Returns previousPath when the dialog is cancelled, which the caller treats as no change.
        /// </summary>
        private string SelectFolder(string previousPath)
        {
            var folderDialog = new System.Windows.Forms.FolderBrowserDialog();

            folderDialog.SelectedPath = previousPath;

            System.Windows.Forms.DialogResult result = folderDialog.ShowDialog();

            if (result != System.Windows.Forms.DialogResult.OK)
                return previousPath;
            else
                return folderDialog.SelectedPath;

        }

        /// <summary>
        /// Maps a control's Tag text to the matching path setting; an unrecognised tag gives an
        /// empty string.
        /// </summary>
        private string GetPath(string type)
        {
            switch (type)
            {
                case "MeldatorDesignSoftwarePath":
                    return MainViewModel.Settings.MeldatorDesignSoftwarePath;
                case "ListExportPath":
                    return MainViewModel.Settings.ListExportPath;
                case "DeliveryGroupPath":
                    return MainViewModel.Settings.DeliveryGroupPath;
                case "ProjectSettingsPath":
                    return MainViewModel.Settings.ProjectSettingsPath;
            }

            return string.Empty;
        }

        /// <summary>
        /// The clicked TextBlock's Tag names the setting and should match one of the GetPath cases.
        /// Cancelling or picking the same folder returns early, so nothing is written to the
        /// registry.
        /// </summary>
        private void SelectFolder(object sender, RoutedEventArgs e)
        {
            TextBlock lbl = sender as TextBlock;
            string type = lbl.Tag as string;

            string previousPath = GetPath(type);
            string path = SelectFolder(previousPath);

            if (string.Equals(path, previousPath))
                return;

            switch (type)
            {
                case "MeldatorDesignSoftwarePath":
                    MainViewModel.Settings.MeldatorDesignSoftwarePath = path;
                    break;
                case "ListExportPath":
                    MainViewModel.Settings.ListExportPath = path;
                    break;
                case "DeliveryGroupPath":
                    MainViewModel.Settings.DeliveryGroupPath = path;
                    break;
                case "ProjectSettingsPath":
                    MainViewModel.Settings.ProjectSettingsPath = path;
                    break;
            }

            StoreRegistry();
        }

        /// <summary>
        /// Opens the folder named by the Button's Tag setting in the shell, but only when that path
        /// is set and exists; otherwise the click does nothing.
        /// </summary>
        private void OpenFolder(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            string type = btn.Tag as string;

            var path = GetPath(type);

            if (string.IsNullOrEmpty(path))
                return;
            if (!Directory.Exists(path))
                return;

            // for .NET Core you need to add UseShellExecute = true
            // see https://docs.microsoft.com/dotnet/api/system.diagnostics.processstartinfo.useshellexecute#property-value
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
        }

        /// <summary>
        /// Writes the plugin and CAD settings as a single base64 line in an .lvt2 file. It then
        /// stores that file's folder and name, so the next dialog starts there. Any failure inside
        /// the try, including one from the dialog or the CAD link, shows an error dialog and is
        /// logged.
        /// </summary>
        private void Save_settings(object sender, RoutedEventArgs e)
        {
            using (System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog())
            {
                try
                {
                    saveFileDialog.InitialDirectory = MainViewModel.Settings.ProjectSettingsPath;

                    saveFileDialog.Filter = "Meldator setting files (*.lvt2)|*.lvt2";
                    saveFileDialog.FilterIndex = 1;

                    if (saveFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                        return;

                    string fileName = saveFileDialog.FileName;

                    var wrapper = new SettingsWrapper
                    {
                        PluginSettings = this.MainViewModel.Settings,
                        CadSettings = MainView.Instance.cadLink.GetCadSettings()
                    };

                    string base64 = SettingsWrapper.ToBase64(wrapper);
                    using (StreamWriter outputFile = new StreamWriter(fileName, false))
                    {
                        outputFile.WriteLine(base64);
                    }

                    MainViewModel.Settings.ProjectSettingsPath = new FileInfo(fileName).DirectoryName;
                    MainViewModel.Settings.ProjectSettingsFilename = new FileInfo(fileName).Name;
                }
                catch (Exception ex)
                {
                    MainView.Instance.ShowErrorDialog("FATAL ERROR", "FAILED TO WRITE PROJECT SETTINGS", () => { return; });
                    Logger.Error("Failed to save plugin settings: {0}", ex.Message);
                }
            }
        }

        private void Load_settings(object sender, RoutedEventArgs e)
        {
            using (System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog())
            {
                openFileDialog.InitialDirectory = MainViewModel.Settings.ProjectSettingsPath;

                openFileDialog.Filter = "Meldator setting files (*.lvt2)|*.lvt2";
                openFileDialog.FilterIndex = 1;

                if (openFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return;

                string fileName = openFileDialog.FileName;
                try
                {
                    var base64 = File.ReadAllText(fileName);
                    var wrapper = SettingsWrapper.FromBase64(base64);
                    // Settings is replaced first so StoreRegistry persists the loaded values. The
                    // change notifications fire last, so listeners such as UpdateCulture work on
                    // the loaded country and language.
                    MainViewModel.Settings = wrapper.PluginSettings;
                    MainView.Instance.cadLink.SetCadSettings(wrapper.CadSettings);
                    StoreRegistry();
                    MainViewModel.Settings.NotifyCountryChanged();
                    MainViewModel.Settings.NotifyLanguageChanged();
                }
                catch (Exception ex)
                {
                    MainView.Instance.ShowErrorDialog("FATAL ERROR", "FAILED TO LOAD PROJECT SETTINGS", () => { return; });
                    Logger.Error("Failed to load plugin settings: {0}", ex.Message);
                }
            }
        }

        /// <summary>
        /// Reads the country from SelectedCountry rather than from the event args, looks up its
        /// specifics and persists the settings only when that succeeds. A missing country entry
        /// shows a warning and writes a fatal log entry; any other exception is caught and dropped
        /// without a message.
        /// </summary>
        private void Country_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            string value = MainViewModel.Settings.SelectedCountry;

            try
            {
                MainViewModel.CountrySpecificsChanged(CountrySpecificsClient.GetCountrySpecifics(value));
                StoreRegistry();
                Logger.Information("Updated plugin country to: " + MainViewModel.CountrySpecifics.CountryCode);
            }
            catch (Api.CountrySpecificApi.Exceptions.CountryLanguageNotFoundException ex)
            {
                MainView.Instance.ShowWarningDialog(
                    "Country not found", 
                    $"what?, the country_specifics.json is invalid, report a bug\r\ncountry_language {ex.Country} not found", 
                    () => { return; });
                Logger.Fatal("Failed to update plugin country: " + ex.Message);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Opens the settings store for the current SoftwareVersion, saves the whole SettingsModel
        /// and disposes the store at the end of the using.
        /// </summary>
        private void StoreRegistry()
        {
            using (var reg = RegistryHelper.GetSettings(MainViewModel.Settings.SoftwareVersion))
                reg.Save(MainViewModel.Settings);
        }

    }
}
