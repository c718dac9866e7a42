/*
 * Tests the product pipeline: the product JSON converters, log functions, bend codes, attribute
 * collection, the geometry parser's events, the conversion of a hit item into a product, parsing
 * of a multi-part design file, and the Excel list exporters. Most tests start from LoadProduct,
 * which deserializes the shared product.json fixture anew on each call. Tests can therefore change
 * a product, such as removing its brand or adding sub-products, without touching other tests. Each
 * test checks results that come out of the whole chain and also the exception thrown for bad
 * input.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Meldator.Bim.Common.Api.MultipartApi;
using Meldator.Bim.Common.Functions.LogFunctions;
using Meldator.Bim2.Common.Api.AttributeApi;
using Meldator.Bim2.Common.Api.AttributeApi.Data;
using Meldator.Bim2.Common.Api.ExcelExportApi;
using Meldator.Bim2.Common.Api.ExcelExportApi.Exceptions;
using Meldator.Bim2.Common.Api.HitSelectorApi.Converter;
using Meldator.Bim2.Common.Api.HitSelectorApi.Data;
using Meldator.Bim2.Common.Api.TranslationApi;
using Meldator.Bim2.Common.CadLink;
using Meldator.Bim2.Common.CadLink.Configs;
using Meldator.Bim2.Common.Framework.MeldatorConverters;
using Meldator.Bim2.Common.GeometryParser;
using Meldator.Bim2.Common.Models.GenericUiModel.Log;
using Meldator.Bim2.Common.Models.ProductModel;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Part;
using Meldator.Bim2.Common.Models.ProductModel.Converters.Bim;
using Meldator.Bim2.Common.SoftwareCommons;
using Newtonsoft.Json;
using Xunit;

namespace Meldator.Bim2.Tests
{
    public class ModelTests
    {
        /// <summary>
        /// Deserializes on every call, so callers get independent objects. The GeometryParser test
        /// relies on this when it edits main, sub and withoutBrand separately.
        /// </summary>
        internal static Product LoadProduct() => JsonConvert.DeserializeObject<Product>(TestFiles.Data("product.json"));

        [Fact]
        public void Product_DeserializedThroughComponentConverter_SurvivesRoundTrip()
        {
            var product = LoadProduct();
            // Each entry of Parts comes back as its concrete part type, including a rebar's nested
            // anchor head.
            Assert.IsType<Cuboid>(product.Bim.Parts["body"]);
            Assert.IsType<Extrusion>(product.Bim.Parts["plate"]);
            Assert.IsType<Revolve>(product.Bim.Parts["bolt"]);
            var rebar = Assert.IsType<Rebar>(product.Bim.Parts["rebar"]);
            Assert.True(rebar.IsAnchorHeadPositionEnd);
            Assert.IsType<Cuboid>(rebar.AnchorHead);
            Assert.Equal(2, rebar.Origins.Count());
            // Geometry is indexed by a path of keys. "Anchors" finds the fixture's key whatever
            // its case, and the count comes back as long because Json.NET reads JSON integers as
            // Int64. A path that does not exist throws KeyNotFoundException rather than returning
            // null.
            Assert.Equal(2L, product.General.Geometry[new[] { "Anchors", "count" }]);
            Assert.Throws<KeyNotFoundException>(() => product.General.Geometry[new[] { "anchors", "length" }]);

            // Serializing and deserializing again keeps the part keys, the rebar origins, the
            // geometry lookup and the insertion box.
            var copy = JsonConvert.DeserializeObject<Product>(JsonConvert.SerializeObject(product));
            Assert.Equal(product.Bim.Parts.Keys, copy.Bim.Parts.Keys);
            Assert.Equal(0.2, ((Rebar)copy.Bim.Parts["rebar"]).Origins.Last().Y);
            Assert.Equal(2L, copy.General.Geometry[new[] { "anchors", "count" }]);
            Assert.Equal(1.0, copy.Bim.InsertionPoint.InsertionBox.MaxPoint.Y);
            // A part with only a min_point cannot be resolved to a part type, and the converter
            // refuses it with DataMisalignedException.
            Assert.Throws<DataMisalignedException>(() => JsonConvert.DeserializeObject<Product>(@"{""bim"":{""parts"":{""x"":{""min_point"":{}}}}}"));
        }

        [Fact]
        public void LogFunctions_AddAndRemoveParts_WhenTheirConditionsHold()
        {
            // The first function removes plate because with_plate is false. The second applies
            // only to Tekla and adds rebar to Medium. The third applies only to Revit, so it is
            // skipped here and bolt stays in High.
            var functions = JsonConvert.DeserializeObject<List<LogFunction>>(@"[
                {""conditions"":[{""key"":""with_plate"",""value"":false}],
                 ""actions"":[{""bim_part"":[""plate""],""operation"":""remove"",""log"":[""High"",""Medium""]}]},
                {""cad"":[""Tekla""],""conditions"":[{""key"":""with_rebar"",""value"":true}],
                 ""actions"":[{""bim_part"":[""rebar""],""operation"":""add"",""log"":[""Medium""]}]},
                {""cad"":[""Revit""],""actions"":[{""bim_part"":[""bolt""],""operation"":""remove"",""log"":[""High""]}]}]");
            var gui = new Dictionary<string, object> { ["with_plate"] = false, ["with_rebar"] = true };

            var product = new LogFunctionHelper(functions, SoftwareType.Tekla).Evaluate(LoadProduct(), gui);

            // plate is in none of the three levels, which shows that the remove reached every
            // level the action names.
            Assert.Equal(new[] { "body", "bolt", "rebar", "stirrup" }, product.Bim.Log.High);
            Assert.Equal(new[] { "body", "rebar" }, product.Bim.Log.Medium);
            Assert.Equal(new[] { "body" }, product.Bim.Log.Low);

            // features[1] is the second function, the Tekla one, so its connected part is rebar.
            var features = new LogFunctionHelper(functions, SoftwareType.Tekla).GetAllActions(product, gui);
            Assert.Equal(new[] { "rebar" }, features[1].ConnectedBimParts);
            Assert.Throws<ArgumentNullException>(() => new LogFunctionHelper(null, SoftwareType.Tekla));
        }

        [Fact]
        public void BendCode_ParsedIntoStraightsAndBends()
        {
            var converter = new BendCodeConverter();
            // Worked through: 12d gives a 0.012 m diameter, and the radius is 48/2 + 12 = 36 mm.
            // 300l trimmed by 36 gives 264 mm, and 200l trimmed by 36 gives 164 mm. 90w gives a
            // bend of π/2.
            Assert.True(converter.ProcessBendCode("12d 48s 300l 90w 200l"));
            Assert.Equal(0.012, converter.Diameter, 9);
            var straights = converter.RebarSegments.Where(x => x.Type == RebarSegmentType.Straight).Select(x => x.Length).ToList();
            // Each straight is trimmed at the 90 degree bend by its radius (48/2 + 12 mm).
            Assert.Equal(new[] { 0.264, 0.164 }, straights.Take(2).Select(x => Math.Round(x, 9)));
            Assert.Contains(converter.RebarSegments, x => x.Type == RebarSegmentType.Bent && Math.Abs(x.DeltaAngle - Math.PI / 2) < 1e-9);

            var twisted = new BendCodeConverter();
            // With no s token, the straights keep their full lengths of 0.30 and 0.20 m around the
            // b bends.
            Assert.True(twisted.ProcessBendCode("12d 300l 45b 200l 30b"));
            Assert.Equal(new[] { 0.30, 0.20 }, twisted.RebarSegments.Where(x => x.Type == RebarSegmentType.Straight).Select(x => Math.Round(x.Length, 2)).Take(2));

            // A length without its unit letter makes ProcessBendCode return false rather than
            // throw.
            Assert.False(new BendCodeConverter().ProcessBendCode("12d 300"));
        }

        [Fact]
        public void Attributes_CollectedFromAttributeFiles_ForTeklaInTheirUnits()
        {
            using var files = new TestFiles();
            // These map engineering DB paths, GUI keys and a translation path to Tekla parameter
            // keys, some with a unit. lvt_unknown names a product attribute that the fixture
            // lacks, so it is left out below.
            files.Write("common.json", @"{""version"":1,
                ""engineeringDB"":{
                    ""general.attributes.supplier"":{""tekla"":[{""tabName"":""Meldator"",""parameterName"":""Supplier"",""parameterKey"":""lvt_supplier"",""type"":""string""}]},
                    ""general.attributes.width"":{""tekla"":[{""parameterKey"":""lvt_width"",""unit"":""m"",""type"":""double""}]},
                    ""general.approvals_and_certifications"":{""tekla"":[{""parameterKey"":""lvt_approvals"",""type"":""string""}]},
                    ""bim.classification.uniclass"":{""tekla"":[{""parameterKey"":""lvt_uniclass"",""type"":""string""}]},
                    ""general.geometry.anchors.count"":{""tekla"":[{""parameterKey"":""lvt_anchors"",""type"":""integer""}]},
                    ""general.attributes.unknown"":{""tekla"":[{""parameterKey"":""lvt_unknown"",""type"":""string""}]}},
                ""gui"":{""height"":{""tekla"":[{""parameterKey"":""lvt_height"",""unit"":""mm"",""type"":""double""}]}},
                ""translations"":{""products.[SelectedProduct].type_name.[SelectedType]"":{""tekla"":[{""parameterKey"":""lvt_name"",""type"":""string""}]}}}");
            // The product-specific file lists the country each entry is for. The DE entry is kept
            // for this client and the NL one is dropped, as lvt_reference and lvt_type show.
            files.Write("console.console.common.json", @"{""version"":1,""engineeringDB"":{
                    ""general.reference"":{""tekla"":[{""parameterKey"":""lvt_reference"",""type"":""string""}],""countries"":[""DE""]},
                    ""general.type"":{""tekla"":[{""parameterKey"":""lvt_type"",""type"":""string""}],""countries"":[""NL""]}}}");
            // A file named for another product contributes nothing, so lvt_other is absent below.
            files.Write("other.common.json", @"{""version"":1,""engineeringDB"":{""general.sub_type"":{""tekla"":[{""parameterKey"":""lvt_other""}]}}}");
            var translation = new Translation("de-DE", JsonConvert.DeserializeObject<TranslationFile>(
                @"{""products"":{""console"":{""type_name"":{""console"":""Konsole""}}}}"));

            var keys = new SoftwareKeys { PluginVersion = "2.1.0", SoftwareType = SoftwareType.Tekla };
            var client = new AttributeClient("console", files.Path, "de-DE", "de", translation, keys);
            // The GUI height of 250.0 is given against the mm unit and arrives unchanged. The
            // width comes from the product as 0.2 in metres.
            var sets = client.GetAttributes(LoadProduct(), new Dictionary<string, object> { ["height"] = 250.0 }, null).Result;

            var tekla = GeometryParser.GetSoftwareAttributes(sets, SoftwareType.Tekla)
                .ToDictionary(x => ((TeklaAttribute)x.Key).ParameterKey, x => x.Value);
            Assert.Equal("Meldator", tekla["lvt_supplier"]);
            Assert.Equal(0.2, (double)tekla["lvt_width"], 9);
            Assert.Equal(250.0, tekla["lvt_height"]);
            // Several approvals are joined into one string with ", ".
            Assert.Equal("Z-15.7-1, ETA-1, EPD", tekla["lvt_approvals"]);
            Assert.Equal("Pr_20_29", tekla["lvt_uniclass"]);
            Assert.Equal(2, tekla["lvt_anchors"]);
            // The placeholders [SelectedProduct] and [SelectedType] are filled with the product
            // key. That gives products.console.type_name.console, which the translation turns into
            // "Konsole".
            Assert.Equal("Konsole", tekla["lvt_name"]);
            Assert.Equal("MB-C200", tekla["lvt_reference"]);
            Assert.False(tekla.ContainsKey("lvt_type"));
            Assert.False(tekla.ContainsKey("lvt_unknown"));
            Assert.False(tekla.ContainsKey("lvt_other"));
            // A software type with no attribute mapping is refused rather than giving an empty
            // result.
            Assert.Throws<UnsupportedSoftwareTypeException>(() => GeometryParser.GetSoftwareAttributes(sets, SoftwareType.None));

            // A customer file ranks by the dots of its name, not of its folder's: the product's
            // own file still comes first.
            files.Write("customer.v1.2/customer_attributes.json", "{}");
            // customer_attributes.json is written empty beside this folder. The customer's common
            // file lies deeper, under acme/Attributes.
            files.Write("customer.v1.2/acme/Attributes/common.customer.json", @"{""version"":1,""engineeringDB"":{
                    ""general.reference"":{""tekla"":[{""parameterKey"":""lvt_customer_reference"",""type"":""string""}]}}}");
            var withCustomer = new AttributeClient("console", files.Path, "de-DE", "de", translation, keys, Path.Combine(files.Path, "customer.v1.2"))
                .GetAttributes(LoadProduct(), new Dictionary<string, object>(), null).Result;
            var customerTekla = GeometryParser.GetSoftwareAttributes(withCustomer, SoftwareType.Tekla).Keys.Select(x => ((TeklaAttribute)x).ParameterKey);
            Assert.Contains("lvt_reference", customerTekla);
            Assert.DoesNotContain("lvt_customer_reference", customerTekla);

            // Numbers keep their value under a culture with a decimal comma.
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                Assert.Equal(1.5, AttributeType.DOUBLE.ToType(1.5));
                // 2.7 becomes 2, so the fraction is dropped, not rounded.
                Assert.Equal(2, AttributeType.INTEGER.ToType(2.7));
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void GeometryParser_RaisesGenerateModifyAndMultiPart_AndRefusesProductsWithoutSupplierOrBrand()
        {
            var viewConfiguration = new ViewConfiguration { ProductData = new LoadProductData { GuiValues = new Dictionary<string, object> { ["height"] = 1 } } };
            // The value 1200.0 comes out of Generate as 120.0 for this cm attribute.
            var attributes = new[] { new AttributeSet { Tekla = new[] { new TeklaAttribute { ParameterKey = "lvt_length", UnitStr = "cm" } }, Value = 1200.0 } };
            var requested = new List<(string, string)>();
            // The lookup stands in for loading a sub-product. It throws for the key "broken" and
            // otherwise records each reference and key that the parser asks for.
            var parser = new GeometryParser((product, key, software, gui, useAttributes) =>
            {
                if (key == "broken")
                {
                    throw new KeyNotFoundException("no entry point for " + key);
                }
                requested.Add((product.General.Reference, key));
                return System.Threading.Tasks.Task.FromResult(new GenerateEvent { General = product.General });
            });
            parser.SetSoftwareType(SoftwareType.Tekla);
            GenerateEvent generated = null, modified = null;
            MultiGenerateEvent multi = null;
            // GenerateMultiPart is awaited for up to ten seconds, while Generate and Modify are
            // checked as soon as SetProduct returns.
            var multiRaised = new System.Threading.ManualResetEventSlim();
            parser.Generate += x => generated = x;
            parser.Modify += x => modified = x;
            parser.GenerateMultiPart += x => { multi = x; multiRaised.Set(); };

            parser.SetProduct(LoadProduct(), null, attributes, viewConfiguration);
            Assert.Equal("MB-C200", generated.General.Reference);
            Assert.Equal(120.0, generated.Attributes.Single().Value);
            Assert.Null(modified);

            // With modify set, the parser raises Modify, which carries the same ViewConfiguration
            // it was given.
            parser.SetProduct(LoadProduct(), null, attributes, viewConfiguration, modify: true);
            Assert.Same(viewConfiguration, modified.ViewConfiguration);

            var main = LoadProduct();
            var sub = LoadProduct();
            sub.General.Reference = "MB-SUB";
            sub.ProductKey = "sub";
            main.Products.Add(sub);
            generated = null;
            // With a sub-product present, only GenerateMultiPart is raised, so generated stays
            // null. The lookup is called once, for the sub-product's key. The multi event keeps
            // the main product's reference.
            parser.SetProduct(main, null, attributes, viewConfiguration);
            Assert.True(multiRaised.Wait(TimeSpan.FromSeconds(10)));
            Assert.Null(generated);
            Assert.Equal(("MB-SUB", "sub"), requested.Single());
            Assert.Equal("MB-SUB", multi.GenerateEvents.Single().General.Reference);
            Assert.Equal("MB-C200", multi.Reference);

            // A sub-part that cannot be looked up fails the placement for the caller.
            sub.ProductKey = "broken";
            multi = null;
            // The exception reaches the caller, and no multi event is raised.
            Assert.ThrowsAny<Exception>(() => parser.SetProduct(main, null, attributes, viewConfiguration));
            Assert.Null(multi);

            var withoutBrand = LoadProduct();
            withoutBrand.General.Attributes.Remove("brand");
            // A product without a brand is refused before any event is raised, with this exact
            // message.
            var refused = Assert.Throws<PedroException>(() => parser.SetProduct(withoutBrand, null, attributes, viewConfiguration));
            Assert.Equal("brand is missing in product.General.Attributes", refused.Message);
        }

        [Fact]
        public void HitItem_ConvertedToProduct_WithDefaultInsertionPoint()
        {
            // The item gives sizes in millimetres, offsets as strings and gamma in degrees.
            var item = JsonConvert.DeserializeObject<FullHitItem>(@"{""reference"":""R1"",""type"":""fk-standard"",""brand"":""HIT"",""supplier"":""Meldator"",
                ""height_mm"":200,""thickness_mm"":80,""length_mm"":1000,""concrete_cover_mm"":30,
                ""hierarchy"":{""level_4"":""HIT""},""product"":{""load_class"":""A""},""materials"":{""insulation"":""EPS""},
                ""top_rebars"":{""quantity"":2,""d"":8,""positions"":[0.1,0.2],""path_bend_code"":""8d 32s 500l"",
                    ""anchor_head"":{""type"":""plate"",""side"":""end"",""length"":10,""diameter"":25},
                    ""origin"":{""x"":""0.01"",""y"":""0"",""z"":""0.15"",""gamma"":90}},
                ""csbs"":{""quantity"":2,""z"":0.05,""positions"":[0.1,0.5]}}");

            var product = new HitItemConverter(item, null).Convert();
            Assert.Equal("R1", product.General.Reference);
            Assert.Equal("HIT", product.General.Hierarchy["level_4"]);
            Assert.Equal("Meldator", product.General.Attributes["supplier"]);
            Assert.Equal("EPS", product.General.Attributes["material_insulation"]);
            // height_mm 200 becomes 0.2 in Geometry, and gamma 90 becomes π/2 radians.
            Assert.Equal(0.2, (double)product.General.Geometry[new[] { "height" }], 9);
            Assert.IsType<Cuboid>(product.Bim.Parts["insulation"]);
            Assert.Equal(2, product.Bim.Parts["csbs"].Origins.Count());
            var rebar = Assert.IsType<Rebar>(product.Bim.Parts["rebar_top_rebars"]);
            Assert.Equal("8d 32s 500l", rebar.PathBendCode);
            // The rebar positions become the Y of each origin, in order, and side "end" sets
            // IsAnchorHeadPositionEnd.
            Assert.Equal(new[] { 0.1, 0.2 }, rebar.Origins.Select(x => x.Y));
            Assert.Equal(Math.PI / 2, rebar.Origins.First().Rotations.Single().Gamma, 9);
            Assert.True(rebar.IsAnchorHeadPositionEnd);
            Assert.Contains("rebar_top_rebars", product.Bim.Styles["steel"]);

            // For this product, the default point lies on the z_max, y_min and x_max levels and is
            // numbered "02".
            product.Bim.InsertionPoint.SetDefaultInsertionPoint();
            var point = product.Bim.InsertionPoint;
            Assert.True(point.SelectedInsertionPoint.IsMax);
            Assert.Equal(new[] { "z_max", "y_min", "x_max" }, point.SelectedInsertionPoint.GetLevels());
            Assert.Equal("02", point.InsertionPointNumber);
            Assert.Equal((0.04, 0.0, 0.2), (point.Offset.X, point.Offset.Y, point.Offset.Z));
        }

        [Fact]
        public void LdsFile_ParsedAndValidated_BrokenFileRefused()
        {
            // Parse stores the model and Validate checks it, and GetModel is read only after both.
            // The element's origin uses upper-case keys in the JSON.
            using var client = new MultiPartClient(AppEnvironment.Testing);
            client.Parse(@"{""design_name"":""Hall"",""user_name"":""mb"",""positions"":[{""name"":""P1"",
                ""insertion_points"":{""available_points"":{""default_point"":[""z_min"",""y_mid"",""x_min""]},
                                      ""insertion_box"":{""type"":""Cuboid"",""min_point"":{""x"":0,""y"":0,""z"":0},""max_point"":{""x"":1,""y"":2,""z"":3}}},
                ""solution"":[{""product_key"":""console"",""calculation_standard"":""ec2"",
                    ""override_measurement_points"":true,""measurement_points"":[{""x"":0,""y"":0,""z"":0}],
                    ""elements"":[{""id"":""e1"",""reference"":""MB-C200"",""origin"":{""X"":1,""Y"":2,""Z"":0},
                                   ""accessories"":[{""id"":""a1"",""reference"":""MB-A1""}]}]}]}]}");
            client.Validate();
            var model = client.GetModel();
            var position = model.Positions.Single();
            var element = position.Solutions.Single().Elements.Single();
            Assert.Equal("MB-A1", element.Accessories.Single().Reference);
            Assert.Equal(2, element.Origin.Y);
            // With the box from (0,0,0) to (1,2,3), the default point of z_min, y_mid and x_min
            // gives offset x 0, y 2/2 = 1 and z 0.
            position.InsertionPoint.SetDefaultInsertionPoint();
            Assert.Equal("10", position.InsertionPoint.InsertionPointNumber);
            Assert.Equal((0.0, 1.0, 0.0), (position.InsertionPoint.Offset.X, position.InsertionPoint.Offset.Y, position.InsertionPoint.Offset.Z));

            // Each Parse replaces the previous model. Setting the override flag without
            // chaining_point fails Validate with this message, and a file without positions fails
            // too.
            client.Parse(@"{""positions"":[{""solution"":[{""override_chaining_point"":true,""elements"":[]}]}]}");
            Assert.Equal("solution.override_chaining_point is set but solution.chaining_point is not set",
                Assert.Throws<InvalidOperationException>(() => client.Validate()).Message);
            client.Parse(@"{""design_name"":""empty""}");
            Assert.Throws<InvalidOperationException>(() => client.Validate());
        }

        [Fact]
        public void OrderAndPartLists_WrittenIntoTheTemplates()
        {
            using var files = new TestFiles();
            // The two identical P1 lines are merged: row 48 shows MB-C200 once, with quantity "2".
            var items = new[]
            {
                new OrderListItem { Position = "P1", Brand = "MB", Product = "MB-C200", ArticleNumber = "4711" },
                new OrderListItem { Position = "P1", Brand = "MB", Product = "MB-C200", ArticleNumber = "4711" },
                new OrderListItem { Position = "P2", Brand = "MB", Product = "MB-A1", ArticleNumber = "4712", Remarks = "left" }
            };
            var orderFile = Path.Combine(files.Path, "order.xlsx");
            // The order list is built with the code "xx" and the part list with "de". Both still
            // fill their template.
            using (var exporter = new OrderListExporter(TestFiles.Repository("data", "package", "templates", "order_list"), "xx", "en"))
            {
                exporter.Write(items);
                exporter.Save(orderFile);
            }
            var partFile = Path.Combine(files.Path, "part.xlsx");
            using (var exporter = new PartListExporter(TestFiles.Repository("data", "package", "templates", "part_list"), "de", "en"))
            {
                exporter.Write(items);
                exporter.Save(partFile);
            }

            var order = ReadCells(orderFile);
            // Row 47 holds the P2 item with its remark, ahead of the merged C200 row in row 48.
            Assert.Equal("MB-A1", order["C47"]);
            Assert.Equal("left", order["F47"]);
            Assert.Equal("MB-C200", order["C48"]);
            Assert.Equal("2", order["E48"]);
            Assert.Equal("4711", order["D48"]);
            Assert.Equal("MB-A1", ReadCells(partFile)["C4"]);

            using var empty = new OrderListExporter(TestFiles.Repository("data", "package", "templates", "order_list"), "en", "en");
            // An empty list is refused with NoDataException. A folder that has no template fails
            // already in the constructor.
            Assert.Throws<NoDataException>(() => empty.Write(new OrderListItem[0]));
            Assert.Throws<FileNotFoundException>(() => new PartListExporter(files.Path, "de", "en"));
        }

        private static Dictionary<string, string> ReadCells(string file)
        {
            // This reads the first worksheet part. Each cell that has a value maps its reference,
            // such as "C47", to its CellValue text, so numbers come back as strings like "2".
            using var document = SpreadsheetDocument.Open(file, false);
            return document.WorkbookPart.WorksheetParts.First().Worksheet.Descendants<Cell>()
                .Where(x => x.CellValue != null)
                .ToDictionary(x => x.CellReference.Value, x => x.CellValue.Text);
        }
    }
}
