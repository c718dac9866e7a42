/*
 * Holds a subtitle, whose translation key is read from key_translation.
 */
using Newtonsoft.Json;

namespace Meldator.Bim2.Common.Models.GenericUiModel.components
{
    public class Subtitle : BaseComponent
    {
        [JsonProperty("key_translation")]
        public string KeyTranslation { get; set; }
    }
}
