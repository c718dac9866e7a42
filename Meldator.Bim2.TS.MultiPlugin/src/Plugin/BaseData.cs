namespace Meldator.Bim2.TS.MultiPlugin.Plugin
{
    public static class BaseData
    {
        /// <summary>
        /// Display name; changing it alters how the plugin is identified.
        /// </summary>
        public const string PLUGIN_NAME = "Meldator BIM MultiPlugin";
        /// <summary>
        /// Matches the view class's full name.
        /// </summary>
        public const string PLUGIN_WINDOW_NAME = "Meldator.Bim2.TS.MultiPlugin.UI.Meldator_MainView";
    }
}
