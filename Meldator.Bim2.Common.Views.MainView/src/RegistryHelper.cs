/*
 * Builds the settings store for SettingsModel under the key path Meldator, BIM-Plugin and the
 * given version, so each version keeps separate saved settings.
 */
using ProEng.Common.Settings;
using System.Collections.Generic;

namespace Meldator.Bim2.Common.Views.MainView
{
    static class RegistryHelper
    {
        public static RegistrySettings<Models.ViewModel.SettingsModel> GetSettings(string version)
        {
            var path = new List<string>
            {
                "Meldator",
                "BIM-Plugin",
                version
            };

            return new RegistrySettings<Models.ViewModel.SettingsModel>(path);
        }
    }
}
