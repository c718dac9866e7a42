/*
 * Registers a side panel with the host feature framework, backed by the MainToolPanel view and a
 * new MeldatorLibraryViewModel, and shows the panel's tab only while the host is in modeling mode.
 */
using System;
using System.ComponentModel;
using Fusion;
using Fusion.App;
using Meldator.Bim2.Tekla;
using Tekla.Structures.Ui.WpfKit.Features;

namespace RenneVio
{
    [LocalizedResources("Locales/en-US.xaml")]
    [LocalizedResources("Locales/nl-NL.xaml", Culture = "nl-NL")]
    [SharedResources("Resources/Icons.xaml")]
    public class MeldatorLibraryFeature : Feature
    {
        public static App appInstance { get; set; }

        [PublishedView("RenneVio.MainToolPanel", ViewType = typeof(MainToolPanel))]
        [PublishedViewMetadata("Panel.Location", "Side")]
        [PublishedViewMetadata("Panel.HeaderTextKey", "meldator.Title")]
        [PublishedViewMetadata("Panel.HeaderGeometryKey", "Meldator.Icon")]
        [PublishedViewMetadata("Panel.IsVisible", true)]
        [PublishedViewMetadata("Panel.IsTabVisible", true)]
        public ViewModel CreateExamplePanel(object parameter)
        {
            // A new view model is created each time the host asks for this panel.
            return new MeldatorLibraryViewModel();
        }

        [PublishedMethod]
        public override void Starting(CancelEventArgs starting)
        {
            base.Starting(starting);
        }

        [PublishedMethod]
        public void Shell_OnModeChanged(TsMode mode)
        {
            try
            {
                // The tab is shown for TsMode.Modeling and hidden for every other mode; any
                // exception from the host call is ignored.
                Host.Invoke<Panels_SetIsTabVisible>(m => m("RenneVio.MainToolPanel", mode == TsMode.Modeling));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Delegate type passed to Host.Invoke above, describing the host method's parameters.
        /// </summary>
        private delegate void Panels_SetIsTabVisible(string viewName, bool tabVisible);
    }
}
