/*
 * Code-behind for a getting-started panel whose handlers open the plugin folder, open a mail link,
 * and build a bug report. The report gathers the log files and the files the CAD link supplies
 * into a timestamped folder, then zips it next to that folder. MainViewModel has no change
 * callback and is only read for the translated error title.
 */
using Serilog;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Meldator.Bim2.Common.Models.ViewModel;
using Meldator.Bim2.Common.CadLink.Dialog;
using Meldator.Bim2.Common.Views.MainView.Dialog;

namespace Meldator.Bim2.Common.Views.MainView.GettingStarted
{
    /// <summary>
    /// Logik für GettingStartedView.xaml
    /// </summary>
    public partial class GettingStartedView : UserControl
    {
        public static readonly DependencyProperty SharedModelProperty = DependencyProperty.Register(
            "MainViewModel",
            typeof(MainViewModel),
            MethodBase.GetCurrentMethod().DeclaringType);

        public MainViewModel MainViewModel
        {
            get => (MainViewModel)GetValue(SharedModelProperty);
            set => SetValue(SharedModelProperty, value);
        }

        public GettingStartedView()
        {
            InitializeComponent();
        }

        private void OpenBugReport(object sender, RoutedEventArgs e)
        {
            // Opening a folder path with UseShellExecute shows it in the Windows shell.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(FileHelper.PluginFolder)
            {
                UseShellExecute = true
            });
        }

        private void CreateBugReport(object sender, RoutedEventArgs e)
        {
            // The name is stamped to the minute, so a second click within the same minute reuses
            // the name. The old folder is then deleted recursively and rebuilt.
            var reportFolder = Path.Combine(FileHelper.PluginFolder, $@"Error_Report_{DateTime.Now:yyyy-MM-dd-HH-mm}");
            if (Directory.Exists(reportFolder))
            {
                Directory.Delete(reportFolder, true);
            }

            Directory.CreateDirectory(reportFolder);
            Directory.CreateDirectory(Path.Combine(reportFolder, "logs"));
            // Creating a missing log folder keeps GetFiles from throwing. Only top-level files are
            // copied, not subfolders.
            if (!Directory.Exists(FileHelper.LogFolder))
            {
                Directory.CreateDirectory(FileHelper.LogFolder);
            }
            Directory.GetFiles(FileHelper.LogFolder).ToList().ForEach(f => File.Copy(f, Path.Combine(reportFolder, "logs", new FileInfo(f).Name)));

            var cadFilePath = Path.Combine(reportFolder, "cad");
            Directory.CreateDirectory(cadFilePath);
            MainView.Instance.cadLink.GetBugReportFiles().ToList().ForEach(f => File.Copy(f, Path.Combine(cadFilePath, new FileInfo(f).Name)));

            var zipFilePath = reportFolder + ".zip";

            // ZipFile.CreateFromDirectory throws if the target file exists, so an older zip of the
            // same name is removed first. The unzipped folder is left on disk beside the zip.
            if (File.Exists(zipFilePath))
            {
                File.Delete(zipFilePath);
            }

            ZipFile.CreateFromDirectory(reportFolder, zipFilePath);

            // Exceptions thrown while building the report are not caught in this method. Only the
            // folder-opening action inside the dialog has its own error handling.
            MainView.Instance.ShowSuccessDialog("log created", "successfuly created the log report", () =>
            {
                try
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(FileHelper.PluginFolder)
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
            }, new DialogOptions() { OkTitle = "Open Folder" });


        }

        private void EmailClick(object sender, MouseButtonEventArgs e)
        {

            // The mailto URI is handed to the shell, which opens the default mail handler.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mailto:support@company.example")
            {
                UseShellExecute = true
            });
        }
    }
}
