/*
 * Code-behind for an export panel that turns the CAD selection into an Excel order list or part
 * list. A MainViewModel set on the control fills ExportListItems with the templates defined for
 * the selected country and re-fills them whenever the model reports changed country data. On
 * Export_Click the selection is fetched from the CAD link and checked for content. The user then
 * picks a target file, and ExportList sends the data to the exporter that matches the chosen item.
 * The folder of a successful export is written back to the settings so the next save dialog opens
 * there.
 */
using Meldator.Bim2.Common.Api.CountrySpecificApi.Data;
using Meldator.Bim2.Common.Api.ExcelExportApi;
using Meldator.Bim2.Common.CadLink;
using Meldator.Bim2.Common.CadLink.Dialog;
using Meldator.Bim2.Common.Framework.Logger;
using Serilog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Meldator.Bim.Common.Functions.LogFunctions;
using Meldator.Bim2.Common.Views.MainView.Dialog;
using Meldator.Bim2.Common.Views.MainView.Main;
using Meldator.Bim2.Common.Models.ViewModel;

namespace Meldator.Bim2.Common.Views.MainView.Export
{
    /// <summary>
    /// Interaktionslogik für ExportView.xaml
    /// </summary>
    public partial class ExportView : UserControl, INotifyPropertyChanged
    {
        private readonly ILogger Logger;
        /// <summary>
        /// Registered under the name "MainViewModel". Each time a model is assigned, the callback
        /// subscribes UpdateTemplateList to that model's country-data event and runs it once, so
        /// the list is filled without waiting for the first event.
        /// </summary>
        public static readonly DependencyProperty SharedModelProperty = DependencyProperty.Register(
    "MainViewModel",
    typeof(MainViewModel),
    MethodBase.GetCurrentMethod().DeclaringType,
    new PropertyMetadata(null, (s, e) =>
    {
        var view = s as ExportView;
        view.MainViewModel.OnCountrySpecificsChanged += view.UpdateTemplateList;
        view.UpdateTemplateList(view.MainViewModel.CountrySpecifics);

    })); public MainViewModel MainViewModel
        {
            get => (MainViewModel)GetValue(SharedModelProperty);
            set => SetValue(SharedModelProperty, value);
        }

        /// <summary>
        /// Passed as the last constructor argument to both exporters.
        /// </summary>
        private const string FALLBACK_LANGUAGE = "en";

        /// <summary>
        /// Bound to the orderListType selector and rebuilt in place by UpdateTemplateList.
        /// </summary>
        public ObservableCollection<ExportListItem> ExportListItems { get; set; } = new ObservableCollection<ExportListItem>();

        public ExportView()
        {
            Logger = MeldatorLoggerFactory.Instance.GetLogger();
            InitializeComponent();
        }

        /// <summary>
        /// Runs through Dispatcher.Invoke because it is also attached to OnCountrySpecificsChanged,
        /// and the collection and selector may only be touched on the UI thread. If the data is
        /// null or has no entry for the selected country, it returns before Clear, so the previous
        /// items stay visible.
        /// </summary>
        private void UpdateTemplateList(CountrySpecifics countrySpecifics)
        {
            this.Dispatcher.Invoke(() =>
            {
                var selectedCountry = MainViewModel.Settings.SelectedCountry;
                if (countrySpecifics == null) { return; }
                if (!countrySpecifics.LocalizedInformation.ContainsKey(selectedCountry))
                {
                    return;
                }

                var localizedInformation = countrySpecifics.LocalizedInformation[selectedCountry];

                // The order list is added before the part list, so index 0 selects the order list
                // whenever both exist.
                ExportListItems.Clear();
                if (localizedInformation.ExportLists.OrderList != null)
                {
                    ExportListItems.Add(new ExportListItem(localizedInformation.ExportLists.OrderList, ExportType.ORDER_LIST));
                }
                if (localizedInformation.ExportLists.PartList != null)
                {
                    ExportListItems.Add(new ExportListItem(localizedInformation.ExportLists.PartList, ExportType.PART_LIST));
                }



                // When neither list is defined, the collection is left empty and nothing is
                // selected. Export_Click then returns at its selection check.
                if (ExportListItems.Count > 0)
                {
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ExportListItems)));
                    orderListType.SelectedIndex = 0;
                }
            });
        }

        private void Export_Click(object sender, RoutedEventArgs e)
        {
            var countrySpecifics = MainViewModel.CountrySpecifics;
            if (countrySpecifics == null) { return; }

            // Besides type-checking, this also stops the export when nothing is selected
            // (SelectedItem is null).
            if (!(orderListType.SelectedItem is ExportListItem selectedItem)) return;

            IEnumerable<OrderListItem> orderListData = null;
            try
            {
                orderListData = MainView.Instance.cadLink.GetOrderListItems();
                // A null or empty selection throws InvalidDataException, which is turned into the
                // "no selection found" dialog below.
                ValidateData(orderListData);
            }
            catch (InvalidDataException)
            {
                MainView.Instance.ShowErrorDialog(MainViewModel.CurrentTranslation["gui_general.no_selection_found"], MainViewModel.CurrentTranslation["gui_general.no_selection_found_description"], () =>
                {
                });
                return;
            }

            // The suggested name is a fixed prefix, then the item's Name, then ".xlsx".
            var defaultFileName = "Meldator BIM " + selectedItem.Name + ".xlsx";

            using (var dialog = new System.Windows.Forms.SaveFileDialog())
            {
                dialog.Filter = "Excel |*.xlsx";
                dialog.CheckPathExists = true;
                dialog.InitialDirectory = MainViewModel.Settings.ListExportPath;
                dialog.FileName = defaultFileName;
                // Cancelling the dialog ends the click without exporting and without touching the
                // saved path.
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) { return; }

                defaultFileName = dialog.FileName;
            }

            try
            {
                ExportList(selectedItem, defaultFileName, orderListData);

                // Reached only after ExportList returns without throwing, so a failed export
                // leaves ListExportPath unchanged.
                MainViewModel.Settings.ListExportPath = new FileInfo(defaultFileName).DirectoryName;

                MainView.Instance.ShowSuccessDialog(MainViewModel.CurrentTranslation["gui_general.export_sucess"], MainViewModel.CurrentTranslation["gui_general.export_sucess_message"], () =>
                {
                    try
                    {
                        // With UseShellExecute the file is opened by whatever application Windows
                        // associates with .xlsx. A failure to launch is reported in its own error
                        // dialog.
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(defaultFileName)
                        {
                            UseShellExecute = true
                        });
                    }
                    catch (Exception ex)
                    {
                        MainView.Instance.ShowErrorDialog(MainViewModel.CurrentTranslation["gui_general.unknown_error"], ex.Message, () =>
                        {
                        });
                    }
                }, () =>
                {
                }, new DialogOptions() { OkTitle = MainViewModel.CurrentTranslation["gui_general.open_in_excel"] });

            }
            catch (InvalidDataException) { }
            catch (Exception ex)
            {
                // Any other exception is shown to the user with its message and also logged.
                MainView.Instance.ShowErrorDialog(MainViewModel.CurrentTranslation["gui_general.export_failed"], ex.Message, () =>
                {
                });


                Logger.Error("Export failed with reason: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Any ExportType other than the two handled here does nothing and still counts as success
        /// in Export_Click.
        /// </summary>
        private void ExportList(ExportListItem item, string path, IEnumerable<OrderListItem> orderListItems)
        {
            switch (item.ExportType)
            {
                case ExportType.ORDER_LIST:
                    ExportOrderList(path, item.Template, orderListItems);
                    break;
                case ExportType.PART_LIST:
                    ExportPartList(path, item.Template, orderListItems);
                    break;
            }
        }

        /// <summary>
        /// The template is the item's Template value. Write must come before Save.
        /// </summary>
        private void ExportPartList(string path, string template, IEnumerable<OrderListItem> orderListItems)
        {
            var templatesPath = FileHelper.PartListTemplatesPath;
            var exporter = new PartListExporter(templatesPath, template, FALLBACK_LANGUAGE);
            exporter.Write(orderListItems);
            exporter.Save(path);
        }

        /// <summary>
        /// Same sequence as ExportPartList, but the exporter reads templates from the order-list
        /// templates folder.
        /// </summary>
        private void ExportOrderList(string path, string template, IEnumerable<OrderListItem> orderListItems)
        {
            var templatesPath = FileHelper.OrderListTemplatesPath;
            var exporter = new OrderListExporter(templatesPath, template, FALLBACK_LANGUAGE);
            exporter.Write(orderListItems);
            exporter.Save(path);
        }

        /// <summary>
        /// Count() walks the whole sequence to test for emptiness. A null and an empty selection
        /// throw the same exception, so the caller cannot tell them apart.
        /// </summary>
        private void ValidateData(IEnumerable<OrderListItem> data)
        {
            if (data == null)
            {
                throw new InvalidDataException();
            }

            if (data.Count() == 0)
            {
                throw new InvalidDataException();
            }
        }

        /// <summary>
        /// Raised only by UpdateTemplateList, after it refills a non-empty list.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
