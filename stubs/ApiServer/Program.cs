// Stand-in for the maker's product services, which cannot be had here: news, the HIT selector
// connectors, the configuration API connectors and analytics. It answers the routes the plug-in's
// clients call, computing each answer from the request and the JSON files in data/. The client
// URLs stay as the code names them: stubs/start-services.sh maps their host names to this machine.
using System.Text.Json;
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();
var data = Path.Combine(AppContext.BaseDirectory, "data");
JsonArray Load(string name) => JsonNode.Parse(File.ReadAllText(Path.Combine(data, name))).AsArray();

var hitItems = Load("hit_items.json");
var configuratorItems = Load("configurator_products.json");
var solutions = Load("solutions.json");
var analyticsEvents = new JsonArray();

// The HIT selector and the configuration API share their paths; the host tells them apart.
bool IsHitSelector(HttpRequest request) => request.Host.Host.StartsWith("selector-service");

// An item's selectable values: a HIT item is its own option map, a configurator entry holds one.
JsonObject OptionsOf(JsonNode item, bool hit) => hit ? item.AsObject() : item["options"].AsObject();

app.MapGet("/storage/bim/bim-plugin-news.json", () => Results.Text(File.ReadAllText(Path.Combine(data, "news.json")), "application/json"));

app.MapPost("/api/v2/connectors/options", async (HttpRequest request) =>
{
    var hit = IsHitSelector(request);
    var selection = await ReadSelection(request);
    var items = Candidates(hit ? hitItems : configuratorItems, selection, hit);
    // For each option the values still open: those of the items that match every other selected option.
    var result = new JsonObject();
    foreach (var key in OptionKeys(hit))
    {
        var values = items.Where(x => Matches(OptionsOf(x, hit), selection, key))
            .Select(x => OptionsOf(x, hit)[key]).Where(x => x != null)
            .GroupBy(x => x.ToJsonString()).Select(x => x.First().DeepClone()).ToArray();
        result[key] = new JsonArray(values);
    }
    return Results.Json(result);
});

app.MapPost("/api/v2/connectors/filter", async (HttpRequest request) =>
{
    var hit = IsHitSelector(request);
    var selection = await ReadSelection(request);
    var matching = Candidates(hit ? hitItems : configuratorItems, selection, hit)
        .Where(x => Matches(OptionsOf(x, hit), selection, null))
        .Select(x => new JsonObject { ["reference"] = Reference(x, hit) });
    return Results.Json(new JsonArray(matching.ToArray()));
});

app.MapGet("/api/v2/connectors/solutions/{reference}", (string reference) =>
{
    var solution = solutions.FirstOrDefault(x => (string)x["reference"] == reference);
    return solution == null ? Results.NotFound(new { detail = "Unknown Solution Reference" }) : Results.Json(solution["solution"]);
});

app.MapGet("/api/v2/connectors/{reference}", (HttpRequest request, string reference) =>
{
    var hit = IsHitSelector(request);
    var item = (hit ? hitItems : configuratorItems).FirstOrDefault(x => Reference(x, hit) == reference);
    if (item == null)
    {
        // The HIT selector answers an unknown reference with an internal error.
        return hit ? Results.StatusCode(500) : Results.NotFound(new { detail = "Unknown Product Reference" });
    }
    if (hit)
    {
        return Results.Json(item);
    }
    // A configured product carries its product key and the option values it was chosen by.
    var product = item["product"].DeepClone();
    product["product_key"] = item["product_key"].DeepClone();
    product["options"] = new JsonObject(item["options"].AsObject().Select(x => KeyValuePair.Create(x.Key, (JsonNode)new JsonArray(x.Value.DeepClone()))));
    return Results.Json(product);
});

app.MapPost("/api/v1/events", async (HttpRequest request) =>
{
    var entry = (await JsonNode.ParseAsync(request.Body)).AsObject();
    entry["received"] = DateTime.UtcNow;
    lock (analyticsEvents) analyticsEvents.Add(entry);
    return Results.Ok();
});

app.MapGet("/api/v1/events", () => { lock (analyticsEvents) return Results.Json(analyticsEvents); });

app.Run();

static async Task<JsonObject> ReadSelection(HttpRequest request) => (await JsonNode.ParseAsync(request.Body)).AsObject();

static string[] OptionKeys(bool hit) => hit
    ? new[] { "type", "height_mm", "thickness_mm", "length_mm", "thread_size" }
    : new[] { "height_mm", "length_mm", "with_plate" };

static string Reference(JsonNode item, bool hit) => hit ? (string)item["reference"] : (string)item["product"]["general"]["reference"];

// The items of the posted product key (configurator) that are sold in the posted country.
static IEnumerable<JsonNode> Candidates(JsonArray items, JsonObject selection, bool hit) => items.Where(x =>
    (hit || (string)x["product_key"] == (string)selection["product_key"])
    && (x["countries"] == null || selection["country"] == null
        || x["countries"].AsArray().Any(c => string.Equals((string)c, (string)selection["country"], StringComparison.OrdinalIgnoreCase))));

// Whether the item has every selected value of its own options, leaving out one key.
static bool Matches(JsonObject options, JsonObject selection, string except) => selection
    .Where(x => x.Key != except && options.ContainsKey(x.Key) && x.Value != null)
    .All(x => Same(options[x.Key], x.Value));

static bool Same(JsonNode a, JsonNode b)
{
    if (a is JsonValue va && b is JsonValue vb && va.TryGetValue(out double da) && vb.TryGetValue(out double db))
    {
        return da == db;
    }
    return string.Equals(a?.ToString(), b?.ToString(), StringComparison.OrdinalIgnoreCase);
}
