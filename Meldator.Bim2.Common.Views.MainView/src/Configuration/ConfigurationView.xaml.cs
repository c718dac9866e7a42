/*
 * Hosts the product configurator inside the CAD plug-in. Setting the MainViewModel property
 * creates the analytics client and applies the current translation. LoadFamily decrypts and parses
 * a UI definition, and LoadUi then builds one layout per enabled group around a new ContainerLink
 * that holds the selection services; a countdown of loaded layouts ends the loading state. Product
 * changes from the ContainerLink switch the Insert and Modify buttons on or off. SetProduct
 * applies log functions, fetches attributes and hands the product to the geometry parser on a
 * background task, while a second task logs analytics; a one-shot timer delays the "Updating"
 * dialog.
 */
using Meldator.Bim.Common.Functions.LogFunctions;
using Meldator.Bim2.Common.Api.AnalyticsApi;
using Meldator.Bim2.Common.Api.AnalyticsApi.Api;
using Meldator.Bim2.Common.Api.AnalyticsApi.Data;
using Meldator.Bim2.Common.Api.AttributeApi;
using Meldator.Bim2.Common.Api.AttributeApi.Api;
using Meldator.Bim2.Common.Api.CountrySpecificApi.Data;
using Meldator.Bim2.Common.Api.TranslationApi;
using Meldator.Bim2.Common.CadLink;
using Meldator.Bim2.Common.CadLink.Configs;
using Meldator.Bim2.Common.GeometryParser;
using Meldator.Bim2.Common.Models.GenericUiModel.Collections;
using Meldator.Bim2.Common.Models.GenericUiModel.common.api;
using Meldator.Bim2.Common.Models.GenericUiModel.Converters;
using Meldator.Bim2.Common.Models.GenericUiModel.Groups;
using Meldator.Bim2.Common.Models.ProductModel;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;
using Meldator.Bim2.Common.Models.ViewModel;
using Meldator.Bim2.Common.SoftwareCommons;
using Meldator.Bim2.Common.Views.ConfigurationView.Layouts;
using Meldator.Bim2.Common.Views.ConfigurationView.VirtualBinding;
using Meldator.Bim2.Common.Views.MainView.Dialog;
using Meldator.Bim2.Common.Views.MainView.Services;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;

namespace Meldator.Bim2.Common.Views.MainView.Configuration
{
    public partial class ConfigurationView : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Registered under the name of MainViewModel. Its change callback runs InitClients, then
        /// UpdateLanguage, then subscribes to the settings' LanguageChanged event so later language
        /// switches reach the ContainerLink. The callback reads MainViewModel.Settings without a
        /// null check, so the value set must carry settings.
        /// </summary>
        public static readonly DependencyProperty SharedModelProperty = DependencyProperty.Register(
                nameof(MainViewModel),
                typeof(MainViewModel),
                System.Reflection.MethodBase.GetCurrentMethod().DeclaringType,
                new PropertyMetadata(null, (s, e) =>
                {
                    var view = s as ConfigurationView;
                    view.InitClients();
                    view.UpdateLanguage();
                    view.MainViewModel.Settings.LanguageChanged += () =>
                    {
                        view.UpdateLanguage();
                    };
                }));

        /// <summary>
        /// The change callback does nothing; the value is read later by LoadUi to fetch
        /// CAD-specific extra groups.
        /// </summary>
        public static readonly DependencyProperty CadLinkProperty = DependencyProperty.Register(
                nameof(CadLink),
                typeof(ICadLink),
                System.Reflection.MethodBase.GetCurrentMethod().DeclaringType,
                new PropertyMetadata(null, (s, e) =>
                {

                }));
        /// <summary>
        /// Obtained from the shared logger factory in the constructor.
        /// </summary>
        private readonly ILogger Logger;

        public MainViewModel MainViewModel
        {
            get { return (MainViewModel)GetValue(SharedModelProperty); }
            set { SetValue(SharedModelProperty, value); }
        }
        public ICadLink CadLink
        {
            get { return (ICadLink)GetValue(CadLinkProperty); }
            set { SetValue(CadLinkProperty, value); }
        }

        /// <summary>
        /// Replaced as a whole at the end of LoadUi and announced through PropertyChanged. It also
        /// serves as the lock object in ContainerLoaded.
        /// </summary>
        public IEnumerable<UIElement> Containers { get; set; }
        /// <summary>
        /// Created anew by each LoadUi call and holds the services, family, product type, selection
        /// and current product that the insert, modify and reference paths all work on.
        /// </summary>
        public ContainerLink ContainerLink { get; set; }
        public bool IsDebug { get; set; } = false;
        private IAnalyticsClient _analyticsClient;
        /// <summary>
        /// Kept from the last LoadUi call so SetProduct can read its LogFunctions.
        /// </summary>
        Meldator.Bim2.Common.Models.GenericUiModel.Ui loadedUi = null;

        //Loading Dialog
        private System.Timers.Timer LoadingDialogTimer = new() { Interval = UPDATING_DIALOG_TIMEOUT_MS, AutoReset = false };
        /// <summary>
        /// Countdown of layouts still loading; see the comment in LoadUi for how it is set.
        /// </summary>
        private int ContainerCount = 0;

        /// <summary>
        /// Created by LoadFamily with the family and product type; SetProduct later fills in the
        /// GUI values, reference and insertion point before passing it on.
        /// </summary>
        private LoadProductData productData;
        /// <summary>
        /// When true, ContainerLoaded ends loading without calling ContainerLink.Update(false).
        /// LoadFamily sets it from its argument and the full LoadReference overload sets it to
        /// true.
        /// </summary>
        private bool loadFromReference = false;
        private volatile Queue<bool> showLoadingSequence = new Queue<bool>();
        /// <summary>
        /// Read and written only under the lock on LoadingDialogTimer; hiding closes the dialog
        /// only when this is true.
        /// </summary>
        private bool isUpdatingDialogVisible = false;
        /// <summary>
        /// Delay in milliseconds before the "Updating" dialog appears.
        /// </summary>
        private const int UPDATING_DIALOG_TIMEOUT_MS = 600;

        public ConfigurationView()
        {
            // The timer is created with AutoReset off and not started, so the Elapsed handler runs
            // at most once per Start.
            Logger = Framework.Logger.MeldatorLoggerFactory.Instance.GetLogger();
            LoadingDialogTimer.Elapsed += LoadingDialogTimer_Elapsed;
            InitializeComponent();
            LoadingDialogTimer.Stop();
        }

        /// <summary>
        /// IsDebug is true in any environment that is not production. It is a plain auto-property,
        /// so PropertyChanged is raised by hand for bindings to see the new value.
        /// </summary>
        private void InitClients()
        {
            _analyticsClient = new AnalyticsClient(MainViewModel.Settings.AppEnvironment);
            IsDebug = !MainViewModel.Settings.IsProductionEnvironment();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsDebug)));
        }

        [SuppressMessage("Style", "IDE0079:Remove unnecessary suppression", Justification = "Event is just not called from within this application")]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called once by each layout when its children finish loading. The count is decremented
        /// under the lock, and only a call that brings it to zero or below goes on. Example: three
        /// groups with one disabled start the count at 2; the first report leaves 1 and returns,
        /// and the second reaches 0 and ends loading.
        /// </summary>
        private void ContainerLoaded()
        {
            lock (Containers)
            {
                ContainerCount--;

                if (ContainerCount > 0)
                {
                    return;
                }

                // Runs on a pool thread because ContainerLink.Update is asynchronous and the
                // caller may be on the UI thread.
                Task.Run(async () =>
                {
                    ContainerLink.SetIsLoading(false);
                    if (!loadFromReference)
                    {
                        await ContainerLink.Update(false);
                    }
                });
            }
        }

        /// <summary>
        /// Each source configured in the collection gets one service under its Source key; sources
        /// that are null get no entry, so the dictionary can be empty.
        /// </summary>
        private IDictionary<Source, IService> GetServices(Collection collection, string productType)
        {
            var services = new Dictionary<Source, IService>();

            if (collection.Sources.SelectorV2 is not null)
            {
                services.Add(Source.SELECTORV2, new ConfigurationApiService(
                    collection.Sources.SelectorV2.ProductKey,
                    collection.Sources.SelectorV2.CalculationStandard,
                    MainViewModel.Settings.SelectedCountry,
                    MainViewModel.Settings.AppEnvironment));
            }

            if (collection.Sources.HitSelector is not null)
            {
                services.Add(Source.HITSELECTOR, new HitSelectorService(
                    productType,
                    MainViewModel.Settings.SelectedCountry,
                    collection.Sources.HitSelector,
                    MainViewModel.CountrySpecifics));
            }

            if (collection.Sources.MultiPart is not null)
            {
                services.Add(Source.MULTIPARTSELECTOR, new MultiPartSelectorService(
                    collection.Sources.MultiPart.ProductKey,
                    collection.Sources.MultiPart.CalculationStandard,
                    MainViewModel.Settings.SelectedCountry,
                    MainViewModel.Settings.AppEnvironment));
            }

            return services;
        }

        private void LoadUi(Meldator.Bim2.Common.Models.GenericUiModel.Ui ui, Collection collection, string productType)
        {
            loadedUi = ui;
            // The CAD link learns the new family before any layout is built.
            MainView.Instance.cadLink.NotifyFamilyChanged(collection.Family);
            // Both buttons stay disabled until ProductChanged reports a non-null product.
            ModifyButton.IsEnabled = false;
            InsertButton.IsEnabled = false;
            // The previous link is reset before being replaced by a new one below.
            ContainerLink?.Reset();

            Logger.Information("Loading UI");
            Logger.Information("\tVersion:{0}", ui.Version);
            Logger.Information("\tFamily: {0}", collection.Family);
            Logger.Information("\tProduct Type: {0}", productType);
            Logger.Information("\tSource: {0}", ui.ApiSource);
            Logger.Information("\tGroups: {0}", ui.Groups.Count());

            // The loading and error callbacks are passed in, so the link drives the delayed
            // "Updating" dialog and error dialogs of this view.
            ContainerLink = new ContainerLink(null, GetServices(collection, productType), ui.ApiSource, ShowLoadingDialog, ShowErrorDialog, MainViewModel.Settings.SelectedCountry);
            ContainerLink.ProductChanged += ContainerLink_ProductChanged;

            ContainerLink.UpdateLanguage((Translation)MainViewModel.CurrentTranslation);

            ContainerLink.Family = collection.Family;
            ContainerLink.ProductType = productType;
            ContainerLink.SetIsLoading(true);

            // ContainerCount starts at the number of groups in the UI definition. Each group that
            // is skipped or fails to build takes itself off here, and each built layout takes
            // itself off in ContainerLoaded. With no enabled groups, ContainerLoaded is called
            // once below, so the loading still ends.
            ContainerCount = ui.Groups.Count();
            List<UIElement> containers = new List<UIElement>();
            foreach (var group in ui.Groups)
            {
                // Groups not enabled for the current software type produce no layout and take
                // themselves off the count.
                if (!group.IsEnabled(MainViewModel.SoftwareType))
                {
                    ContainerCount--;
                    continue;
                }
                try
                {
                    UIElement layout = null;
                    switch (group.Type)
                    {
                        case GroupType.Positioning:
                            // Positioning is not offered in Revit; the count is decremented before
                            // throwing, and the catch below skips the group.
                            if (MainViewModel.SoftwareType.Equals(SoftwareType.Revit))
                            {
                                ContainerCount--;
                                throw new UnsupportedSoftwareTypeException(SoftwareType.Revit);
                            }
                            layout = new PositioningLayout(ContainerLink);
                            break;
                        // Unknown group types fall through to the generic layout; the cast uses
                        // "as", so a group of another class arrives as null.
                        case GroupType.Generic:
                        default:
                            layout = new ContainerLayout(group as GenericGroup, ContainerLink, MainViewModel.SoftwareType);
                            break;
                    }

                    // Only layouts implementing IBaseLayout report back through ContainerLoaded.
                    if (layout is IBaseLayout baseLayout)
                    {
                        baseLayout.ChildrenLoaded += ContainerLoaded;
                    }

                    containers.Add(layout);
                }
                catch (UnsupportedSoftwareTypeException)
                {
                    //IGNORED HERE
                }
            }

            // When every group was skipped the count is raised to 1 so the single call below
            // brings it back to 0 and still ends loading.
            if (ContainerCount == 0)
            {
                ContainerCount++;
                ContainerLoaded();
            }

            // CAD-specific groups are appended after the configurator layouts and take no part in
            // the loading countdown.
            CadLink.GetAdditionalGroups(collection.Family, collection.Product).ToList().ForEach(g => containers.Add(g));
            Containers = containers;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Containers)));
        }

        /// <summary>
        /// Button changes go through the button's dispatcher because this event can be raised off
        /// the UI thread. A null product disables both buttons; the CAD link is notified in every
        /// case.
        /// </summary>
        private void ContainerLink_ProductChanged(Product product)
        {
            InsertButton.Dispatcher.Invoke(() =>
            {
                InsertButton.IsEnabled = product != null;
                ModifyButton.IsEnabled = product != null;
            });
            MainView.Instance.cadLink.NotifyProductChange(product);
        }

        /// <summary>
        /// Loads a product from a given reference, assigning all attached values as specified in the other paramters.
        /// </summary>
        /// <param name="reference">The reference of the product to load.</param>
        /// <param name="insertionPoint">The insertion location, rotation angle and manual offset of the product.</param>
        /// <param name="guiValues">All additional values that identify this product, such as dimensions.</param>
        public void LoadReference(string reference, InsertionPointConfig insertionPoint, IDictionary<string, object> guiValues)
        {
            // Marks the load as reference-driven so ContainerLoaded does not overwrite the
            // restored values, then starts UpdateReference without awaiting it.
            loadFromReference = true;
            Task.Run(async () => { await ContainerLink.UpdateReference(reference, insertionPoint.Levels, insertionPoint.RotationAngle, insertionPoint.ManualOffset, guiValues); });
        }

        public void LoadReference(string reference)
        {
            // This overload leaves loadFromReference unchanged and passes no levels, zero
            // rotation, no offset and no GUI values.
            Task.Run(async () => { await ContainerLink.UpdateReference(reference, null, 0, null, null); });
        }

        /// <summary>
        /// The file is read as text, decrypted with the shared file password, deserialized and
        /// given an ApiSource derived from SourceValue before the UI is built. productData is
        /// created only after LoadUi returns.
        /// </summary>
        public void LoadFamily(string filePath, Collection collection, string productType, bool loadByReference = false)
        {
            loadFromReference = loadByReference;
            string json = File.ReadAllText(filePath);
            json = EncryptionHelper.DecryptString(FileHelper.FilePassword,json);
            var ui = JsonConvert.DeserializeObject<Meldator.Bim2.Common.Models.GenericUiModel.Ui>(json);
            ui.ApiSource = RowValueConverter.GetSource(ui.SourceValue);
            LoadUi(ui, collection, productType);

            productData = new LoadProductData
            {
                Product = collection.Family,
                Type = productType
            };
        }

        /// <summary>
        /// ContainerLink is null until the first LoadUi, hence the null-conditional call.
        /// </summary>
        private void UpdateLanguage()
        {
            Translation translation = (Translation)MainViewModel.CurrentTranslation;

            ContainerLink?.UpdateLanguage(translation);
        }

        private void Insert_Click(object sender, RoutedEventArgs e)
        {
            Logger.Information("Insert clicked");
            SetProduct(false);
        }

        private void Modify_Click(object sender, RoutedEventArgs e)
        {
            Logger.Information("Modify clicked");
            SetProduct(true);
        }

        /// <summary>
        /// Does nothing without a selected product. Settings, reference and software data are
        /// captured on the UI thread before the background tasks start.
        /// </summary>
        private void SetProduct(bool isModify)
        {
            if (ContainerLink.Product is null)
            {
                return;
            }

            string attributePath = FileHelper.AttributePath;
            string selectedCountry = MainViewModel.Settings.SelectedCountry;
            string selectedLanguage = MainViewModel.Settings.SelectedLanguage;
            ITranslation translation = null;
            CountrySpecifics countrySpecifics = MainViewModel.CountrySpecifics;
            var reference = ContainerLink.Product.General.Reference;
            var softwareType = MainViewModel.SoftwareType;
            var softwareVersion = MainViewModel.Settings.SoftwareVersion;

            // Snapshot of the current GUI values, taken before log functions run.
            productData.GuiValues = ContainerLink.GetGuiValues();

            // On modify, a product whose type differs from the loaded type, ignoring case, makes
            // the selected product's type the new type. Example: "Duct" and "duct" count as equal
            // and change nothing.
            if (isModify && !productData.Type.ToLower().Equals(ContainerLink.Product.General.Type.ToLower()))
            {
                ContainerLink.ProductType = ContainerLink.Product.General.Type;
                productData.Type = ContainerLink.Product.General.Type;
            }

            // The translation follows the language derived from the selected country;
            // SelectedLanguage is passed to the attribute client separately.
            var language = CountryHelper.GetLanguage(selectedCountry);
            var translationClient = new TranslationClient(FileHelper.TranslationsPath, FileHelper.FilePassword);
            translation = translationClient.GetCulture(language.ToLower());

            // Log functions may replace ContainerLink.Product before attributes are fetched; in
            // Revit they also yield the visibility actions used at placement.
            if (loadedUi.LogFunctions != null)
            {
                using (LogFunctionHelper helper = new LogFunctionHelper(loadedUi.LogFunctions, softwareType))
                {
                    ContainerLink.Product = helper.Evaluate(ContainerLink.Product, productData.GuiValues);
                    if (SoftwareType.Revit.Equals(softwareType))
                    {
                        ContainerLink.AllRevitVisibilities = helper.GetAllActions(ContainerLink.Product, productData.GuiValues);
                    }
                }
            }

            // Attribute lookup and placement run in order on one task; if the lookup throws, the
            // failure is logged and no placement happens.
            Task.Run(async () =>
            {
                IAttributeClient client = new AttributeClient(ContainerLink.Family, attributePath, selectedCountry, selectedLanguage, translation, new SoftwareKeys { PluginVersion = softwareVersion, SoftwareType = softwareType }, FileHelper.CustomerFolder, FileHelper.FilePassword);
                IEnumerable<Meldator.Bim2.Common.Api.AttributeApi.Data.AttributeSet> attributes;
                try
                {
                    attributes = await client.GetAttributes(ContainerLink.Product, ContainerLink.GetSelection(), countrySpecifics);
                    Logger.Information("Found {0} attributes", attributes.Count());
                }
                catch (Exception ex)
                {
                    Logger.Information("Failed to get attributes, reason: {0}", ex.Message);
                    return;
                }

                try
                {
                    productData.Reference = ContainerLink.Product.General.UiReference;
                    productData.InsertionPoint = new InsertionPointConfig
                    {
                        Levels = ContainerLink.Product.Bim.InsertionPoint.SelectedInsertionPoint.GetLevels(),
                        RotationAngle = ContainerLink.Product.Bim.InsertionPoint.RotationAngle,
                        ManualOffset = ContainerLink.Product.Bim.InsertionPoint.ManualOffset,
                    };
                    // The first digit encodes the insertion point position: 0 for min, 1 for mid,
                    // 2 otherwise. It is followed by InsertionPointNumber, so a mid point with
                    // number 3 gives "13".
                    int number = 0;

                    if (ContainerLink.Product.Bim.InsertionPoint.SelectedInsertionPoint.IsMin)
                    {
                        number = 0;
                    }
                    else if (ContainerLink.Product.Bim.InsertionPoint.SelectedInsertionPoint.IsMid)
                    {
                        number = 1;
                    }
                    else
                    {
                        number = 2;
                    }
                    string insertionPointLocation = $"{number}{ContainerLink.Product.Bim.InsertionPoint.InsertionPointNumber}";

                    var viewConfiguration = new ViewConfiguration
                    {
                        ProductData = productData,
                        InsertionPointLocation = insertionPointLocation,
                    };

                    // isModify is passed through so the geometry parser can tell a modification
                    // from a new insertion.
                    MainView.Instance.GeometryParser.SetProduct(ContainerLink.Product, ContainerLink.AllRevitVisibilities, attributes, viewConfiguration, isModify);

                    Logger.Information("Successfully invoked placement");
                }
                catch (PedroException ex)
                {
                    // A PedroException is shown to the user in a message box; any other exception
                    // is only logged.
                    MessageBox.Show("PEDRO!!!!!!\n" + ex.Message);
                }
                catch (Exception ex)
                {
                    Logger.Information("Failed to invoke placement, reason: {0}", ex.Message);
                }

            });

            // Analytics runs on its own task, concurrently with placement. It uses the reference
            // captured before log functions ran, and the hierarchy's level_4 entry as product type
            // when present.
            Task.Run(async () =>
            {
                var productType = ContainerLink.Product.General.Type;
                if(ContainerLink.Product.General.Hierarchy.ContainsKey("level_4"))
                {
                    productType = ContainerLink.Product.General.Hierarchy["level_4"];
                }
                try
                {
                    await _analyticsClient.Log(reference, productType, new ProjectData
                    {
                        ProjectCountry = selectedCountry,
                    }, softwareType, softwareVersion);
                }
                catch (Exception ex)
                {
                    Logger.Error("Failed to log analytics, reason: {0}", ex.Message);
                }
            });
        }

        /// <summary>
        /// Fires once, UPDATING_DIALOG_TIMEOUT_MS after Start. The flag is set under the lock and
        /// the dialog is shown outside it; if the dialog is already visible nothing happens.
        /// </summary>
        private void LoadingDialogTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (LoadingDialogTimer)
            {
                LoadingDialogTimer.Stop();
                if (isUpdatingDialogVisible)
                {
                    return;
                }
                isUpdatingDialogVisible = true;
            }
            MainView.Instance.ShowBlockingDialog("Updating", "The product options are being updated.");
        }

        /// <summary>
        /// Showing starts the timer, so the dialog only appears for an update that takes longer
        /// than UPDATING_DIALOG_TIMEOUT_MS; hiding stops it and closes a dialog already shown.
        /// </summary>
        public async Task ShowLoadingDialog(bool showDialog)
        {
            // Runs synchronously despite being async. Example: an update that finishes after 400
            // ms stops the timer before it fires, so no dialog is shown.
            lock (LoadingDialogTimer)
            {
                if (showDialog)
                {
                    LoadingDialogTimer.Start();
                    return;
                }
                LoadingDialogTimer.Stop();
                if (!isUpdatingDialogVisible)
                {
                    return;
                }
                isUpdatingDialogVisible = false;
            }
            MainView.Instance.HideDialog();
        }

        /// <summary>
        /// Shows the error dialog on the application dispatcher with an empty close callback and
        /// always returns true.
        /// </summary>
        public bool ShowErrorDialog(string title, string message)
        {
            MainView.Instance.AppDispatcher.Invoke(new Action(() =>
            {
                MainView.Instance.ShowErrorDialog(title, message, () =>
                {
                }, null, null);
            }));
            return true;
        }

        /// <summary>
        /// Lets the user pick a JSON file holding a Product and forces it into the ContainerLink;
        /// cancelling the file dialog does nothing, and the returned task is not awaited.
        /// </summary>
        private void InsertManual_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog fileDialog = new System.Windows.Forms.OpenFileDialog();
            if (fileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            using (StreamReader sr = File.OpenText(fileDialog.FileName))
            {
                string read = sr.ReadToEnd();
                var product = JsonConvert.DeserializeObject<Product>(read);
                ContainerLink.UpdateProductForceAsync(product);
            }

        }
    }
}
