/*
 * Starts the plugin for a host in two steps. The constructor migrates and loads the registry
 * settings for this assembly's version, fills in defaults and the data folders and saves them
 * back, then brings the data package up to date, waiting for it and keeping any error. SetSoftware
 * later creates the logger, logs that error and creates the MainView, but only if the collections
 * folder exists; otherwise a message is shown instead. SetCadLink and SetIsLoaded are passed on
 * only once a MainView exists.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Controls;
using Meldator.Bim2.Common.Api.S3Storage;
using Meldator.Bim2.Common.CadLink;
using Meldator.Bim2.Common.Framework.Logger;
using Meldator.Bim2.Common.Models.ViewModel;
using Meldator.Bim2.Common.SoftwareCommons;
using Meldator.Bim2.Common.Views.MainView.Helpers;

namespace Meldator.Bim2.Common.Views.MainView
{
    /// <summary>
    /// The start a host creates: it loads the settings, brings the data package up to date and,
    /// once the host names its software, creates the logger and the MainView it hands its calls on to.
    /// </summary>
    public class EntryView : UserControl
    {
        private readonly SettingsModel settings;
        private readonly Exception dataPackageError;
        private MainView mainView;

        public EntryView()
        {
            var assemblyVersion = typeof(EntryView).Assembly.GetName().Version;
            var version = new Version(assemblyVersion.Major, assemblyVersion.Minor, assemblyVersion.Build);

            new MigrationHelper(version).Migrate();
            using (var registry = RegistryHelper.GetSettings(version.ToString()))
            {
                settings = registry.Load();
                settings.SoftwareVersion = version.ToString();
                // A missing key becomes empty, which EncryptionHelper takes to mean the text is
                // returned unchanged.
                settings.ApiEnvironment ??= AppEnvironment.Production.ToString();
                settings.EncryptionKey ??= string.Empty;
                if (!string.IsNullOrEmpty(settings.AppDataPath))
                {
                    FileHelper.PluginFolder = settings.AppDataPath;
                }
                if (!string.IsNullOrEmpty(settings.CustomerDataPath))
                {
                    FileHelper.CustomerFolder = settings.CustomerDataPath;
                }
                // A stored path overrides FileHelper's folder first, then the folders in effect
                // are written back, so the registry holds the paths actually used.
                settings.AppDataPath = FileHelper.PluginFolder;
                settings.CustomerDataPath = FileHelper.CustomerFolder;
                registry.Save(settings);
            }

            try
            {
                var environment = AppEnvironment.Production.FromString(settings.S3Environment);
                var client = new S3StorageClient(DataPackageHelper.GetBucketConfig(environment), version);
                // The update runs on the thread pool while the constructor waits; Wait wraps a
                // failure in an AggregateException, which GetBaseException below unwraps.
                Task.Run(async () => await DataPackageHelper.Update(client)).Wait();
            }
            catch (Exception ex)
            {
                // Without a connection the package unzipped last is used.
                dataPackageError = ex.GetBaseException();
            }
        }

        public void SetSoftware(SoftwareType software)
        {
            // The logger and the view are made on the first call only; later calls just pass the
            // software on.
            if (mainView == null)
            {
                MeldatorLoggerFactory.CreateInstance(FileHelper.LogFolder, software.ToString());
                var logger = MeldatorLoggerFactory.Instance.GetLogger();
                if (dataPackageError != null)
                {
                    logger.Error("Data package not updated, reason: {0}", dataPackageError.Message);
                }
                if (!Directory.Exists(FileHelper.CollectionsFolder))
                {
                    Content = new TextBlock { Text = $"The plugin data could not be loaded: {dataPackageError?.Message}" };
                    // The view stays null, so the next SetSoftware tries again and SetCadLink and
                    // SetIsLoaded do nothing meanwhile.
                    return;
                }
                mainView = new MainView(settings, Dispatcher);
                Content = mainView;
            }
            mainView.SetSoftware(software);
        }

        public void SetCadLink(ICadLink cadLink) => mainView?.SetCadLink(cadLink);

        public void SetIsLoaded(bool isLoaded) => mainView?.SetIsLoaded(isLoaded);
    }
}
