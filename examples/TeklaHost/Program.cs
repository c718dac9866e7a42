// Does Tekla Structures' part, and no more, so that the Tekla side of the plug-in runs on this machine:
// the panel is WPF and cannot open here. With the replacement services running and the data package
// unzipped, it builds a product's generate event with the project's own code (the product and
// attribute clients and the GeometryParser, as the configuration screen does), queues the picks a
// user would make, hands the event to the plug-in as TeklaCadLink.Generate does (the stand-in model
// runs the plug-in) and prints what the model then holds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Meldator.Bim2.Common.Api.AttributeApi;
using Meldator.Bim2.Common.Api.ConfigurationApi;
using Meldator.Bim2.Common.Api.CountrySpecificApi;
using Meldator.Bim2.Common.Api.TranslationApi;
using Meldator.Bim2.Common.CadLink;
using Meldator.Bim2.Common.CadLink.Configs;
using Meldator.Bim2.Common.Framework.MeldatorConverters;
using Meldator.Bim2.Common.SoftwareCommons;
using Meldator.Bim2.Tekla.Data;
using Newtonsoft.Json;
using Tekla.Structures.Model;
using GeometryParser = Meldator.Bim2.Common.GeometryParser.GeometryParser;
using Point = Tekla.Structures.Geometry3d.Point;

var data = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "..", "data", "package");
var reference = args.Length > 1 ? args[1] : "MB-C200";
const string country = "de-DE";

// The configuration screen's chain: the product from its service, the attributes from the data package.
var product = new ConnectorsClient(AppEnvironment.Testing, "console", "ec2").GetProduct(reference).Result;
product.Bim.InsertionPoint.SetDefaultInsertionPoint();
var guiValues = product.Options.ToDictionary(x => x.Key, x => x.Value.FirstOrDefault());
var translation = new TranslationClient(Path.Combine(data, "translations"), "").GetCulture(country);
var countrySpecifics = new CountrySpecificsClient(Path.Combine(data, "general"), "").GetCountrySpecifics(country);
var attributes = new AttributeClient("console", Path.Combine(data, "attributes"), country, "de", translation,
    new SoftwareKeys { PluginVersion = "2.0.0", SoftwareType = SoftwareType.Tekla }).GetAttributes(product, guiValues, countrySpecifics).Result;
var viewConfiguration = new ViewConfiguration
{
    ProductData = new LoadProductData
    {
        Product = "console",
        Type = product.General.Type,
        Reference = product.General.UiReference,
        GuiValues = guiValues,
        InsertionPoint = new InsertionPointConfig { Levels = product.Bim.InsertionPoint.SelectedInsertionPoint.GetLevels() }
    }
};

// Tekla's part. TeklaCadLink cannot load here (it derives from the WPF-typed ICadLink), so the
// generate event is handed to the plug-in the way TeklaCadLink.Generate does: the product keyed by
// the hash of its Bim model in InstanceData, a "Meldator BIM Plugin" component carrying that key and
// the two picked points; inserting the component runs the plug-in.
StaticData.UITranslations = translation;
StaticData.CustomDataModel.AssemblyPrefix = "MB";
StaticData.CustomDataModel.AssemblyNumber = 100;
void Generate(GenerateEvent generateEvent)
{
    var wrapper = new GenerateEventWrapper(generateEvent);
    generateEvent.ViewConfiguration.ProductData.GuiValues["TeklaAdded"] = JsonConvert.SerializeObject(StaticData.CustomDataModel);
    var component = new Component { Number = -100000, Name = "Meldator BIM Plugin" };
    var input = new ComponentInput();
    input.AddInputPolygon(new Polygon { Points = new ArrayList { new Point(1000, 2000, 0), new Point(1000, 3000, 0) } });
    component.SetComponentInput(input);
    var hash = DataHashCreator.Create64CharHash(JsonConvert.SerializeObject(wrapper.Bim));
    component.SetAttribute("Typeverbinding", hash);
    new InstanceData().AddInstance(hash, wrapper);
    Console.WriteLine($"Plug-in run: {component.Insert()}");
}

var parser = new GeometryParser((p, key, software, gui, addAttributes) => throw new NotSupportedException("no sub-products here"));
parser.SetSoftwareType(SoftwareType.Tekla);
parser.Generate += Generate;
parser.SetProduct(product, null, attributes, viewConfiguration);

var model = new Model();
List<ModelObject> Objects()
{
    var all = new List<ModelObject>();
    var enumerator = model.GetModelObjectSelector();
    while (enumerator.MoveNext()) all.Add(enumerator.Current);
    return all;
}
foreach (var modelObject in Objects())
{
    var properties = new Hashtable();
    modelObject.GetStringUserProperties(ref properties);
    var text = string.Join(", ", properties.Keys.Cast<string>().OrderBy(x => x).Select(x => $"{x}={properties[x]}"));
    switch (modelObject)
    {
        case Component component:
            Console.WriteLine($"Component {component.Identifier.ID} \"{component.Name}\"");
            break;
        case Beam beam:
            Console.WriteLine($"  Beam {beam.Identifier.ID} {beam.Name} profile {beam.Profile.ProfileString} material {beam.Material.MaterialString} class {beam.Class} from {beam.StartPoint} to {beam.EndPoint} mark {beam.GetPartMark()}");
            break;
        case Part part:
            Console.WriteLine($"  {part.GetType().Name} {part.Identifier.ID} {part.Name} profile {part.Profile.ProfileString} material {part.Material.MaterialString} class {part.Class} mark {part.GetPartMark()}");
            break;
        case Assembly assembly:
            Console.WriteLine($"  Assembly {assembly.Identifier.ID} {assembly.AssemblyNumber.Prefix}{assembly.AssemblyNumber.StartNumber} of {assembly.GetParts().Count} parts");
            break;
        case SingleRebar rebar:
            Console.WriteLine($"  Rebar {rebar.Identifier.ID} {rebar.Name} through {string.Join(" ", rebar.Polygon.Points.Cast<Point>())}");
            break;
        default:
            Console.WriteLine($"  {modelObject.GetType().Name} {modelObject.Identifier.ID}");
            break;
    }
    if (text.Length > 0) Console.WriteLine($"    {text}");
}

