/*
 * Maps the JSON translation files listed by the base file client to culture names and loads one on
 * request into a Translation. The constructor builds the name-to-path map once, and GetCulture
 * picks a file by culture prefix and parses it synchronously.
 */
using Meldator.Bim2.Common.Api.FileClientBase;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Meldator.Bim2.Common.Api.TranslationApi {


    public class TranslationClient : FileClientBase.FileClientBase {

        private IDictionary<string, string> cultures { get; set; } = new Dictionary<string, string>();

        public TranslationClient(string resourcePath, string password)
        : base(resourcePath, password) {
            var files = GetFiles("*.json");

            foreach (var file in files) {
                var filePath = Path.Combine(resourcePath, file);
                var fileInfo = new FileInfo(filePath);
                // A culture is the file name without its extension, so de-DE.json is stored as
                // de-DE; two files with the same name would make Add throw.
                cultures.Add(Path.GetFileNameWithoutExtension(fileInfo.Name), filePath);
            }
        }

        public Translation GetCulture(string culture) {
            // Prefix match: "de" selects the first key starting with de, such as de-DE, in the
            // map's enumeration order. The Translation keeps the requested string, not the matched
            // key.
            var key = cultures.Keys.FirstOrDefault(x => x.StartsWith(culture));

            if (key == null || !cultures.ContainsKey(key)) {
                throw new CultureNotFoundException(culture);
            }

            var file = cultures[key];
            Translation translation = null;

            // Blocks until the file is read and parsed; a failure inside surfaces from Wait as an
            // AggregateException.
            Task.Run(async () => {
                var content = await GetFileContent(file, false, true);
                TranslationFile translationFile = JsonConvert.DeserializeObject<TranslationFile>(content);

                translation = new Translation(culture, translationFile);
            }).Wait();

            return translation;
        }

        public IEnumerable<string> GetCultures()
            => cultures.Select(x => x.Key).ToList();
    }
}
