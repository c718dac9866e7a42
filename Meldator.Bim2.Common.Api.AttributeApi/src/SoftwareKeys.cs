/*
 * Pairs a plugin version string with a SoftwareType value, both as plain settable properties.
 */
using Meldator.Bim2.Common.SoftwareCommons;

namespace Meldator.Bim2.Common.Api.AttributeApi {
    public class SoftwareKeys {
        public string PluginVersion { get; set; }
        public SoftwareType SoftwareType { get; set; }
    }
}
