/*
 * Checks whether a plugin update applies and, if so, describes it. The update descriptor is
 * fetched synchronously and stored in a field that the per-software lookup then reads, so
 * GetUpdate must load it before that helper runs. A missing descriptor, an installed version not
 * older than the offered one, or a descriptor not valid today are each reported by throwing
 * NoUpdateException. Otherwise the title and bullet list are localized with an "en" fallback, and
 * the download link comes from the country specifics.
 */
using Meldator.Bim2.Common.Api.CountrySpecificApi;
using Meldator.Bim2.Common.Api.CountrySpecificApi.Api;
using Meldator.Bim2.Common.Api.UpdateApi;
using Meldator.Bim2.Common.Api.UpdateApi.Api;
using Meldator.Bim2.Common.Api.UpdateApi.Models;
using Meldator.Bim2.Common.SoftwareCommons;
using System.Collections.Generic;
using System.Text;

namespace Meldator.Bim2.Common.Views.MainView.Helpers
{
    public class UpdateHelper
    {
        public class UpdateData
        {
            public bool IsMandatory { get; set; }
            public string Title { get; set; }
            public string Description { get; set; }
            public string DownloadLink { get; set; }
        }

        public class NoUpdateException : System.Exception
        {
            public NoUpdateException() { }
        }

        private readonly string pluginFolder;
        private readonly string encryptionKey;

        private PluginUpdate pluginUpdate;

        private const string FALLBACK_LANGUAGE = "en";

        public UpdateHelper(string pluginFolder, string encryptionKey)
        {
            this.pluginFolder = pluginFolder;
            this.encryptionKey = encryptionKey;
        }

        public UpdateData GetUpdate(SoftwareType softwareType, string language, string country, string currentVersion)
        {
            // Runs the async client on the thread pool and blocks until it finishes; a failure
            // surfaces from Wait wrapped in an AggregateException.
            System.Threading.Tasks.Task.Run(async () =>
                {
                    IUpdateClient client = new PluginUpdateClient(pluginFolder, encryptionKey);
                    pluginUpdate = await client.GetPluginUpdates();
                }).Wait();

            if (pluginUpdate == null)
            {
                throw new NoUpdateException();
            }

            // With no current version, any valid update is offered. System.Version compares unset
            // parts as lower, so an installed "2.1" against an available "2.1.0" still counts as
            // older and an update is returned.
            if (!string.IsNullOrEmpty(currentVersion))
            {
                var availableVersion = new System.Version(pluginUpdate.Version);
                var installedVersion = new System.Version(currentVersion);

                if (installedVersion >= availableVersion)
                {
                    throw new NoUpdateException();
                }
            }

            // The same local time decides both validity and the mandatory flag, so the two checks
            // cannot straddle a boundary.
            System.DateTime today = System.DateTime.Now;
            if (!pluginUpdate.IsValid(today))
            {
                throw new NoUpdateException();
            }

            CadSoftwareUpdate softwareUpdate = GetSoftwareUpdate(softwareType);

            return new UpdateData()
            {
                Title = GetTitle(softwareUpdate.Title, language),
                Description = GetDescription(softwareUpdate.BulletPoints, language),
                IsMandatory = pluginUpdate.IsMandatory(today),
                DownloadLink = GetDownloadLink(country)
            };
        }

        private CadSoftwareUpdate GetSoftwareUpdate(SoftwareType softwareType)
        {
            switch (softwareType)
            {
                case SoftwareType.Allplan: return pluginUpdate.Allplan;
                case SoftwareType.Tekla: return pluginUpdate.Tekla;
                case SoftwareType.Revit: return pluginUpdate.Revit;
                default: throw new UnsupportedSoftwareTypeException(softwareType);
            }
        }

        /// <summary>
        /// Falls back to "en" when the language is absent, so a missing "fr" title shows the "en"
        /// one. If "en" is also missing, the dictionary indexer throws.
        /// </summary>
        private string GetTitle(IDictionary<string, string> dict, string language)
        {
            if (!dict.ContainsKey(language))
            {
                language = FALLBACK_LANGUAGE;
            }

            return dict[language];
        }

        private string GetDescription(IDictionary<string, IEnumerable<string>> dict, string language)
        {
            if (!dict.ContainsKey(language))
            {
                language = FALLBACK_LANGUAGE;
            }

            var bulletPoints = dict[language];
            StringBuilder builder = new StringBuilder();
            foreach (var item in bulletPoints)
            {
                // Each bullet becomes a "- " line ending in a newline, so two bullets give two
                // lines and an empty list gives an empty description.
                builder.AppendLine("- " + item);
            }

            return builder.ToString();
        }

        private string GetDownloadLink(string country)
        {
            ICountrySpecificsClient client = new CountrySpecificsClient(pluginFolder, encryptionKey);
            var countrySpecifics = client.GetCountrySpecifics(country);

            var localizedInformation = countrySpecifics.LocalizedInformation[country];
            return localizedInformation.WebsiteUpdate;
        }
    }
}
