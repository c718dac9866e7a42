/*
 * Opens the product panel when the modify command targets a component of the registered type. On
 * each refresh suggestion, UpdateUI takes the first selected component. If its name matches,
 * UpdateUI loads a ViewConfiguration into the CAD link, using either the saved JSON settings or an
 * instance looked up by the stored id, and then shows the main tool panel. After that the feature
 * clears the manipulators and graphics. Exceptions are discarded at both levels, so a failed load
 * only leaves the panel closed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using global::Tekla.Structures.Model;
using MatFont = System.Drawing.Font;
using TF = Tekla.Structures.Geometry3d;
using System.Windows;
using Fusion;
using Meldator.Bim2.Common.CadLink;
using Meldator.Bim2.Tekla;
using Meldator.Bim2.Tekla.Data;
using Newtonsoft.Json;
using Tekla.BIM.DirectManipulation.Features;
using Tekla.BIM.DirectManipulation.Services.Graphics;
using Tekla.BIM.DirectManipulation.Services.Picking;
using Tekla.Common.Geometry.Primitives;
using Tekla.Structures.Model.UI;
using Color = System.Drawing.Color;
using Point = Tekla.Common.Geometry.Primitives.Point;

namespace Meldator.Bim2.TeklaPlugin
{
    /// <summary>
    /// Direct manipulation feature for a single "Meldator BIM Plugin" component: loads its product
    /// from the saved view settings, or from instance data looked up by id, then opens the product
    /// panel.
    /// </summary>
    public class MeldatorPluginModifyFeature : DirectManipulationFeature
    {
        /// <summary>
        /// The activation definition and the selection lookup share this one description, so
        /// changing it changes both which objects activate the feature and which objects are read.
        /// </summary>
        private readonly ObjectTypeDescription _objectDescription = new ObjectTypeDescription(-100000, "Meldator BIM Plugin");
        //Optional. You can use this method to provide your UI with activation definitions.
        protected override ActivationDefinitionCollection<FeatureActivationDefinition> GetActivationDefinitions()
        {
            // The only definition, so the feature activates only for the modify command on objects
            // that match the description.
            var activationDefinitions = new List<FeatureActivationDefinition>(){ FeatureActivationDefinition.RequireModifyCommand(_objectDescription) };
            return new ActivationDefinitionCollection<FeatureActivationDefinition>(activationDefinitions);
           
        }

        protected override void OnActivated(FeatureActivationEventArgs eventArgs)
        {
            
        }

        //Occurs when trigger is being suggested by Manipulator Panel. All manipulations should be updated here.
        protected override void OnRefreshSuggested(FeatureActivationEventArgs eventArgs)
        {
            // UpdateUI catches its own exceptions, so the Clear calls still run after a failed
            // load. This catch only covers the Clear calls and discards what they throw.
            try
            {
                UpdateUI(eventArgs);

                eventArgs.Connection.ManipulatorManager.Clear();
                eventArgs.Connection.GraphicsDrawer.Clear();
            }
            catch (Exception ex)
            {
            }
        }

        private void UpdateUI(FeatureActivationEventArgs eventArgs)
        {

            try
            {
                // The host comes from the first registered Fusion feature. If there is none, First
                // throws InvalidOperationException, which the catch below swallows. The host null
                // check runs only after a selection is found.
                var Host = Fusion.App.Current.Features.First().Host;
                if (!eventArgs.TryGetSelectedObjects<global::Tekla.Structures.Model.Component>(_objectDescription, out var selectedObjects) || !selectedObjects.Any())
                    return;

                if (Host == null)
                    return;

                string viewconfig = "";
                string instanceId = "";
                // Only the first selected component is used, and any others are ignored.
                var TeklaObj = selectedObjects.First();

                // Components with another name fall through, so nothing is loaded and the panel is
                // not shown.
                if (TeklaObj.Name == "Meldator BIM Plugin")
                {
                    TeklaObj.GetDynamicStringProperty("lvt_ViewConfiguration", ref viewconfig);
                    TeklaObj.GetAttribute("Typeverbinding", ref instanceId);

                    // Saved JSON settings take precedence, and the instance id is used only when
                    // the settings text is null or empty. Malformed JSON makes DeserializeObject
                    // throw, which ends the update without showing the panel.
                    if (!string.IsNullOrEmpty(viewconfig))
                    {
                        ViewConfiguration viewparam = JsonConvert.DeserializeObject<ViewConfiguration>(viewconfig);
                        // SetViewConfiguration loads the product and restores its Tekla settings.
                        MainToolPanel.TeklaCadLink.SetViewConfiguration(viewparam);

                    }
                    else if (!string.IsNullOrEmpty(instanceId))
                    {
                        var instancedata = new InstanceData();
                        if(instancedata != null)
                        {
                            // If no instance exists for the id, nothing is loaded, but the panel
                            // below is still shown.
                            var instance = instancedata.GetInstance(instanceId);
                            if (instance != null)
                            {
                                MainToolPanel.TeklaCadLink.SetViewConfiguration(instance.ViewConfiguration);
                            }
                        }
                    }
                    // Runs whichever branch was taken, including when both the settings and the id
                    // are empty. The tab is made visible before Show is asked to display the
                    // panel.
                    Host.Invoke<Panels_SetIsTabVisible>(D => D("RenneVio.MainToolPanel", true));
                    Host.Invoke<Panels_Show>(D => D("RenneVio.MainToolPanel", null));
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Host.Invoke is given these delegate types to describe the panel calls. The null location
        /// default lets Show be called without a location.
        /// </summary>
        private delegate void Panels_Show(string viewName, string location = null);
        private delegate void Panels_SetIsTabVisible(string viewName, bool tabVisible);
    }
}
