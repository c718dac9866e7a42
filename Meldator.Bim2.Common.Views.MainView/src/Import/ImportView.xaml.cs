/*
 * Lets the user pick an LDS BIM file, loads it into a multipart model with its products, and
 * places the first solution of the first position into the CAD host. Browsing starts a background
 * load, which fills MultipartModel and _products. Insert then reads those two fields, builds one
 * generate event per element, and hands them to CadLink on the UI thread while a blocking dialog
 * is shown. A file must be loaded before Insert or the rotation property can do anything.
 * UpsideDownIndex reads and writes the rotation of that same first position.
 */
using Meldator.Bim.Common.Api.MultipartApi;
using Meldator.Bim.Common.Models.MultiPartModel;
using Meldator.Bim2.Common.CadLink;
using Meldator.Bim2.Common.Framework.MeldatorConverters;
using Meldator.Bim2.Common.Models.ProductModel;
using Meldator.Bim2.Common.Models.ViewModel;
using Meldator.Bim2.Common.SoftwareCommons;
using Meldator.Bim2.Common.Views.MainView.Dialog;
using Meldator.Bim2.Common.Views.MainView.Helpers;
using Microsoft.Win32;
using Newtonsoft.Json;
using ProEng.Common.Settings;
using Serilog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Meldator.Bim2.Common.Views.MainView.Import {
    /// <summary>
    /// Interaction logic for ImportView.xaml
    /// </summary>
    public partial class ImportView : UserControl, INotifyPropertyChanged {
        /// <summary>
        /// Registered under the name of the MainViewModel property. In a static field initializer
        /// the current method is the static constructor, so the owner type resolves to ImportView.
        /// </summary>
        public static readonly DependencyProperty SharedModelProperty =
            DependencyProperty.Register(nameof(MainViewModel), typeof(MainViewModel),
                MethodInfo.GetCurrentMethod()?.DeclaringType, new PropertyMetadata(null, (s, e) => {
                    var importControl = s as ImportView;
                }));

        public static readonly DependencyProperty CadLinkProperty =
            DependencyProperty.Register(nameof(CadLink), typeof(ICadLink),
                MethodInfo.GetCurrentMethod()?.DeclaringType, new PropertyMetadata(null, (s, e) => {
                }));

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Null until a file loads; the selection helpers and UpsideDownIndex all read through it.
        /// </summary>
        public MultipartModel MultipartModel { get; set; } = null;
        private readonly ILogger Logger;
        /// <summary>
        /// Product definitions keyed by element reference, filled together with MultipartModel.
        /// </summary>
        private IDictionary<string, Product> _products = null;

        public MainViewModel MainViewModel {
            get => (MainViewModel) GetValue(SharedModelProperty);
            set => SetValue(SharedModelProperty, value);
        }

        public ICadLink CadLink {
            get => (ICadLink)GetValue(CadLinkProperty);
            set => SetValue(CadLinkProperty, value);
        }

        public string Message { get; set; } = string.Empty;
        public string ProductKey { get; set; } = string.Empty;
        public string PositionName { get; set; } = string.Empty;

        /// <summary>
        /// The logger is obtained before InitializeComponent so it is ready for any handler the
        /// XAML wires up.
        /// </summary>
        public ImportView() {
            Logger = Framework.Logger.MeldatorLoggerFactory.Instance.GetLogger();
            InitializeComponent();
        }


        private void BrowseLdsFile_Click(object sender, RoutedEventArgs e) {
            using (var dlg = new System.Windows.Forms.OpenFileDialog()) {
                dlg.InitialDirectory = MainViewModel.Settings.ProjectSettingsPath;
                dlg.Filter = "LDS BIM files|*.ldx";
                dlg.FilterIndex = 1;

                if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return;

                // The file name and environment are read here on the UI thread, because the
                // settings hang off a dependency property that the background task should not
                // touch.
                string filePath = dlg.FileName;
                var env = MainViewModel.Settings.AppEnvironment;
                // Reading, validating and fetching products run off the UI thread; results come
                // back through Dispatcher.Invoke.
                Task.Run(async () => await LoadLdsFile(env, filePath));
            }
        }

        private async Task LoadLdsFile(AppEnvironment appEnvironment, string path) {
            try {
                // Cleared before parsing so a failed load does not keep products from the previous
                // file.
                _products = null;
                using (var client = new MultiPartClient(appEnvironment)) {
                    var json = File.ReadAllText(path);
                    // Parse, Validate, GetModel and GetAllProducts run in this order on one
                    // client; any throw jumps to the error dialog below.
                    client.Parse(json);
                    client.Validate();
                    MultipartModel = client.GetModel();
                    _products = await client.GetAllProducts();
                    // Each position gets its default insertion point once, right after loading.
                    foreach (var position in MultipartModel.Positions) {
                        position.InsertionPoint.SetDefaultInsertionPoint();
                    }
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MultipartModel)));
                }


                Dispatcher.Invoke(() => { SetSvg(); });
            }
            catch (Exception ex) {
                Dispatcher.Invoke(() => {
                    MainView.Instance.ShowErrorDialog(MainViewModel.CurrentTranslation["gui_general.import_failed"],
                        ex.Message);
                });
                Logger.Error("Export failed with reason: {0}", ex.Message);
            }
        }

        private async void SetSvg() {
        }

        /// <summary>
        /// If no model is loaded or the first position has no solution, GetSelectedSolution throws
        /// and the catch below hides the dialog.
        /// </summary>
        private void Insert_Click(object sender, RoutedEventArgs e) {
            try {
                var solution = GetSelectedSolution();
                MainView.Instance.ShowBlockingDialog(MainViewModel.CurrentTranslation["gui_general.import_started_title"],
                    MainViewModel.CurrentTranslation["gui_general.import_started_description"]);
                // Captured before Task.Run so the background lambda never reads dependency
                // properties off the UI thread.
                var productKey = solution.ProductKey;
                var softwareType = MainViewModel.SoftwareType;
                Task.Run(async () => {
                    string error = null;
                    try {
                        var generateEvent = await InvokeMultiPlacement(productKey, softwareType);
                        generateEvent.LDSImport = true;
                        Dispatcher.Invoke(() => {
                            // CAD generation has to run on the UI thread, so it is marshalled
                            // through the dispatcher.
                            CadLink.GenerateMulti(generateEvent);
                        });
                    }
                    catch (Exception ex) {
                        error = ex.Message;
                        Logger.Error("Import failed with reason: {0}", ex.Message);
                    }
                    finally {
                        // The wait dialog always closes, two seconds after generation finishes or
                        // fails. A failure is then shown.
                        await Task.Delay(2000);
                        Dispatcher.Invoke(() => MainView.Instance.HideDialog());
                    }
                    // The error is shown only after the wait dialog is hidden, so the two dialogs
                    // never overlap.
                    if (error != null) {
                        Dispatcher.Invoke(() => MainView.Instance.ShowErrorDialog(MainViewModel.CurrentTranslation["gui_general.import_failed"], error));
                    }
                });
            }
            catch {
                MainView.Instance.HideDialog();
            }
        }

        /// <summary>
        /// The selection is always the first solution of the first position, and First throws when
        /// either list is empty.
        /// </summary>
        private Solution GetSelectedSolution() {
            return GetSelectedPosition().Solutions.First();
        }


        private Position GetSelectedPosition() {
            return MultipartModel.Positions.First();
        }

        private async Task<MultiGenerateEvent> InvokeMultiPlacement(string productKey, SoftwareType softwareType) {
            // Elements whose reference has no loaded product are skipped without notice.
            var tasks = GetSelectedSolution().Elements.Where(x => _products.ContainsKey(x.Reference)).Select(async x =>
            {
                try {
                    var reference = x.Reference;
                    // The JSON round trip makes a deep copy, so setting Origin and the default
                    // point for one element leaves the cached product untouched for other elements
                    // that share its reference.
                    var json = JsonConvert.SerializeObject(_products[reference]);
                    var product = JsonConvert.DeserializeObject<Product>(json);
                    product.Bim.Origin = x.Origin;
                    // The element's default point replaces the product's only when the override
                    // flag is set and a point is given.
                    if(x.OverrideDefaultPoint && x.DefaultPoint != null) {
                        product.Bim.InsertionPoint.AvailablePoints.DefaultPoint = x.DefaultPoint;
                    }
                    product.Bim.InsertionPoint.SetDefaultInsertionPoint();     
                    return await ProductHelper.GetGenerateEvent(product, productKey, softwareType, null, x.UseElementAttributes);
                } catch {
                }
                return null;
            });
            // The events are built concurrently, and WhenAll returns them in the order of the
            // filtered elements.
            var generateEvents = await Task.WhenAll(tasks);
            return new MultiGenerateEvent {
                GenerateEvents = generateEvents.ToList(),
                InsertionPoint = GetSelectedPosition().InsertionPoint
            };
        }

        /// <summary>
        /// Rotation angle of the first position; the getter gives 0 and the setter does nothing
        /// while no file is loaded. Setting 2, for example, writes 2 to that position's
        /// RotationAngle and raises PropertyChanged.
        /// </summary>
        public int UpsideDownIndex {
            get {
                if (MultipartModel == null) return 0;
                return GetSelectedPosition().InsertionPoint.RotationAngle;

            }
            set {
                if (MultipartModel == null) return;

                GetSelectedPosition().InsertionPoint.RotationAngle = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(UpsideDownIndex)));
            }
        }

        private void upsideDown_Cleared() {
            UpsideDownIndex = 0;
        }

        /// <summary>
        /// Only Return triggers an immediate update.
        /// </summary>
        private static readonly Key[] UPDATE_KEYS = new Key[] {
            Key.Return
        };

        /// <summary>
        /// Pressing Enter in the box pushes the typed text to the bound source at once, rather than
        /// waiting for the TextBox's default lost-focus update; errors from that push are
        /// swallowed.
        /// </summary>
        private void upsideDown_PreviewKeyDown(object sender, KeyEventArgs e) {
            if (e == null)
                return;
            if (!UPDATE_KEYS.Contains(e.Key))
                return;
            var textBox = sender as TextBox;
            if (textBox == null)
                return;
            try {
                var textBindingExpression = textBox.GetBindingExpression(TextBox.TextProperty);
                if (textBindingExpression != null) {
                    textBindingExpression.UpdateSource();
                }
            } catch {
            }
        }
    }
}
