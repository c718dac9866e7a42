/*
 * Hosts the plugin's tabbed main window and connects it to a CAD host. The constructor sets up
 * encryption, settings and country data from the passed SettingsModel and wires library selections
 * into the configuration page. SetCadLink later hands the CAD link its delegates for custom tabs,
 * view configuration, dialogs and product loading, and forwards geometry parser events to it.
 * SwitchView is the path every tab change goes through: it records the last view and uuid, then
 * updates the view model and the tab on the dispatcher and notifies the link. A background update
 * check started by SetIsLoaded can set UpdateMandatory, which makes product load requests from the
 * link be ignored.
 */
using Meldator.Bim2.Common.Api.CountrySpecificApi;
using Meldator.Bim2.Common.Api.CountrySpecificApi.Data;
using Meldator.Bim2.Common.Api.UpdateApi;
using Meldator.Bim2.Common.Api.UpdateApi.Api;
using Meldator.Bim2.Common.Api.UpdateApi.Models;
using Meldator.Bim2.Common.CadLink;
using Meldator.Bim2.Common.CadLink.Configs;
using Meldator.Bim2.Common.CadLink.Dialog;
using Meldator.Bim2.Common.Framework.Logger;
using Meldator.Bim2.Common.GeometryParser;
using Meldator.Bim2.Common.Models.GenericUiModel.Collections;
using Meldator.Bim2.Common.Models.ProductModel;
using Meldator.Bim2.Common.Models.ViewModel;
using Meldator.Bim2.Common.SoftwareCommons;
using Meldator.Bim2.Common.Views.ConfigurationView.Components;
using Meldator.Bim2.Common.Views.MainView.Configuration;
using Meldator.Bim2.Common.Views.MainView.Dialog;
using Meldator.Bim2.Common.Views.MainView.Helpers;
using Meldator.Bim2.Common.Views.MainView.Library;
using MaterialDesignThemes.Wpf;
using ProEng.Common.Settings;
using Serilog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;

namespace Meldator.Bim2.Common.Views.MainView
{
    /// <summary>
    /// Interaction logic for MainView.xaml
    /// </summary>
    public partial class MainView : UserControl, INotifyPropertyChanged, IDisposable
    {
        private ILogger logger;

        /// <summary>
        /// Points to the most recently constructed view; the catch blocks use it to show fatal
        /// dialogs.
        /// </summary>
        public static MainView Instance { get; private set; }

        /// <summary>
        /// Set by SetCadLink; OnPropertyChanged, UpdatedLoadState, SwitchView and Dispose use it
        /// without a null check, so SetCadLink has to run before any of them is reached.
        /// </summary>
        public ICadLink cadLink { get; set; }

        /// <summary>
        /// UpdatedLoadState acts only when both flags are true; isLoaded comes from the host
        /// through SetIsLoaded and isViewLoaded from DialogHost_Loaded, in either order.
        /// </summary>
        private bool isLoaded = false;
        private bool isViewLoaded = false;

        /// <summary>
        /// Every call starts another update check, including SetIsLoaded(false), and the task is
        /// not awaited, so the caller returns at once.
        /// </summary>
        public void SetIsLoaded(bool isLoaded)
        {
            this.isLoaded = isLoaded;
            UpdatedLoadState();
            // dont wait for this function to load
            var _ = Task.Run(async () =>
            {
                // Runs on a thread-pool thread, so UpdateAvailable, UpdateMandatory and the update
                // texts are written from there; InitPluginUpdate catches its own exceptions.
                await InitPluginUpdate();
            });
        }

        /// <summary>
        /// Loaded for the current software version in the constructor and written back from
        /// ViewModel.Settings in Dispose.
        /// </summary>
        private RegistrySettings<SettingsModel> RegistrySettings;

        public MainViewModel ViewModel { get; set; } = new MainViewModel();

        /// <summary>
        /// Signals if it is a production build
        /// </summary>
        public bool IsProduction = true;
        /// <summary>
        /// Built with ProductHelper.GetGenerateEvent; its Generate, Modify and GenerateMultiPart
        /// events reach the CAD link only after SetCadLink subscribes them.
        /// </summary>
        internal readonly GeometryParser.GeometryParser GeometryParser;
        /// <summary>
        /// Passed to DialogExtensions.Init once the dialog host has loaded.
        /// </summary>
        public readonly Dispatcher AppDispatcher;

        /// <summary>
        /// Method to check if last opened view should be opened and refreshed?
        /// </summary>
        private ViewState LastViewOpened = ViewState.Configuration;
        /// <summary>
        /// Method to check if last custom tab view should be opened and refreshed?
        /// </summary>
        private string LastViewUuid = "";

        /// <summary>
        /// Order matters here: FilePassword is set before CountrySpecificsClient receives it, and
        /// ViewModel.Settings is assigned before InitSettings fills its empty paths.
        /// </summary>
        public MainView(SettingsModel previousSettings, Dispatcher appDispatcher)
        {
            if (previousSettings.IsProductionEnvironment())
            {
                FileHelper.FilePassword = previousSettings.EncryptionKey;
            }
            else
            {
                // Outside production the key is cleared in FileHelper and also in the settings
                // object, so the cleared value is what Dispose saves to the registry.
                IsProduction = false;
                FileHelper.FilePassword = string.Empty;
                previousSettings.EncryptionKey = string.Empty;
            }
            this.AppDispatcher = appDispatcher;
            FileHelper.SoftwareVersion = previousSettings.SoftwareVersion;
            logger = MeldatorLoggerFactory.Instance.GetLogger();

            // Set before InitializeComponent, so handlers raised while the pages are built can
            // already reach Instance.
            Instance = this;

            this.GeometryParser = new GeometryParser.GeometryParser(ProductHelper.GetGenerateEvent);
            // The registry entry is keyed by the software version string.
            RegistrySettings = RegistryHelper.GetSettings(previousSettings.SoftwareVersion.ToString());
            ViewModel.Settings = previousSettings;

            ImageComponent.PicturesPath = FileHelper.ConfigurationPictures;

            InitSettings();

            // The pages read the selected country's data while they are built, so it is loaded
            // here the way the settings page loads it.
            ViewModel.CountrySpecificsChanged(new CountrySpecificsClient(FileHelper.GeneralFolder, FileHelper.FilePassword).GetCountrySpecifics(ViewModel.Settings.SelectedCountry));

            InitializeComponent();
            // libraryView exists only after InitializeComponent, so the subscription has to follow
            // it.
            libraryView.OnProductFamilySelected += LibraryView_OnProductFamilySelected;

            // MainView_Loaded runs on a thread-pool thread and its task is not observed; it
            // catches exceptions from UiLoaded itself.
            this.Loaded += (s, e) => Task.Run(async () => await MainView_Loaded(s, e));

            ViewModel.PropertyChanged += OnPropertyChanged;
        }

        /// <summary>
        /// Pushes each new translation to the CAD link whenever the view model raises a change for
        /// CurrentTranslation.
        /// </summary>
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ViewModel.CurrentTranslation))
            {
                cadLink.SetTranslation(ViewModel.CurrentTranslation);
            }
        }

        /// <summary>
        /// Saves settings first, then tells the link the app is closing.
        /// </summary>
        public void Dispose()
        {
            logger.Information("closing app");
            RegistrySettings?.Save(ViewModel.Settings);
            cadLink.NotifyClose();
            logger.Information("app closed");
        }
        /// <summary>
        /// Each of the four path settings that is null or empty gets the user's Documents folder;
        /// for example an empty ListExportPath becomes that folder while a set one is kept.
        /// ProjectSettingsFilename is not touched.
        /// </summary>
        private void InitSettings()
        {
            var defaultSettingsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            if (string.IsNullOrEmpty(ViewModel.Settings.MeldatorDesignSoftwarePath))
            {
                ViewModel.Settings.MeldatorDesignSoftwarePath = defaultSettingsPath;
            }
            if (string.IsNullOrEmpty(ViewModel.Settings.ListExportPath))
            {
                ViewModel.Settings.ListExportPath = defaultSettingsPath;
            }
            if (string.IsNullOrEmpty(ViewModel.Settings.DeliveryGroupPath))
            {
                ViewModel.Settings.DeliveryGroupPath = defaultSettingsPath;
            }
            if (string.IsNullOrEmpty(ViewModel.Settings.ProjectSettingsPath))
            {
                ViewModel.Settings.ProjectSettingsPath = defaultSettingsPath;
            }
        }

        /// <summary>
        /// Called from both SetIsLoaded and DialogHost_Loaded; whichever runs second sends the
        /// translation, the first returns early.
        /// </summary>
        private void UpdatedLoadState()
        {
            if (!isLoaded || !isViewLoaded)
            {
                return;
            }
            cadLink.SetTranslation(ViewModel.CurrentTranslation);
        }

        /// <summary>
        /// Invoked by the CAD link; the lookup and loading run synchronously on the UI dispatcher,
        /// and failures are logged and shown as a fatal dialog instead of reaching the link.
        /// </summary>
        private void CadLink_OnLoadProduct(LoadProductData e)
        {
            if (UpdateMandatory)
            {
                return;
            }
            this.Dispatcher.Invoke(() =>
            {
                try
                {
                    // Family and type are compared after ToLower, so "Wall" matches "wall"; with
                    // duplicates the first match wins.
                    var collection = libraryView.AllCollections.FirstOrDefault(x => x.Family.ToLower().Equals(e.Product.ToLower()));
                    if (collection == null)
                    {
                        throw new ArgumentException($"Product: {e.Product} is not known");
                    }
                    var type = collection.Types.FirstOrDefault(x => x.Type.ToLower().Equals(e.Type.ToLower()));
                    if (type == null)
                    {
                        throw new ArgumentException($"Type: {e.Type} is not known");
                    }
                    // type.File is relative to CollectionsFolder, whereas the library handler
                    // receives a full path.
                    var file = Path.Combine(FileHelper.CollectionsFolder, type.File);
                    this.configurationView.LoadFamily(file, collection, type.Type, true);
                    // The reference, insertion point and GUI values are applied after the family
                    // is loaded.
                    this.configurationView.LoadReference(e.Reference, e.InsertionPoint, e.GuiValues); ;
                    // Must come before SwitchView, which refuses Configuration while it is
                    // disabled.
                    ViewModel.IsConfigurationEnabled = true;
                    this.SwitchView(ViewState.Configuration);
                }
                catch (Exception ex)
                {
                    logger.Fatal("Failed to load product, Product: {0}, Type: {1}, Reference: {2}, Reason: {3}", e.Product, e.Type, e.Reference, ex.Message);
                    Instance.ShowFatalDialog("Failed to load product", $"Product: {e.Product}\r\nType: {e.Type}\r\nReference: {e.Reference}\r\nReason: {ex.Message}", () => { });
                }
            });
        }

        /// <summary>
        /// Toggles the questions page; saving the current view lets CloseModal return to the page
        /// that was open before.
        /// </summary>
        private void Question_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel.CurrentView == ViewState.Questions)
            {
                this.CloseModal(null, null);
            }
            else
            {
                this.SwitchView(ViewState.Questions, true);
            }
        }

        /// <summary>
        /// Same toggle as Question_Click for the information page.
        /// </summary>
        private void Info_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel.CurrentView == ViewState.Information)
            {
                CloseModal(null, null);
            }
            else
            {
                SwitchView(ViewState.Information, true);
            }
        }

        /// <summary>
        /// Same toggle as Question_Click for the settings page.
        /// </summary>
        private void Settings_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel.CurrentView == ViewState.Settings)
            {
                CloseModal(null, null);
            }
            else
            {
                this.SwitchView(ViewState.Settings, true);
            }
        }

        /// <summary>
        /// Switches without saving, so LastViewState keeps its value; if that view equals the last
        /// one opened, SwitchView does nothing.
        /// </summary>
        private void CloseModal(object sender, RoutedEventArgs e)
        {
            this.SwitchView(ViewModel.LastViewState);
        }

        private void SwitchView(ViewState view, bool saveCurrentView = false, string uuid = "")
        {
            // A repeated switch to the same view and uuid does nothing, so re-selecting a tab
            // never notifies the host twice. The state starts as Configuration, so the first
            // SwitchView(Configuration) also returns here. A switch to Configuration while it is
            // disabled is blocked before the pair is stored, so it is not recorded.
            if (view == LastViewOpened && LastViewUuid.Equals(uuid))
            {
                return;
            }
            if (view == ViewState.Configuration && !ViewModel.IsConfigurationEnabled)
            {
                return;
            }
            LastViewOpened = view;
            LastViewUuid = uuid;

            // CurrentView still holds the previous page here, because the new value is only
            // written inside the queued dispatcher action below.
            if (saveCurrentView)
            {
                ViewModel.LastViewState = ViewModel.CurrentView;
            }
            logger.Information("Switching view {0}", view.ToString());
            // BeginInvoke queues the UI work, so SwitchView returns before the tab changes and
            // before the link is told.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                ViewModel.CurrentView = view;
                // Custom tabs are found by the uuid on their AddCustomTabEvent tag, the others by
                // a ViewState tag; with no match the selection stays. Setting SelectedItem raises
                // tabControl_SelectionChanged, whose SwitchView call returns at once because the
                // pair is already stored.
                tabControl.SelectedItem = tabControl.Items.OfType<TabItem>().FirstOrDefault(x => view == ViewState.Custom
                    ? (x.Tag as AddCustomTabEvent)?.Uuid == uuid
                    : Equals(x.Tag, view)) ?? tabControl.SelectedItem;
                cadLink.TabChanged(view, uuid);
                // The property name raised is the type name "ViewState".
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ViewState)));
            }));
        }
        /// <summary>
        /// Receives a full path from the library and loads the family with false as the last
        /// argument, unlike the load from the CAD link.
        /// </summary>
        private void LibraryView_OnProductFamilySelected(string path, Collection collection, string productType)
        {
            try
            {
                this.configurationView.LoadFamily(path, collection, productType, false);
                ViewModel.IsConfigurationEnabled = true;
                SwitchView(ViewState.Configuration);
            }
            catch (Exception ex)
            {
                logger.Fatal("UI Json loading failed, path: {0}, reason: {1}", path, ex.Message);
                Instance.ShowFatalDialog("UI JSON loading failed", $"File: {path}\r\nReason: {ex.Message}", () => { });
            }
        }

        private void OnLogoClicked(object sender, RoutedEventArgs e)
        {
            // Opens the selected country's website with the shell's default handler.
            LocalizedInformation country = ViewModel.CountrySpecifics.LocalizedInformation[ViewModel.Settings.SelectedCountry];
            var startInfo = new ProcessStartInfo
            {
                FileName = country.Website,
                UseShellExecute = true
            };
            Process.Start(startInfo);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// DialogExtensions is initialized before UpdatedLoadState, so dialogs are set up by the
        /// time the translation can first be sent.
        /// </summary>
        private void DialogHost_Loaded(object sender, RoutedEventArgs e)
        {
            isViewLoaded = true;
            DialogExtensions.Init(this, AppDispatcher);
            UpdatedLoadState();
        }

        /// <summary>
        /// Ignores an empty selection (index -1) and items that are not TabItems.
        /// </summary>
        private void tabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(sender is TabControl tabControl)) return;
            var selectedIndex = tabControl.SelectedIndex;
            if (selectedIndex < 0)
            {
                return;
            }
            if (!(tabControl.SelectedItem is TabItem tabItem))
            {
                return;
            }
            // is custom tab selected
            if (tabItem.Tag is AddCustomTabEvent customTab)
            {
                // The custom tab's Activated callback runs before the switch, and the current view
                // is not saved for custom tabs.
                customTab.Activated?.Invoke();

                SwitchView(ViewState.Custom, false, customTab.Uuid);
            } else if (tabItem.Tag is ViewState state)
            {
                SwitchView(state);
            }
        }

        /// <summary>
        /// Scans the tabs linearly and returns the first whose AddCustomTabEvent tag has the same
        /// uuid; an exception while checking one tab, such as a null Uuid, skips that tab.
        /// KeyNotFoundException is how callers learn the uuid is absent.
        /// </summary>
        private (TabItem, AddCustomTabEvent) GetCustomTab(string uuid)
        {
            foreach (var navItem in tabControl.Items)
            {
                if (!(navItem is TabItem tab))
                {
                    continue;
                }
                try
                {
                    var customTab = tab.Tag as AddCustomTabEvent;
                    if (customTab == null)
                    {
                        continue;
                    }
                    if (customTab.Uuid.Equals(uuid))
                    {
                        return (tab, customTab);
                    }
                }
                catch (Exception)
                {

                }

            }
            throw new KeyNotFoundException();
        }

        /// <summary>
        /// An unknown uuid is ignored.
        /// </summary>
        private void CadLink_RemoveCustomTab(string uuid)
        {
            try
            {
                (var tab, var customTab) = this.GetCustomTab(uuid);
                tabControl.Items.Remove(tab);
            }
            catch (KeyNotFoundException)
            {
                return;
            }
        }
        /// <summary>
        /// Called by the CAD link. A duplicate uuid throws ArgumentException to the caller, since
        /// only KeyNotFoundException is caught.
        /// </summary>
        private void CadLink_AddCustomTab(AddCustomTabEvent e)
        {
            try
            {
                (var existingItem, var existingTab) = GetCustomTab(e.Uuid);
                throw new ArgumentException("UUID: " + e.Uuid + " already added");
            }
            catch (KeyNotFoundException)
            {
                // this means its a new item
            }
            // The header is bound to the translation entry keyed by e.Header, so it follows
            // language changes.
            var languageBinding = new Binding
            {
                Source = this,
                Path = new PropertyPath($"ViewModel.CurrentTranslation[{e.Header}]"),
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
            var item = new TabItem()
            {
                Content = e.Content,
                Tag = e,
                Style = tabControl.Resources["tabItemStyle"] as Style
            };
            item.SetBinding(HeaderedContentControl.HeaderProperty, languageBinding);
            item.IsEnabled = true;
            // Index is clamped: with 5 tabs, null or 9 becomes 5 (append) and -2 becomes 0. The
            // clamped value is written back to e, which is also the tab's Tag.
            if (!e.TabIndex.HasValue || e.TabIndex.Value >= tabControl.Items.Count)
            {
                e.TabIndex = tabControl.Items.Count;
            }
            if(e.TabIndex.Value < 0)
            {
                e.TabIndex = 0;
            }
            tabControl.Items.Insert(e.TabIndex.Value, item);
        }


        /// <summary>
        /// Set by InitPluginUpdate; UpdateMandatory makes CadLink_OnLoadProduct ignore requests.
        /// </summary>
        public bool UpdateAvailable { get; set; } = false;
        public bool UpdateMandatory { get; set; } = false;
        /// <summary>
        /// Stay null until an update is found, so the info dialog can open with no text.
        /// </summary>
        private string PluginUpdateTitle { get; set; } = null;
        private string PluginUpdateDescription { get; set; } = null;

        /// <summary>
        /// Leaves the flags unchanged when there is no update, its version is empty, the installed
        /// version is at least as high, or IsValid fails.
        /// </summary>
        private async Task InitPluginUpdate()
        {
            try
            {
                IUpdateClient client = new PluginUpdateClient(FileHelper.GeneralFolder, FileHelper.FilePassword);
                var update = await client.GetPluginUpdates();
                if (update == null || string.IsNullOrEmpty(update.Version))
                {
                    return;
                }
                if (!string.IsNullOrEmpty(ViewModel.Settings.SoftwareVersion))
                {
                    // An unparsable version string throws here and is logged. System.Version
                    // treats an unset build as -1, so installed "2.4.0" counts as not older than
                    // "2.4" and no update is shown, while installed "2.4" is older than "2.4.0".
                    var updateVersion = new Version(update.Version);
                    var pluginVersion = new Version(ViewModel.Settings.SoftwareVersion);
                    if (pluginVersion >= updateVersion)
                    {
                        return;
                    }
                }
                var currentDateTime = System.DateTime.Now;
                // check if server has already released the udpate
                if (!update.IsValid(currentDateTime))
                {
                    return;
                }
                // UpdateAvailable is set and raised before the texts are read, so a failure in
                // GetVersion or GetText leaves it true with null texts.
                UpdateAvailable = true;
                OnPropertyChanged(nameof(UpdateAvailable));
                UpdateMandatory = update.IsMandatory(currentDateTime);
                var language = ViewModel.Settings.SelectedLanguage;
                var softwareUpdate = GetVersion(update);
                PluginUpdateTitle = GetText(softwareUpdate.Title, language);
                PluginUpdateDescription = GetText(softwareUpdate.BulletPoints, language);
            }
            catch (FileNotFoundException) { }
            catch (Exception ex)
            {
                logger.Fatal("Failed to show plugin update, reason: {msg}", ex.Message);
            }
        }
        /// <summary>
        /// If the link is not set yet this returns, and SetCadLink later calls UiLoaded itself
        /// because IsLoaded is then true.
        /// </summary>
        private async Task MainView_Loaded(object sender, RoutedEventArgs e)
        {
            if (cadLink == null)
            {
                return;
            }
            try
            {
                cadLink?.UiLoaded();
            }
            catch (Exception ex)
            {
                logger.Fatal("Error in Cadlink ui loaded event: {0}", ex.Message);
            }
        }

        private const string FALLBACK_LANGUAGE = "en";
        /// <summary>
        /// Picks the update section for the current software type; any other type throws, which
        /// InitPluginUpdate logs.
        /// </summary>
        private CadSoftwareUpdate GetVersion(PluginUpdate update)
        {
            switch (ViewModel.SoftwareType)
            {
                case SoftwareType.Allplan:
                    return update.Allplan;
                case SoftwareType.Tekla:
                    return update.Tekla;
                case SoftwareType.Revit:
                    return update.Revit;
                default:
                    throw new UnsupportedSoftwareTypeException(this.ViewModel.SoftwareType);
            }
        }

        /// <summary>
        /// A missing language falls back to "en"; if "en" is also missing the indexer throws, and
        /// InitPluginUpdate logs it.
        /// </summary>
        internal static string GetText(IDictionary<string, string> dict, string language)
        {
            if (!dict.ContainsKey(language))
            {
                language = FALLBACK_LANGUAGE;
            }
            return dict[language];
        }
        /// <summary>
        /// Each bullet gets "- " and a line break, so ["Fix A", "Fix B"] becomes two lines "- Fix
        /// A" and "- Fix B".
        /// </summary>
        internal static string GetText(IDictionary<string, IEnumerable<string>> dict, string language)
        {
            if (!dict.ContainsKey(language))
            {
                language = FALLBACK_LANGUAGE;
            }
            var text = dict[language];
            var sb = new StringBuilder();
            foreach (var line in text)
            {
                sb.AppendLine("- " + line);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Opens the selected country's update page with the shell's default handler.
        /// </summary>
        private void DownloadUpdate()
        {
            LocalizedInformation country = ViewModel.CountrySpecifics.LocalizedInformation[ViewModel.Settings.SelectedCountry];
            var startInfo = new ProcessStartInfo
            {
                FileName = country.WebsiteUpdate,
                UseShellExecute = true
            };
            Process.Start(startInfo);
        }

        /// <summary>
        /// Shows the plugin update information with the option to download the update
        /// </summary>
        private void PluginInformationClicked(object sender, MouseButtonEventArgs e)
        {
            // Only a pressed left button opens the dialog.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            // Confirming the dialog starts the download page; its confirm button is labeled from
            // the current translation.
            Instance.ShowInfoDialog(PluginUpdateTitle, PluginUpdateDescription, () => DownloadUpdate(), () => { }, new DialogOptions()
            {
                OkTitle = ViewModel.CurrentTranslation["gui_general.download"]
            });
        }
        private void DownloadClicked(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }
            DownloadUpdate();
        }

        /// <summary>
        /// Each call adds another set of GeometryParser handlers, which capture the link passed in
        /// here.
        /// </summary>
        public void SetCadLink(ICadLink link)
        {
            cadLink = link;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(cadLink)));
            // The configuration and import pages get the same link.
            configurationView.CadLink = cadLink;
            importView.CadLink = cadLink;

            cadLink.AddCustomTab = CadLink_AddCustomTab;
            cadLink.RemoveCustomTab = CadLink_RemoveCustomTab;
            cadLink.GetViewConfiguration = cadLink_GetViewConfiguration;
            cadLink.SetViewConfiguration = cadLink_SetViewConfiguration;
            cadLink.GetSoftwarePath = cadLink_GetSoftwarePath;
            cadLink.ShowDialog = cadLink_ShowDialog;

            GeometryParser.Generate += (ev) => link.Generate(ev);
            GeometryParser.Modify += (ev) => link.Modify(ev);
            // wrap it in dispatcher because allplan may crash otherwise (allplan only has one synchronization context and this doesnt work with async)
            GeometryParser.GenerateMultiPart += (ev) => {
                // Dispatcher.Invoke blocks the caller until the generation has run on the UI
                // thread.
                this.Dispatcher.Invoke(() => {
                    link.GenerateMulti(ev);
                });
            };
            cadLink.LoadProduct = CadLink_OnLoadProduct;
            // Covers a link that arrives after Loaded has fired, when MainView_Loaded has already
            // returned early.
            if (this.IsLoaded)
            {
                cadLink?.UiLoaded();
            }
        }

        /// <summary>
        /// Lets the CAD link open this view's dialogs with the same options.
        /// </summary>
        private void cadLink_ShowDialog(DialogType type, string title, string description, Action ok = null, Action cancel = null, DialogOptions options = null)
        {
            this.ShowDialog(type, title, description, ok, cancel, options);
        }

        private string cadLink_GetSoftwarePath()
        {
            // Depends on SetSoftware having set the software type.
            return FileHelper.SoftwareFolder(ViewModel.SoftwareType);
        }

        /// <summary>
        /// Public entry into SwitchView, with the same early returns for a repeated or disabled
        /// view.
        /// </summary>
        public void SetViewState(ViewState state)
        {
            SwitchView(state);
        }

        /// <summary>
        /// Keeps the view model and the parser on the same software type, which GetVersion and the
        /// software path depend on.
        /// </summary>
        public void SetSoftware(SoftwareType software)
        {
            ViewModel.SoftwareType = software;
            GeometryParser.SetSoftwareType(software);
        }

        /// <summary>
        /// Returns a new snapshot of eight plugin settings on each call.
        /// </summary>
        public ViewConfiguration cadLink_GetViewConfiguration()
        {
            var config = new ViewConfiguration()
            {
                PluginSettings = new PluginSettings()
                {
                    Country = ViewModel.Settings.SelectedCountry,
                    Language = ViewModel.Settings.SelectedLanguage,
                    MeldatorDesignSoftwarePath = ViewModel.Settings.MeldatorDesignSoftwarePath,
                    ListExportPath = ViewModel.Settings.ListExportPath,
                    DeliveryGroupPath = ViewModel.Settings.DeliveryGroupPath,
                    ProjectSettingsFilename = ViewModel.Settings.ProjectSettingsFilename,
                    ProjectSettingsPath = ViewModel.Settings.ProjectSettingsPath,
                    IsRevitAutoUpdateEnabled = ViewModel.Settings.IsRevitAutoUpdateEnabled,
                }
            };
            return config;
        }
        /// <summary>
        /// Copies the eight settings back onto ViewModel.Settings; configuration.PluginSettings
        /// must not be null.
        /// </summary>
        public void cadLink_SetViewConfiguration(ViewConfiguration configuration)
        {
            ViewModel.Settings.SelectedCountry = configuration.PluginSettings.Country;
            ViewModel.Settings.SelectedLanguage = configuration.PluginSettings.Language;
            ViewModel.Settings.MeldatorDesignSoftwarePath = configuration.PluginSettings.MeldatorDesignSoftwarePath;
            ViewModel.Settings.ListExportPath = configuration.PluginSettings.ListExportPath;
            ViewModel.Settings.DeliveryGroupPath = configuration.PluginSettings.DeliveryGroupPath;
            ViewModel.Settings.ProjectSettingsFilename = configuration.PluginSettings.ProjectSettingsFilename;
            ViewModel.Settings.ProjectSettingsPath = configuration.PluginSettings.ProjectSettingsPath;
            ViewModel.Settings.IsRevitAutoUpdateEnabled = configuration.PluginSettings.IsRevitAutoUpdateEnabled;
        }
    }
}
