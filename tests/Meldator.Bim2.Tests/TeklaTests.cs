/*
 * Inserts products as Tekla model components and checks what the plug-ins build. Each
 * single-product test loads the sample product from ModelTests, sets its insertion point, and
 * wraps it in a GenerateEvent. It stores that event in InstanceData under a hash of its Bim model,
 * then inserts a plug-in Component that carries the key in its Typeverbinding attribute. The tests
 * then walk the component's children, the model's rebars, the assembly and the user properties.
 * StaticData is static state shared by all tests, which is why every test sets CustomDataModel
 * again before inserting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Meldator.Bim2.Common.Api.AttributeApi;
using Meldator.Bim2.Common.Api.AttributeApi.Data;
using Meldator.Bim2.Common.Api.TranslationApi;
using Meldator.Bim2.Common.CadLink;
using Meldator.Bim2.Common.CadLink.Configs;
using Meldator.Bim2.Common.Framework.MeldatorConverters;
using Meldator.Bim2.Common.Models.ProductModel;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;
using Meldator.Bim2.Common.SoftwareCommons;
using Meldator.Bim2.Common.Views.MainView.Services;
using Meldator.Bim2.Tekla.GeometryParser.GeometryCreation;
using Meldator.Bim2.Tekla.GeometryParser.GeometryCreation.Shapes;
using Meldator.Bim2.Tekla.Data;
using Meldator.Bim2.TeklaPlugin;
using Newtonsoft.Json;
using Tekla.Structures.Model;
using Xunit;
using GeometryParser = Meldator.Bim2.Common.GeometryParser.GeometryParser;
using Point = Tekla.Structures.Geometry3d.Point;
using BimPart = Meldator.Bim2.Common.Models.ProductModel.Bim.Part;

namespace Meldator.Bim2.Tests
{
    /// <summary>
    /// Inserting components in the Tekla stand-in, which runs the plug-ins as Tekla does.
    /// </summary>
    public class TeklaTests
    {
        /// <summary>
        /// Runs once before any test, so the plug-in types are loaded and the translations are set
        /// before the first insert.
        /// </summary>
        static TeklaTests()
        {
            // The plug-ins the stand-in looks for among the loaded assemblies.
            _ = typeof(MeldatorPlugin);
            _ = typeof(TS.MultiPlugin.Plugin.Plugin);
            // Only cad.tekla.subpart is translated, to "Subpart", the name the HIT test expects
            // for its second part.
            StaticData.UITranslations = new Translation("en-GB", JsonConvert.DeserializeObject<TranslationFile>(@"{""cad"":{""tekla"":{""subpart"":""Subpart""}}}"));
        }

        /// <summary>
        /// Builds the event with the product's General and Bim parts, five Tekla attributes keyed
        /// by TeklaAttribute, and a view configuration whose GuiValues hold height_mm = 300. The
        /// first test reads that configuration back from the component.
        /// </summary>
        private static GenerateEvent CreateEvent(Product product)
        {
            // The first test reads these values back as user properties: product_range on the
            // assembly, and the article number, reference, fabricator and USER_FIELD_1 on the
            // body.
            var attributes = new Dictionary<object, object>
            {
                [new TeklaAttribute { TabName = "Meldator", ParameterKey = "product_range", ParameterName = "Product range" }] = "MB",
                [new TeklaAttribute { TabName = "Meldator", ParameterKey = "article_number", ParameterName = "Product code" }] = "47C200",
                [new TeklaAttribute { TabName = "Meldator", ParameterKey = "reference", ParameterName = "Type" }] = product.General.Reference,
                [new TeklaAttribute { TabName = "Meldator", ParameterKey = "fabricator", ParameterName = "Fabricator name" }] = "Meldator",
                [new TeklaAttribute { TabName = "Tekla Common", ParameterKey = "USER_FIELD_1", ParameterName = "Remark" }] = "north"
            };
            return new GenerateEvent
            {
                General = product.General,
                Bim = product.Bim,
                Attributes = attributes,
                ViewConfiguration = new ViewConfiguration { ProductData = new LoadProductData { Product = "console", Reference = product.General.Reference, GuiValues = new Dictionary<string, object> { ["height_mm"] = 300L } } }
            };
        }

        /// <summary>
        /// Inserts the product as TeklaCadLink.Generate does: keyed by the hash of its Bim model.
        /// </summary>
        private static Component Insert(GenerateEvent generateEvent, Point start, Point end)
        {
            var wrapper = new GenerateEventWrapper(generateEvent);
            // The key comes from the serialized wrapper.Bim alone, so two events with identical
            // Bim models get the same key.
            var key = DataHashCreator.Create64CharHash(JsonConvert.SerializeObject(wrapper.Bim));
            new InstanceData().AddInstance(key, wrapper);
            // Number -100000 marks a plug-in component; the name selects which plug-in runs.
            var component = new Component { Number = -100000, Name = "Meldator BIM Plugin" };
            var input = new ComponentInput();
            // The two picked points form the input polygon, and their direction is the run
            // direction the tests check.
            input.AddInputPolygon(new Polygon { Points = new ArrayList { start, end } });
            component.SetComponentInput(input);
            component.SetAttribute("Typeverbinding", key);
            // Asserting on Insert stops the test before any child checks if the component was not
            // created.
            Assert.True(component.Insert());
            return component;
        }

        /// <summary>
        /// Drains the GetChildren enumerator into a list so the children can be filtered and
        /// counted several times.
        /// </summary>
        private static List<ModelObject> Children(ModelObject modelObject)
        {
            var children = new List<ModelObject>();
            var enumerator = modelObject.GetChildren();
            while (enumerator.MoveNext())
            {
                children.Add(enumerator.Current);
            }
            return children;
        }

        /// <summary>
        /// The value starts empty and GetUserProperty fills it by ref.
        /// </summary>
        private static string Property(ModelObject modelObject, string name)
        {
            var value = string.Empty;
            modelObject.GetUserProperty(name, ref value);
            return value;
        }

        [Fact]
        public void InsertingAComponent_RunsThePlugin_BuildsPartsRebarsAssemblyAndAttributes()
        {
            // These prefixes and start numbers come back below as assembly MB/100 and part mark
            // K10.
            StaticData.CustomDataModel = new CustomTeklaContainerModel { AssemblyPrefix = "MB", AssemblyNumber = 100, PartPrefix = "K", PartNumber = 10 };
            var product = ModelTests.LoadProduct();
            // The insertion point is the corner at maximum Z, minimum Y and maximum X of the
            // product's box.
            product.Bim.InsertionPoint.SetInsertionPoint(new[] { "z_max", "y_min", "x_max" });

            // Picked along +Y, 1000 mm from (1000, 2000, 0) to (1000, 3000, 0).
            var component = Insert(CreateEvent(product), new Point(1000, 2000, 0), new Point(1000, 3000, 0));

            var children = Children(component);
            // Exactly one beam must be named after the product reference.
            var body = Assert.Single(children.OfType<Beam>(), x => x.Name == "MB-C200");
            Assert.Equal("300*200", body.Profile.ProfileString);
            // The top of the box's right edge lies on the picked point: the beam runs along the
            // picked direction on the top face, its axis in the middle of the box.
            Assert.Equal(new Point(900, 2000, 0), body.StartPoint);
            Assert.Equal(new Point(900, 3000, 0), body.EndPoint);
            Assert.Single(children.OfType<ContourPlate>());
            // The revolved bolt comes out as one brep whose profile name starts with
            // MeldatorShape_.
            Assert.StartsWith("MeldatorShape_", Assert.Single(children.OfType<Brep>()).Profile.ProfileString);
            var bars = children.OfType<PolyBeam>().ToList();
            Assert.Equal(2, bars.Count);
            Assert.All(bars, x => Assert.Equal("D12", x.Profile.ProfileString));
            // Contour is cast to ICollection to count its points; the first bar has three.
            Assert.Equal(3, ((ICollection)bars[0].Contour).Count);
            // Rebars are gathered by scanning every model object and keeping those whose father
            // component is this one.
            var model = new Model().GetModelObjectSelector();
            var rebars = new List<SingleRebar>();
            while (model.MoveNext())
            {
                if (model.Current is SingleRebar rebar && rebar.GetFatherComponent() == component) rebars.Add(rebar);
            }
            var stirrup = Assert.Single(rebars);
            Assert.True(stirrup.Polygon.Points.Count >= 3);
            // The single stirrup hangs on a part rather than directly on the component.
            Assert.IsAssignableFrom<Part>(stirrup.Father);

            var assembly = body.GetAssembly();
            Assert.Equal(("MB", 100), (assembly.AssemblyNumber.Prefix, assembly.AssemblyNumber.StartNumber));
            // Append<Part> puts the body into the same part-mark check as the two bars.
            Assert.All(bars.Append<Part>(body), x => Assert.Equal("K10", x.GetPartMark()));
            // Body, plate, bolt, and the two bars with their anchor heads.
            Assert.Equal(7, assembly.GetParts().Count);
            // The product range is checked on the assembly; the other attributes are checked on
            // the body.
            Assert.Equal("MB", Property(assembly, "lvt_product_range"));
            Assert.Equal("47C200", Property(body, "art_number"));
            Assert.Equal("MB-C200", Property(body, "PRODUCT_CODE"));
            Assert.Equal("Meldator", Property(body, "fabricator"));
            Assert.Equal("north", Property(body, "USER_FIELD_1"));

            var viewConfiguration = string.Empty;
            // The view configuration is stored on the component as a JSON string property; after a
            // round trip, height_mm reads as long 300.
            Assert.True(component.GetDynamicStringProperty("lvt_ViewConfiguration", ref viewConfiguration));
            Assert.Equal(300L, JsonConvert.DeserializeObject<ViewConfiguration>(viewConfiguration).ProductData.GuiValues["height_mm"]);

            var upsideDown = ModelTests.LoadProduct();
            upsideDown.Bim.InsertionPoint.SetInsertionPoint(new[] { "z_max", "y_min", "x_max" });
            // Same corner as before, now turned 180 degrees.
            upsideDown.Bim.InsertionPoint.RotationAngle = 180;
            var turned = Children(Insert(CreateEvent(upsideDown), new Point(1000, 2000, 0), new Point(1000, 3000, 0))).OfType<Beam>().Single(x => x.Name == "MB-C200");
            // Turned about the picked direction around the product's insertion point.
            Assert.Equal(new Point(900, 2000, -600), turned.StartPoint);
            // A 180-degree insertion angle shows up as RotationOffset -180.
            Assert.Equal(-180, turned.Position.RotationOffset);

            // Modify runs the plug-in again, and the unchanged child count shows that the parts
            // are rebuilt, not added.
            Assert.True(component.Modify());
            Assert.Equal(children.Count, Children(component).Count);
            // Deleting the component removes all its children.
            component.Delete();
            Assert.Empty(Children(component));
        }

        /// <summary>
        /// Inserts along +Y from the origin for 1000 mm and returns the beam with the given name;
        /// the panel-name test passes its own name.
        /// </summary>
        private static Beam InsertConsole(GenerateEvent generateEvent, string name = "MB-C200") =>
            Children(Insert(generateEvent, new Point(0, 0, 0), new Point(0, 1000, 0))).OfType<Beam>().Single(x => x.Name == name);

        [Fact]
        public void ManualOffset_MovesTheInsertedParts()
        {
            StaticData.CustomDataModel = new CustomTeklaContainerModel();
            Point Start(Point3D manualOffset)
            {
                var product = ModelTests.LoadProduct();
                // Each call loads a fresh product, so the two inserts differ only in ManualOffset.
                product.Bim.InsertionPoint.SetDefaultInsertionPoint();
                product.Bim.InsertionPoint.ManualOffset = manualOffset;
                return InsertConsole(CreateEvent(product)).StartPoint;
            }
            var plain = Start(null);
            // ManualOffset is in metres: (0.1, 0, 0.05) moves the start by 100 mm in X and 50 mm
            // in Z against the insert with no offset.
            Assert.Equal(new Point(plain.X + 100, plain.Y, plain.Z + 50), Start(new Point3D(0.1, 0, 0.05)));
        }

        [Fact]
        public void PanelNameMaterialAndClass_TakeThePlaceOfTheProductsOwn()
        {
            StaticData.CustomDataModel = new CustomTeklaContainerModel();
            // A HIT product: only its insulation is the main part, and its rules end with it.
            var hit = ModelTests.LoadProduct();
            hit.Bim.InsertionPoint.SetDefaultInsertionPoint();
            // Setting level_4 to "HIT" marks the product as a HIT product.
            hit.General.Hierarchy["level_4"] = "HIT";
            // Both parts are copies of the body: insulation keeps the reference as its name, and
            // direction_arrow becomes "Subpart".
            hit.Bim.Parts = new Dictionary<string, BimPart.Component> { ["insulation"] = hit.Bim.Parts["body"], ["direction_arrow"] = ModelTests.LoadProduct().Bim.Parts["body"] };
            var hitBeams = Children(Insert(CreateEvent(hit), new Point(0, 0, 0), new Point(0, 1000, 0))).OfType<Beam>();
            Assert.Equal(new[] { "MB-C200", "Subpart" }, hitBeams.Select(x => x.Name).OrderBy(x => x));

            var product = ModelTests.LoadProduct();
            product.Bim.InsertionPoint.SetDefaultInsertionPoint();
            var generateEvent = CreateEvent(product);
            // A PartPrefix attribute keyed only by ParameterKey makes the part marks of the body
            // and the brep start with Q.
            generateEvent.Attributes[new TeklaAttribute { ParameterKey = "PartPrefix" }] = "Q";
            var ownParts = Children(Insert(generateEvent, new Point(0, 0, 0), new Point(0, 1000, 0)));
            var own = ownParts.OfType<Beam>().Single(x => x.Name == "MB-C200");
            // With no panel values set, the body keeps the product's own material and class.
            Assert.Equal(("Misc_Undefined", "9999"), (own.Material.MaterialString, own.Class));
            Assert.All(new Part[] { own, ownParts.OfType<Brep>().Single() }, x => Assert.StartsWith("Q", x.GetPartMark()));

            // The panel name, material and class replace the body's own; Class 3 reads back as the
            // string "3".
            StaticData.CustomDataModel = new CustomTeklaContainerModel { Name = "North console", Material = "S355J2", Class = 3 };
            var panel = InsertConsole(CreateEvent(product), "North console");
            Assert.Equal(("S355J2", "3"), (panel.Material.MaterialString, panel.Class));
        }

        [Fact]
        public void RevolveProfiles_EdgeMidpointsAndArcs_GiveRingsAtTheirCorners()
        {
            StaticData.CustomDataModel = new CustomTeklaContainerModel();
            var product = ModelTests.LoadProduct();
            product.Bim.InsertionPoint.SetDefaultInsertionPoint();
            // A profile point in the middle of an edge.
            var bolt = (BimPart.Revolve)product.Bim.Parts["bolt"];
            // Index 2 adds a point partway along an edge, and the insert must still give exactly
            // one brep.
            bolt.Profile.Insert(2, new BimPart.ProfilePoint { X = 0.01, Y = 0, Z = 0.05 });

            Assert.Single(Children(Insert(CreateEvent(product), new Point(1000, 2000, 0), new Point(1000, 3000, 0))).OfType<Brep>());

            // An arc's end point gets a ring; its centre gets none.
            var converter = new RevolveProfileConverter();
            // Tessellates straight into converter.Vertices with the converter's own segment count.
            converter.TesselateProfile(new List<BimPart.ProfilePoint>
            {
                new BimPart.ProfilePoint { X = 0, Y = 0, Z = 0 }, new BimPart.ProfilePoint { X = 0.01, Y = 0, Z = 0 }, new BimPart.ProfilePoint { X = 0.02, Y = 0, Z = 0.01 },
                new BimPart.ProfilePoint(new Point3D(0.01, 0, 0.01), BimPart.ProfilePoint.ProfilePointType.Arc_center_point),
                new BimPart.ProfilePoint { X = 0.02, Y = 0, Z = 0.05 }, new BimPart.ProfilePoint { X = 0, Y = 0, Z = 0.05 }
            }, RevolveProfileConverter.SEGMENTS_COUNT);
            // Ring looks for any vertex at the given distance from the Z axis and the given
            // height, within 0.01. The metre profile point (0.02, 0.01) becomes radius 20 at z 10
            // in these units.
            bool Ring(double radius, double z) => converter.Vertices.Any(v => Math.Abs(Math.Sqrt(v.X * v.X + v.Y * v.Y) - radius) < 0.01 && Math.Abs(v.Z - z) < 0.01);
            Assert.True(Ring(20, 10));
            // The arc centre (0.01, 0.01) must not produce a ring at radius 10, z 10.
            Assert.False(Ring(10, 10));
        }

        [Fact]
        public void AssemblyAttributes_FromTheDataPackage_InMillimetres()
        {
            StaticData.CustomDataModel = new CustomTeklaContainerModel();
            var product = ModelTests.LoadProduct();
            product.Bim.InsertionPoint.SetDefaultInsertionPoint();
            // The double 200.0 must come back as the string "200", with no decimal part.
            product.General.Attributes["height"] = 200.0;
            // Attribute sets for "console" are read from the local data package in de-DE, and
            // .Result blocks on the async call.
            var sets = new AttributeClient("console", TestFiles.Repository("data", "package", "attributes"), "de-DE", "de-DE", StaticData.UITranslations,
                new SoftwareKeys { PluginVersion = "2.0.0", SoftwareType = SoftwareType.Tekla }).GetAttributes(product, new Dictionary<string, object>(), null).Result;
            var generateEvent = CreateEvent(product);
            // The event's hand-built attributes are replaced by those converted from the sets for
            // Tekla.
            generateEvent.Attributes = GeometryParser.GetSoftwareAttributes(sets, SoftwareType.Tekla);

            Assert.Equal("200", Property(InsertConsole(generateEvent).GetAssembly(), "lvt_height"));
        }

        [Fact]
        public void PickedAlongX_TheProductRunsFromThePickedPointAlongX()
        {
            StaticData.CustomDataModel = new CustomTeklaContainerModel();
            var product = ModelTests.LoadProduct();
            product.Bim.InsertionPoint.SetDefaultInsertionPoint();
            // Picked along +X: the start lands at X -100 and the end at X 900, which is 1000 mm
            // along X with Y staying 0.
            var body = Children(Insert(CreateEvent(product), new Point(0, 0, 0), new Point(1000, 0, 0))).OfType<Beam>().Single(x => x.Name == "MB-C200");
            // The insertion point's offset (0.1 m along X) is taken off in global axes, as along Y.
            Assert.Equal((-100.0, 0.0, 900.0, 0.0), (Math.Round(body.StartPoint.X), Math.Round(body.StartPoint.Y), Math.Round(body.EndPoint.X), Math.Round(body.EndPoint.Y)));
        }

        /// <summary>
        /// Configures the balcony and inserts it as TeklaCadLink.GenerateMulti does; the multi component.
        /// </summary>
        private static Component InsertBalcony(Point start, Point end, Action<Product> choose)
        {
            StaticData.CustomDataModel = new CustomTeklaContainerModel();
            // Fetches MP-B2 from the testing configuration API and blocks with .Result.
            var balcony = new MultiPartSelectorService("console", "ec2", "de-DE", AppEnvironment.Testing).GetProduct("MP-B2").Result;
            balcony.Bim.InsertionPoint.SetDefaultInsertionPoint();
            // Lets each test change the rotation or manual offset before the product is parsed.
            choose(balcony);
            // The event factory skips attribute lookup and wraps every product with CreateEvent.
            var parser = new GeometryParser((product, key, software, gui, useAttributes) => System.Threading.Tasks.Task.FromResult(CreateEvent(product)));
            parser.SetSoftwareType(SoftwareType.Tekla);
            MultiGenerateEvent multiEvent = null;
            var raised = new System.Threading.ManualResetEventSlim();
            // The handler keeps the event and sets the signal, and the test waits up to ten
            // seconds for it.
            parser.GenerateMultiPart += x => { multiEvent = x; raised.Set(); };
            parser.SetProduct(balcony, null, Array.Empty<AttributeSet>(), new ViewConfiguration { ProductData = new LoadProductData { GuiValues = new Dictionary<string, object>() } });
            Assert.True(raised.Wait(TimeSpan.FromSeconds(10)));

            // The multi plug-in's event goes into StaticData, and every product's event goes into
            // InstanceData before the insert.
            StaticData.MultiGenerateEvent = multiEvent;
            new InstanceData().AddInstances(multiEvent.GenerateEvents);
            // Same plug-in number as a single product; the name selects the multi plug-in.
            var multi = new Component { Number = -100000, Name = "Meldator BIM MultiPlugin" };
            var input = new ComponentInput();
            input.AddInputPolygon(new Polygon { Points = new ArrayList { start, end } });
            multi.SetComponentInput(input);
            Assert.True(multi.Insert());
            return multi;
        }

        /// <summary>
        /// The body of each product of a multi component, in the balcony's order.
        /// </summary>
        private static List<Beam> Bodies(Component multi)
        {
            // Every child component of the multi component must be a single-product plug-in.
            var products = Children(multi).OfType<Component>().ToList();
            Assert.All(products, x => Assert.Equal("Meldator BIM Plugin", x.Name));
            // In each product, the body is the one beam whose name starts with MB-C.
            return products.Select(x => Children(x).OfType<Beam>().Single(b => b.Name.StartsWith("MB-C"))).ToList();
        }

        [Fact]
        public void ConfiguredMultiPartProduct_InsertsOneComponentPerProduct_AtItsOrigin()
        {
            var starts = Bodies(InsertBalcony(new Point(0, 0, 0), new Point(0, 1000, 0), x => { })).Select(x => x.StartPoint.Y);
            // The two products lie end to end along Y, starting at 0 and 1000.
            Assert.Equal(new[] { 0.0, 1000.0 }, starts);
        }

        [Fact]
        public void ConfiguredMultiPartProduct_PickedAlongX_LiesAlongX()
        {
            var bodies = Bodies(InsertBalcony(new Point(0, 0, 0), new Point(1000, 0, 0), x => { }));
            // Along X, the first body runs from 0 to 1000 and the second from 1000 to 2000, with Y
            // at 0.
            Assert.Equal(new[] { (0.0, 0.0, 1000.0), (1000.0, 0.0, 2000.0) },
                bodies.Select(x => (Math.Round(x.StartPoint.X), Math.Round(x.StartPoint.Y), Math.Round(x.EndPoint.X))));
        }

        [Fact]
        public void SharedRotationAndManualOffset_MoveAndTurnTheGroup()
        {
            // An unturned insert, kept for comparison.
            var plain = Bodies(InsertBalcony(new Point(0, 0, 0), new Point(0, 1000, 0), x => { }));
            var multi = InsertBalcony(new Point(0, 0, 0), new Point(0, 1000, 0), x =>
            {
                x.Bim.InsertionPoint.RotationAngle = 180;
                x.Bim.InsertionPoint.ManualOffset = new Point3D(0.5, 0, 0);
            });
            var turned = Bodies(multi);
            Assert.All(turned, x => Assert.Equal(-180, x.Position.RotationOffset));
            // A ManualOffset of 0.5 m in X moves every start by 500 mm.
            Assert.Equal(plain.Select(x => x.StartPoint.X + 500), turned.Select(x => x.StartPoint.X));
            // Each product turned about its own insertion point, as a single product is.
            Assert.Equal(new[] { (200.0, -200.0), (0.0, -600.0) }, plain.Zip(turned, (a, b) => (a.StartPoint.Z, Math.Round(b.StartPoint.Z))));
            // Run again, as Tekla does when the points move: each product is found and rebuilt in place.
            Assert.True(multi.Modify());
            // The start and end points after Modify match those before it.
            Assert.Equal(turned.Select(x => (x.StartPoint, x.EndPoint)), Bodies(multi).Select(x => (x.StartPoint, x.EndPoint)));
        }
    }
}
