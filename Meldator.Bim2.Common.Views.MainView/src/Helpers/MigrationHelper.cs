/*
 * Copies saved settings from the older registry location to the newer one the first time the
 * plugin runs under the new location, and replaces the two folder paths with the current
 * FileHelper folders. Both locations are keyed by the same software version. A first start is
 * detected when SoftwareVersion is empty in the settings loaded from the new location.
 */
using Meldator.Bim2.Common.Models.ViewModel;
using ProEng.Common.Settings;
using System;
using System.Collections.Generic;

namespace Meldator.Bim2.Common.Views.MainView.Helpers
{
    internal class MigrationHelper
    {
        private readonly Version _softwareVersion;

        public MigrationHelper(Version softwareVersion)
        {
            _softwareVersion = softwareVersion;
        }

        private IEnumerable<string> GetOldRegistryPath()
        {
            return new List<string>() { "Meldator", "BIM-II", _softwareVersion.ToString() };
        }

        private IEnumerable<string> GetNewRegistryPath()
        {
            return new List<string>() { "Meldator", "BIM-Plugin", _softwareVersion.ToString() };
        }

        /// <summary>
        /// Does nothing unless IsFirstStart reports the new location as unset, so settings already
        /// written there are not overwritten.
        /// </summary>
        public void Migrate()
        {
            if (!IsFirstStart())
            {
                return;
            }

            var oldRegistry = new RegistrySettings<SettingsModel>(GetOldRegistryPath());
            var oldSettings = oldRegistry.Load();
            oldSettings.AppDataPath = FileHelper.PluginFolder;
            oldSettings.CustomerDataPath = FileHelper.CustomerFolder;

            var newRegistry = new RegistrySettings<SettingsModel>(GetNewRegistryPath());
            newRegistry.Save(oldSettings);
        }

        private bool IsFirstStart()
        {
            var newRegistry = new RegistrySettings<SettingsModel>(GetNewRegistryPath());
            var settings = newRegistry.Load();

            return string.IsNullOrWhiteSpace(settings.SoftwareVersion);
        }
    }
}
