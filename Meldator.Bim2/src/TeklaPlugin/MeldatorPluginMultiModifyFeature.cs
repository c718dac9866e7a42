/*
 * Opens the product panel when the modify command targets the grouped component type. On each
 * refresh suggestion, UpdateUI takes the first selected component and, if its name matches, walks
 * its children. Each child component with stored settings has its JSON deserialized and loaded
 * into the CAD link, in enumeration order. The main tool panel is then shown, and the feature
 * clears the manipulators and graphics. Exceptions are discarded at both levels, so a failed child
 * stops the walk and the panel stays closed.
 */
using global::Tekla.Structures.Model;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;


using MatFont = System.Drawing.Font;
using TF = global::Tekla.Structures.Geometry3d;

using Fusion;
using Meldator.Bim2.Common.CadLink;
using Meldator.Bim2.Tekla;
using Meldator.Bim2.Tekla.Data;
using Newtonsoft.Json;
using Tekla.BIM.DirectManipulation.Features;
using Tekla.BIM.DirectManipulation.Services.Graphics;
using Tekla.BIM.DirectManipulation.Services.Picking;
using Tekla.Common.Geometry.Primitives;
using Color = System.Drawing.Color;
using Point = Tekla.Common.Geometry.Primitives.Point;

namespace Meldator.Bim2.TeklaPlugin
{
    /// <summary>
    /// Direct manipulation feature for the grouped component named "Meldator BIM MultiPlugin": on
    /// modify it reads the saved view settings of each child component and opens the product panel.
    /// </summary>
    public class MeldatorPluginMultiModifyFeature : DirectManipulationFeature
    {
        /// <summary>
        /// The same description drives both activation and the selection lookup, so it decides
        /// which objects this feature handles. It differs from the single-component feature only in
        /// the name.
        /// </summary>
        private readonly ObjectTypeDescription _multiObjectDescription = new ObjectTypeDescription(-100000, "Meldator BIM MultiPlugin");
        //Optional. You can use this method to provide your UI with activation definitions.
        protected override ActivationDefinitionCollection<FeatureActivationDefinition> GetActivationDefinitions()
        {
            // Activates only for the modify command on objects that match the grouped description.
            var activationDefinitions = new List<FeatureActivationDefinition>() { FeatureActivationDefinition.RequireModifyCommand(_multiObjectDescription) };
            return new ActivationDefinitionCollection<FeatureActivationDefinition>(activationDefinitions);

        }

        protected override void OnActivated(FeatureActivationEventArgs eventArgs)
        {

        }
        //Occurs when trigger is being suggested by Manipulator Panel. All manipulations should be updated here.
        protected override void OnRefreshSuggested(FeatureActivationEventArgs eventArgs)
        {
            try
            {
                // UpdateUI catches its own exceptions, so the Clear calls still run after a failed
                // load. The catch here only covers the Clear calls.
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
                // First throws when Fusion has no features, and the inner catch handles that. A
                // null host is checked only after a selection is found.
                var Host = Fusion.App.Current.Features.First().Host;
                if (!eventArgs.TryGetSelectedObjects<global::Tekla.Structures.Model.Component>(_multiObjectDescription, out var selectedObjects) || !selectedObjects.Any())
                    return;

                if (Host == null)
                    return;

                string viewconfig = "";
                // Only the first selected component is used.
                var TeklaObj = selectedObjects.First();
                TeklaObj.GetDynamicStringProperty("lvt_ViewConfiguration", ref viewconfig);
                if (TeklaObj.Name == "Meldator BIM MultiPlugin")
                {
                    // GetChildren returns an enumerator that is consumed here with MoveNext and
                    // Current.
                    var childrenEnum = TeklaObj.GetChildren();
                    while (childrenEnum.MoveNext())
                    {
                        var child = childrenEnum.Current;
                        // The as-cast skips any child that is not a Component, without throwing.
                        Component subComp = child as Component;
                        if (subComp != null)
                        {
                            // Resetting before each read keeps a child without the property from
                            // reusing the text read from the previous child.
                            viewconfig = "";
                            subComp.GetDynamicStringProperty("lvt_ViewConfiguration", ref viewconfig);
                            // Also skips the literal text "null", which DeserializeObject would
                            // turn into a null configuration.
                            if (!string.IsNullOrEmpty(viewconfig) && viewconfig != "null")
                            {
                                ViewConfiguration viewparam = JsonConvert.DeserializeObject<ViewConfiguration>(viewconfig);
                                // Every child with settings loads in turn, so the last such child
                                // wins.
                                // SetViewConfiguration loads the product and restores its Tekla settings.
                                MainToolPanel.TeklaCadLink.SetViewConfiguration(viewparam);
                            }
                        }
                    }

                    // The panel is shown even when no child had settings, so it then opens without
                    // a newly loaded product.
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
