/*
 * Pairs a key read from key_translation with its Translation text, which is matched by name.
 */
using Newtonsoft.Json;

namespace Meldator.Bim2.Common.Models.GenericUiModel.common
{
    public class Textblock
    {
        [JsonProperty("key_translation")]
        public string KeyTranslation { get; set; }

        public string Translation { get; set; }
    }
}
