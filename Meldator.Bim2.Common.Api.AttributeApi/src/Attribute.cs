/*
 * Declares an empty Attribute class, which hides System.Attribute inside this namespace.
 */
using System;

using Newtonsoft.Json;

namespace Meldator.Bim2.Common.Api.AttributeApi {
    public class Attribute {
    }
}
