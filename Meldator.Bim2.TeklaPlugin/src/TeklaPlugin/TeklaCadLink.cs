/*
 * Connects the shared product configurator to a Tekla Structures model. Generate requests are
 * turned into plugin components placed in the model, Modify requests update the plugin components
 * found in the selection, and order-list rows are built from the current selection. Generate and
 * Modify copy the event data into StaticData and store the panel's Tekla settings in the product's
 * GUI values under "TeklaAdded". They then work on a background task that picks points, registers
 * the event data in InstanceData, inserts or modifies components and commits the model.
 * GetAdditionalGroups builds the panel from StaticData.CustomDataModel, and SetViewConfiguration
 * points that shared model at the panel's Model once the panel exists.
 */
using Meldator.Bim2.Common.CadLink;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Meldator.Bim2.Tekla.Data;
using Meldator.Bim2.Common.CadLink.Dialog;
using System.Windows;
using Meldator.Bim2.Common.Models.ProductModel;
using Meldator.Bim2.TeklaPlugin.Views;
using Newtonsoft.Json;
using Tekla.Structures.Model;
using Tekla.Structures.Geometry3d;
using System;
using Meldator.Bim2.Common.Api.TranslationApi;
using Meldator.Bim2.Common.Views.MainView;
using Meldator.Bim2.Common.Views.MainView.Dialog;
using Develoh.Bim.TS.Helpers;
using System.Reflection;
using System.Collections;
using Assembly = Tekla.Structures.Model.Assembly;
using Point = Tekla.Structures.Geometry3d.Point;

namespace Meldator.Bim2.TeklaPlugin
{
    /// <summary>
    /// Implements the CAD link for Tekla. The constructor hands this instance to
    /// StaticData.CustomDataModel.CadLink, so code that reaches StaticData can call back into it.
    /// </summary>
    public class TeklaCadLink : ICadLink
    {
        /// <summary>
        /// Set to true before Modify starts its background task, and set back to false at the end
        /// of that task after its commit.
        /// </summary>
        public static bool ModifyActive;

        /// <summary>
        /// The panel built by GetAdditionalGroups. It is null until then, which is why the
        /// product-change handler, OnTranslationChanged and SetViewConfiguration each check for
        /// null.
        /// </summary>
        private ConfigurationViewAddition ConfigurationViewAddition { get; set; }

        public TeklaCadLink():base()
        {
            // A fresh settings model is created and linked back to this instance before the
            // product-change subscription. This gives Generate and the panel a model to read even
            // before any view configuration is loaded.
            StaticData.UITranslations = CurrentTranslation;
            StaticData.CustomDataModel = new CustomTeklaContainerModel();
            StaticData.CustomDataModel.CadLink = this;
            OnProductChange += TeklaCadLink_OnProductChange;

        }



        private void TeklaCadLink_OnProductChange(Product obj)
        {
            // A null product means the current product was cleared, so the panel's fields are
            // reset. Nothing happens if the panel has not been built yet.
            if (obj == null)
            {
                ConfigurationViewAddition?.Clear();
            }

        }

        private void TeklaCadLink_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            
        }

        private void TeklaCadLink_UiLoadedEvent()
        {
           
        }

        /// <summary>
        /// Captures the event into StaticData on the calling thread, then picks and inserts on a
        /// background task. The method therefore returns before the component exists in the model.
        /// </summary>
        public override void Generate(GenerateEvent generateEvent)
        {

            GenerateEventWrapper generateEventWrapper = new GenerateEventWrapper(generateEvent);
            // These StaticData values are overwritten by every Generate and by every matched
            // component in Modify, so readers see the most recent event.
            StaticData.BimModel = generateEventWrapper.Bim;
            StaticData.Attributes = generateEventWrapper.AttributesWrapper;
            StaticData.GeneralModel = generateEventWrapper.General;
            StaticData.ViewConfiguration = generateEventWrapper.ViewConfiguration;
            StaticData.UITranslations = CurrentTranslation;
            // The panel edits StaticData.CustomDataModel.
            CustomTeklaContainerModel customTeklaContainerModel = StaticData.CustomDataModel;
            // The current Tekla settings (insertion mode, material, numbering, class) travel
            // inside the product data under "TeklaAdded", so SetViewConfiguration can restore them
            // later. A product loaded back already carries the entry, which is replaced.
            generateEvent.ViewConfiguration.ProductData.GuiValues["TeklaAdded"] = JsonConvert.SerializeObject(customTeklaContainerModel);

            // The picker calls block until the user clicks, so all interactive work and the model
            // insertion run on a task instead of the caller's thread.
            new TaskFactory().StartNew(() =>
            {
                try
                {
                    // In the Tekla API the number -100000 marks a plugin component, which is then
                    // identified by its Name.
                    Component component = new Component()
                    {
                        Number = -100000,
                        Name = "Meldator BIM Plugin"
                    };
                    ArrayList points = new ArrayList();
                    ModelObject parentElement = null;
                    // In SnapToElement mode the host part is picked before the placement points.
                    // That host is used after insertion to merge the new beams into its assembly.
                    switch (StaticData.CustomDataModel.InsertionMode)
                    {

                        case InsertionMode.SinglePoint:
                            // PICK_ONE_POINT returns a one-element list, which leads to the
                            // single-point branch below.
                            points = new global::Tekla.Structures.Model.UI.Picker().PickPoints(global::Tekla.Structures.Model.UI.Picker.PickPointEnum.PICK_ONE_POINT, "Click one point to place the product.");
                            break;
                        case InsertionMode.SinglePointTwo:
                            // PICK_POLYGON lets the user click several points, but only the first
                            // two are used below.
                            points = new global::Tekla.Structures.Model.UI.Picker().PickPoints(global::Tekla.Structures.Model.UI.Picker.PickPointEnum.PICK_POLYGON, "Click one or two points, to place the product.");
                            break;
                        case InsertionMode.SnapToElement:
                            parentElement = new global::Tekla.Structures.Model.UI.Picker().PickObject(global::Tekla.Structures.Model.UI.Picker.PickObjectEnum.PICK_ONE_PART, "Select the main element");
                            points = new global::Tekla.Structures.Model.UI.Picker().PickPoints(global::Tekla.Structures.Model.UI.Picker.PickPointEnum.PICK_POLYGON, "Click one or two points, to place the product.");
                            break;


                    }
                    ComponentInput componentInput = new ComponentInput();
                    Polygon polygon = new Polygon();
                    // With two or more picks, the first two are used. With exactly one pick, a
                    // partner point 10 units further along Y is made, so the input polygon gets
                    // two points either way.
                    if (points.Count > 1)
                    {
                        // Coordinates are rounded to whole units only for the comparison below.
                        // For example, picks at X = 1000.2 and X = 999.8 both round to 1000 and
                        // count as the same point.
                        Point point1 = new Point(Math.Round(((Point)points[0]).X), Math.Round(((Point)points[0]).Y), Math.Round(((Point)points[0]).Z));
                        Point point2 = new Point(Math.Round(((Point)points[1]).X), Math.Round(((Point)points[1]).Y), Math.Round(((Point)points[1]).Z));

                        // Two picks at the same rounded spot would give a zero-length input. In
                        // that case the second point is replaced by a copy of the unrounded first
                        // point moved 10 units in Y.
                        if (point1 == point2)
                        {
                            Point point3 = new Point(points[0] as Point);
                            point3.Y += 10;
                            points[1] = point3;
                        }

                        // The polygon receives the unrounded picked points, not the rounded
                        // copies.
                        polygon.Points = new ArrayList { points[0], points[1] };
                    }
                    else
                    {
                        Point point3 = new Point(points[0] as Point);
                        point3.Y += 10;
                        polygon.Points = new ArrayList { points[0], point3 };
                    }
                    componentInput.AddInputPolygon(polygon);
                    component.SetComponentInput(componentInput);
                    // The hash of the serialized BIM data links the model component to its stored
                    // data. It is written to the component attribute "Typeverbinding" and is
                    // passed to InstanceData.AddInstance together with the wrapper.
                    var conHash = DataHashCreator.Create64CharHash(JsonConvert.SerializeObject(generateEventWrapper.Bim));
                    component.SetAttribute("Typeverbinding", conHash);

                    InstanceData instanceData = new InstanceData();
                    // The data is registered under the hash before Insert is called.
                    instanceData.AddInstance(conHash, generateEventWrapper);
                    try
                    {
                        // The assembly merge runs only when Insert returned true and a Part was
                        // picked as host, which happens only in SnapToElement mode.
                        var check = component.Insert();
                        if (check == true)
                        {
                            if (parentElement is Part partParent)
                            {
                                // Each Beam child of the inserted component is added to the host
                                // part's assembly. Children of other types are skipped.
                                var insertedCon = component.GetChildren();
                                while(insertedCon.MoveNext())
                                {
                                    if(insertedCon.Current is Beam beam)
                                    {
                                        var parentAssembly = partParent.GetAssembly();
                                        parentAssembly.Add(beam.GetAssembly());
                                        // When the product attributes include the parameter key
                                        // IFC_ENTITY_USER, each merged beam gets that user
                                        // property set to 12 and is modified before the host
                                        // assembly is.
                                        var attributeCheck = StaticData.Attributes.FirstOrDefault(x => x.Attribute.ParameterKey == "IFC_ENTITY_USER");
                                        if (attributeCheck != null)
                                        {
                                            beam.SetUserProperty("IFC_ENTITY_USER", 12);
                                            beam.Modify();
                                        }
                                        // The host assembly is modified once per merged beam,
                                        // right after the beam's assembly was added to it.
                                        parentAssembly.Modify();
                                    }
                                }
                               
                                
                            }
                        }
                        // CommitChanges is also called when Insert returned false, as long as
                        // nothing threw before this point.
                        new global::Tekla.Structures.Model.Model().CommitChanges();
                       
                    }
                    catch (Exception e)
                    {

                    }
                }
                catch (Exception e)
                {
                    
                }
                
            });
        }

        /// <summary>
        /// Applies the current event's data to every plugin component resolved from the Tekla
        /// selection, on a background task, then commits once and clears ModifyActive.
        /// </summary>
        public override void Modify(GenerateEvent generateEvent)
        {
            StaticData.UITranslations = CurrentTranslation;
            ModifyActive = true;
            new TaskFactory().StartNew(() =>
            {

                List<ModelObject> SelectedObjects = new List<ModelObject>();
                // The selection is read from the running Tekla session, not from the event.
                var eSelectedObjects = global::Tekla.Structures.TeklaStructures.Model.SelectedObjects;
                // An empty selection shows the error dialog below, and execution continues and
                // simply finds nothing to modify.
                if(eSelectedObjects.Count() > 0)
                {
                    try
                    {
                        // Items that are not model objects become null through the as cast and are
                        // removed by the filter that follows.
                        SelectedObjects = eSelectedObjects.Select(x => x as ModelObject).ToList();

                    }
                    catch
                    {
                        
                    }
                }

                

          
                SelectedObjects = SelectedObjects.Where(x => x != null).ToList();
                if (SelectedObjects.Count == 0)
                {
                    MainView.Instance.ShowErrorDialog(CurrentTranslation["gui_general.no_selection_found"], CurrentTranslation["gui_general.no_selection_found_description"], () => { });
                }
                var selectedParts = new List<BaseComponent>();
                // The selection is resolved to distinct "Meldator BIM Plugin" components, whether
                // an assembly, a part or the component itself was selected. Identifier.ID is used
                // to remove duplicates.
                foreach (var item in eSelectedObjects)
                {
                    // For a selected assembly, the owning component is found through the
                    // assembly's main object.
                    if (item is global::Tekla.Structures.Model.Assembly assembly)
                    {
                        var comp = assembly.GetMainObject().GetFatherComponent();
                        if (comp != null)
                        {
                            if (selectedParts.Count(x => x.Identifier.ID == comp.Identifier.ID) == 0 )
                            {
                                if (comp.Name == "Meldator BIM Plugin")
                                {
                                    selectedParts.Add(comp);
                                }
                            }
                        }
                        
                    }
                    if (item is Part part)
                    {
                        var fabricator = "";
                        part.GetUserProperty("fabricator", ref fabricator);
                        var comp = part.GetFatherComponent();
                        if (comp != null)
                        {
                            if (selectedParts.Count(x => x.Identifier.ID == comp.Identifier.ID) == 0)
                            {
                                if (comp.Name == "Meldator BIM Plugin")
                                {
                                    selectedParts.Add(comp);
                                }
                            }
                        }
                    }
                    // A directly selected component is kept only if it carries the plugin
                    // component name. Any other component is skipped.
                    if (!(item is Component childComponentomponent) || childComponentomponent.Name != "Meldator BIM Plugin")
                        continue;

                    if (selectedParts.Count(x => x.Identifier.ID == childComponentomponent.Identifier.ID) == 0)
                    {
                        selectedParts.Add(childComponentomponent);
                    }
                }
               
                // Only instances of Component get past this check, so a non-Component collected
                // above is skipped even if it has a matching name.
                foreach (var selectedPart in selectedParts)
                {
                    if (!(selectedPart is Component component))
                        continue;
                    if (component.Name != "Meldator BIM Plugin")
                        continue;
                    var values = "";
                    // lvt_ViewConfiguration is a dynamic string property on the component that
                    // holds a serialized ViewConfiguration.
                    component.GetDynamicStringProperty("lvt_ViewConfiguration", ref values);
                    ViewConfiguration configuration = JsonConvert.DeserializeObject<ViewConfiguration>(values);
                    // The same event is wrapped again for each matched component, so every one of
                    // them receives the data of this one event.
                    var generateEventWrapper = new GenerateEventWrapper(generateEvent);
                    StaticData.BimModel = generateEventWrapper.Bim;
                    StaticData.Attributes = generateEventWrapper.AttributesWrapper;
                    StaticData.GeneralModel = generateEventWrapper.General;
                    StaticData.ViewConfiguration = generateEventWrapper.ViewConfiguration;

                    CustomTeklaContainerModel customTeklaContainerModel = StaticData.CustomDataModel;
                    // The panel settings are written into the event's GUI values again on each
                    // pass, replacing the earlier entry.
                    generateEvent.ViewConfiguration.ProductData.GuiValues["TeklaAdded"] = JsonConvert.SerializeObject(customTeklaContainerModel);

                    var conHash = DataHashCreator.Create64CharHash(JsonConvert.SerializeObject(generateEventWrapper.Bim));
                    // As in Generate, the hash of the BIM data is both the component attribute and
                    // the InstanceData key.
                    component.SetAttribute("Typeverbinding", conHash);

                    InstanceData instanceData = new InstanceData();
                    instanceData.AddInstance(conHash, generateEventWrapper);
                    // Modify writes the new Typeverbinding attribute of this component to the
                    // model.
                    component.Modify();


                }
                // A single commit covers all matched components. ModifyActive is cleared only
                // after that commit.
                var model = new global::Tekla.Structures.Model.Model();
                model.CommitChanges();
                ModifyActive = false;
            });
        }

        /// <summary>
        /// Builds order rows synchronously from the current selection. There is one row per
        /// collected plugin component, taken from one of its child parts, plus one row per
        /// listed-fabricator part, with at most one such row per owning component.
        /// </summary>
        public override IEnumerable<OrderListItem> GetOrderListItems()
        {
            StaticData.UITranslations = CurrentTranslation;
            var SelectedObjects = global::Tekla.Structures.TeklaStructures.Model.SelectedObjects.ToList();
            List<OrderListItem> items = new List<OrderListItem>();
            var fabricatorParts = new List<Part>();
            // Fabricator values are compared after ToUpper, so a fabricator stored in lower case
            // still matches its upper-case entry in this list.
            var fabricatorNames = new List<string> {"MELDATOR", "DALNONO", "RENLEVO AG", "RENLEVO", "MELDATOR AG", "GARTETO", "GARTETO GROUP", "INFO@SUPPLIER.EXAMPLE"};
            var pluginComponents = new List<BaseComponent>();
            // This loop collects plugin components into pluginComponents. Third-party parts whose
            // fabricator is in the list go into fabricatorParts.
            foreach (var item in SelectedObjects)
            {
                // When a selected assembly's owning component is not the plugin, only its first
                // child part with a listed fabricator is kept, and the child loop stops there.
                if (item is global::Tekla.Structures.Model.Assembly assembly)
                {
                    var comp = assembly.GetMainObject().GetFatherComponent();
                    if (comp != null)
                    {
                        if (pluginComponents.Count(x => x.Identifier.ID == comp.Identifier.ID) == 0)
                        {
                            if (comp.Name == "Meldator BIM Plugin")
                            {
                                pluginComponents.Add(comp);
                            }
                            else
                            {
                                var children = comp.GetChildren();
                                while (children.MoveNext())
                                {
                                    if (children.Current is Part partSub)
                                    {
                                        var fabricator = "";
                                        partSub.GetUserProperty("fabricator", ref fabricator);
                                        if (fabricatorNames.Contains(fabricator.ToUpper()))
                                        {
                                            fabricatorParts.Add(partSub);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                       
                    }
                }
                if (item is Part part)
                {
                    var fabricator = "";
                    part.GetUserProperty("fabricator", ref fabricator);
                    // A part inside the plugin component adds that component rather than itself. A
                    // part with no owning component is checked against the fabricator list
                    // directly.
                    var comp = part.GetFatherComponent();
                    if (comp != null)
                    {
                        if (pluginComponents.Count(x => x.Identifier.ID == comp.Identifier.ID) == 0)
                        {
                            if (comp.Name == "Meldator BIM Plugin")
                            {
                                pluginComponents.Add(comp);
                            }
                           else
                           {
                               if (fabricatorNames.Contains(fabricator.ToUpper()))
                               {
                                   fabricatorParts.Add(part);
                               }
                           }
                            
                        }
                    
                    }
                    else
                    {
                        if (fabricatorNames.Contains(fabricator.ToUpper()))
                        {
                            fabricatorParts.Add(part);
                        }
                    }
                }
                // From here on only selected components are handled. Plugin components one level
                // below the selected component are collected, and for a non-plugin component the
                // first child part with a listed fabricator is kept.
                if (!(item is Component component))
                    continue;
                var children2 = component.GetChildren();
                while (children2.MoveNext())
                {
                    if (children2.Current is Component childComponent)
                    {
                        if (childComponent.Name == "Meldator BIM Plugin")
                        {
                            if (pluginComponents.Count(x => x.Identifier.ID == childComponent.Identifier.ID) == 0)
                            {
                                pluginComponents.Add(childComponent);
                            }
                        }
                    }
                    if (component.Name != "Meldator BIM Plugin")
                    {
                        if (children2.Current is Part partSub)
                        {
                            var fabricator = "";
                            partSub.GetUserProperty("fabricator", ref fabricator);
                            if (fabricatorNames.Contains(fabricator.ToUpper()))
                            {
                                fabricatorParts.Add(partSub);
                                // This break also ends the search for nested plugin components
                                // among the remaining children of the selected component.
                                break;    
                            }
                        }         
                    }        
                }



                // The selected component itself is added even if its name is not "Meldator BIM
                // Plugin".
                if (pluginComponents.Count(x => x.Identifier.ID == component.Identifier.ID) == 0)
                {
                    pluginComponents.Add(component);
                }
            }
            // Each collected component yields at most one row, because the loop over its child
            // parts stops at the first part that produces one.
            foreach (var con in pluginComponents)
            {
                var children = con.GetChildren();
                while (children.MoveNext())
                {
                    if (!(children.Current is Part part))
                        continue;
                    var values = "";
                    // The property belongs to the component, so every part iteration for the same
                    // component reads the same string.
                    con.GetDynamicStringProperty("lvt_ViewConfiguration", ref values);
                    OrderListItem orderListItem = new OrderListItem();
                    // When a stored view configuration exists, remarks come from its
                    // "comments_meldator" GUI value. Otherwise they come from the part's
                    // "lvt_comments" user property, falling back to "lvt_comment".
                    if (!String.IsNullOrEmpty(values))
                    {
                        try
                        {
                            var configuration = JsonConvert.DeserializeObject<ViewConfiguration>(values);
                            orderListItem = new OrderListItem
                            {
                                ArticleNumber = part.GetStringUserProperty("art_number"),
                                Product = part.GetStringUserProperty("PRODUCT_CODE"),
                                Brand = part.GetAssembly().GetStringUserProperty("lvt_product_range"),
                                Position = part.GetPartMark(),
                            };
                            // A missing "comments_meldator" key throws, and the catch keeps the
                            // item that was already built but without remarks.
                            if (configuration.ProductData.GuiValues != null)
                                orderListItem.Remarks = configuration.ProductData.GuiValues["comments_meldator"].ToString();
                        }
                        catch
                        {
                            //ignored
                        }
                    }
                    else
                    {
                        orderListItem = new OrderListItem
                        {
                            ArticleNumber = part.GetStringUserProperty("art_number"),
                            Product = part.GetStringUserProperty("PRODUCT_CODE"),
                            Brand = part.GetAssembly().GetStringUserProperty("lvt_product_range"),
                            Position = part.GetPartMark(),
                            Remarks = part.GetAssembly().GetStringUserProperty("lvt_comments"),
                        };
                        if (orderListItem.Remarks == "")
                        {
                            orderListItem.Remarks = part.GetAssembly().GetStringUserProperty("lvt_comment");
                        }
                    }

                    // A part whose Brand is not empty gives the row and ends the search. With an
                    // empty Brand, the row is still used if a stored view configuration exists;
                    // otherwise the next child part is tried.
                    if (orderListItem.Brand == "")
                    {
                        Hashtable ht = new Hashtable();
                        var tes = part.GetStringUserProperties(ref ht);
                        var tesst = "";
                        part.GetUserProperty("lvt_product_range", ref tesst);
                    }
                    else
                    {
                        items.Add(orderListItem);
                        break;
                    }

                    
                    
                    
                    if (string.IsNullOrEmpty(values))
                        continue;
                    items.Add(orderListItem);
                    break;
                }
                
            }
            // Fabricator parts are reduced to one per owning component, or one per part when there
            // is no owning component. For example, three listed parts from one component give a
            // single row, built from the first of them in list order.
            fabricatorParts = fabricatorParts.GroupBy(p => p.GetFatherComponent()?.Identifier.ID ?? p.Identifier.ID).Select(grp => grp.First()).ToList();
            foreach (var part in fabricatorParts)
            {
                // For fabricator rows, the fabricator name fills Brand and the part's own
                // "comment" user property fills Remarks.
                var orderListItem = new OrderListItem
                {
                    ArticleNumber = part.GetStringUserProperty("art_number"),
                    Product = part.GetStringUserProperty("PRODUCT_CODE"),
                    Brand = part.GetStringUserProperty("fabricator"),
                    Position = part.GetPartMark(),
                    Remarks = part.GetStringUserProperty("comment"),
                };
                items.Add(orderListItem);
            }
            return items;
        }

        public override void TabChanged(ViewState viewState, string uuid)
        {
            // Only refreshes the translation in StaticData. The view state and uuid are not used.
            StaticData.UITranslations = CurrentTranslation;
        }

        public override void OnTranslationChanged(ITranslation translation)
        {
            // When the panel exists, the new translation goes into the shared model's CadLink, the
            // panel is refreshed from StaticData.CustomDataModel, and the panel model's CadLink is
            // then pointed at this instance. The base handler runs in every case.
            if (ConfigurationViewAddition != null)
            {
                StaticData.CustomDataModel.CadLink.CurrentTranslation = translation;
                ConfigurationViewAddition.Update(StaticData.CustomDataModel);
                ConfigurationViewAddition.Model.CadLink = this;
            }
            base.OnTranslationChanged(translation);
        }

        /// <summary>
        /// Loads the product first, then restores the Tekla settings from the "TeklaAdded" GUI
        /// value written by Generate, Modify or GenerateMulti.
        /// </summary>
        public void SetViewConfiguration(ViewConfiguration configuration)
        {
            LoadProduct?.Invoke(configuration.ProductData);
            if (ConfigurationViewAddition == null)
            {
                // The panel has not been built yet; it takes StaticData.CustomDataModel when it is.
                var restored = configuration.ProductData.GuiValues != null && configuration.ProductData.GuiValues.TryGetValue("TeklaAdded", out var added)
                    ? JsonConvert.DeserializeObject<CustomTeklaContainerModel>(added.ToString()) : new CustomTeklaContainerModel();
                restored.CadLink = this;
                StaticData.CustomDataModel = restored;
                return;
            }
            // Without GUI values the panel is cleared and its model becomes the shared one, so the
            // next Generate stores the cleared settings.
            if (configuration.ProductData.GuiValues == null)
            {
                ConfigurationViewAddition.Clear();
                StaticData.CustomDataModel = ConfigurationViewAddition.Model;
                return;
            }
            // A configuration whose GUI values lack the TeklaAdded key leaves both the panel and
            // the shared model as they were.
            if (configuration.ProductData.GuiValues.ContainsKey("TeklaAdded"))
            {
                ConfigurationViewAddition.Clear();
                StaticData.CustomDataModel = ConfigurationViewAddition.Model;
                string value = configuration.ProductData.GuiValues["TeklaAdded"].ToString();
                CustomTeklaContainerModel storedModel =
                    JsonConvert.DeserializeObject<CustomTeklaContainerModel>(value);

                // The panel's existing model object is kept and only these eight fields are
                // overwritten. Any other field keeps the value it had after Clear.
                ConfigurationViewAddition.Model.Name = storedModel.Name;
                ConfigurationViewAddition.Model.InsertionMode = storedModel.InsertionMode;
                ConfigurationViewAddition.Model.Material = storedModel.Material;
                ConfigurationViewAddition.Model.PartPrefix = storedModel.PartPrefix;
                ConfigurationViewAddition.Model.PartNumber = storedModel.PartNumber;
                ConfigurationViewAddition.Model.AssemblyPrefix = storedModel.AssemblyPrefix;
                ConfigurationViewAddition.Model.AssemblyNumber = storedModel.AssemblyNumber;
                ConfigurationViewAddition.Model.Class = storedModel.Class;


                StaticData.CustomDataModel = ConfigurationViewAddition.Model;

            }
            

        }

        public override IEnumerable<UIElement> GetAdditionalGroups(string collection, string product)
        {
           

            // Each call builds a new panel from the current shared model and replaces the previous
            // reference. The collection and product arguments are not used.
            ConfigurationViewAddition = new ConfigurationViewAddition(StaticData.CustomDataModel);
            var controls = new List<UIElement>
            {
                ConfigurationViewAddition
            };
            return controls;
        }

        /// <summary>
        /// Places one component for a multi-product event. The steps follow Generate, but the
        /// component carries the multi plugin name, all generate events are registered in one call,
        /// and no hash attribute is set and no assembly merge is done.
        /// </summary>
        public override void GenerateMulti(MultiGenerateEvent multiGenerateEvent)
        {
            // The event is stored in StaticData before the task starts.
            StaticData.MultiGenerateEvent = multiGenerateEvent;
          
            new TaskFactory().StartNew(() =>
            {
                try
                {
                    Component component = new Component()
                    {
                        Number = -100000,
                        Name = "Meldator BIM MultiPlugin"
                    };

                    // For an LDS import, the main part's GUI values are left unchanged and the
                    // panel settings are not written into them.
                    if (!multiGenerateEvent.LDSImport)
                    {
                        CustomTeklaContainerModel customTeklaContainerModel = StaticData.CustomDataModel;
                        StaticData.MultiGenerateEvent.MainPartGenerateEvent.ViewConfiguration.ProductData.GuiValues["TeklaAdded"] = JsonConvert.SerializeObject(customTeklaContainerModel);
                    }
                    ArrayList points = new ArrayList();
                    ModelObject parentElement = null;
                    switch (StaticData.CustomDataModel.InsertionMode)
                    {

                        case InsertionMode.SinglePoint:
                            points = new global::Tekla.Structures.Model.UI.Picker().PickPoints(global::Tekla.Structures.Model.UI.Picker.PickPointEnum.PICK_ONE_POINT, "Click one point to place the product.");
                            break;
                        case InsertionMode.SinglePointTwo:
                            points = new global::Tekla.Structures.Model.UI.Picker().PickPoints(global::Tekla.Structures.Model.UI.Picker.PickPointEnum.PICK_POLYGON, "Click one or two points, to place the product.");
                            break;
                        case InsertionMode.SnapToElement:
                            parentElement = new global::Tekla.Structures.Model.UI.Picker().PickObject(global::Tekla.Structures.Model.UI.Picker.PickObjectEnum.PICK_ONE_PART, "Select the main element");
                            points = new global::Tekla.Structures.Model.UI.Picker().PickPoints(global::Tekla.Structures.Model.UI.Picker.PickPointEnum.PICK_POLYGON, "Click one or two points, to place the product.");
                            break;


                    }
                    ComponentInput componentInput = new ComponentInput();
                    Polygon polygon = new Polygon();
                    // Same two-point rule as in Generate: a single pick, or two picks at the same
                    // rounded spot, get a partner point 10 units along Y.
                    if (points.Count > 1)
                    {
                        Point point1 = new Point(Math.Round(((Point)points[0]).X), Math.Round(((Point)points[0]).Y), Math.Round(((Point)points[0]).Z));
                        Point point2 = new Point(Math.Round(((Point)points[1]).X), Math.Round(((Point)points[1]).Y), Math.Round(((Point)points[1]).Z));

                        if (point1 == point2)
                        {
                            Point point3 = new Point(points[0] as Point);
                            point3.Y += 10;
                            points[1] = point3;
                        }

                        polygon.Points = new ArrayList { points[0], points[1] };
                    }
                    else
                    {
                        Point point3 = new Point(points[0] as Point);
                        point3.Y += 10;
                        polygon.Points = new ArrayList { points[0], point3 };
                    }

                    componentInput.AddInputPolygon(polygon);
                    component.SetComponentInput(componentInput);

                    InstanceData instanceData = new InstanceData();
                    // Every generate event of the multi event is passed to InstanceData in one
                    // call, without a hash key from this method.
                    instanceData.AddInstances(multiGenerateEvent.GenerateEvents);

                    try
                    {
                        component.Insert();
                        
                    }
                    catch (Exception e)
                    {

                    }
                }
                catch (Exception e)
                {

                }
                // Unlike in Generate, the commit sits outside both try blocks, so it runs even
                // when picking or insertion threw.
                new global::Tekla.Structures.Model.Model().CommitChanges();
            });
           
           


        }
    }
}
