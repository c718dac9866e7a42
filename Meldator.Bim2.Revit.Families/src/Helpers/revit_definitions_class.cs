/*
 * Reads the template definitions JSON into a dictionary of raw values keyed by product type. The
 * "version" entry is stripped first. Only templates is filled; Items stays null.
 * RevitFamilyTemplate maps the revit_family_template JSON property.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Meldator.Bim2.Revit.Families.Helpers;

public class revit_definitions_class
{
    public Dictionary<string, RevitFamilyTemplate> Items { get; set; }

    public Dictionary<string, object> templates { get; set; }

    public static revit_definitions_class DeserializeRevitFamilyTemplates(string json)
    {
        var settings = new JsonSerializerSettings { MissingMemberHandling = MissingMemberHandling.Ignore };

        // Nested objects come back from Json.NET as JObject values. The text is parsed, trimmed
        // and re-serialized, then parsed again into string keys. For example,
        // {"version":"1","HDB":{"revit_family_template":"a.rft"}} yields templates with the single
        // key "HDB".
        Dictionary<object, object> templatesAndVersionObject = JsonConvert.DeserializeObject<Dictionary<object, object>>(json, settings);
        templatesAndVersionObject.Remove("version");
        string templatesAndVersionJson = JsonConvert.SerializeObject(templatesAndVersionObject);
        revit_definitions_class returnValue = new revit_definitions_class();

        returnValue.templates = JsonConvert.DeserializeObject<Dictionary<string, object>>(templatesAndVersionJson, settings);

        return returnValue;
    }
}


public class RevitFamilyTemplate
{
    [JsonProperty("revit_family_template")]
    public string RevitFamilyTemplateName { get; set; }
}
