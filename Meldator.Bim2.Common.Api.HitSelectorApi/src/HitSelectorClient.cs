/*
 * Talks to the selector service through the inherited PostRequest and GetRequest helpers, with the
 * IConfig passed on to the base class. GetFilter and GetOptions post the caller's options wrapped
 * in a HitItemPayload. GetProduct fetches one product by reference, deserializes it into a
 * FullHitItem and hands it, with the country specifics, to HitItemConverter. GetOptions first
 * turns every returned value into a sequence, then CastOptions unwraps Json.NET values into
 * doubles, longs or strings.
 */
using Meldator.Bim2.Common.Api.ApiClientBase;
using Meldator.Bim2.Common.Api.ApiClientBase.Exceptions;
using Meldator.Bim2.Common.Api.ConfigurationApi.Filter;
using Meldator.Bim2.Common.Api.CountrySpecificApi.Data;
using Meldator.Bim2.Common.Api.HitSelectorApi.Api;
using Meldator.Bim2.Common.Api.HitSelectorApi.Connectors;
using Meldator.Bim2.Common.Api.HitSelectorApi.Converter;
using Meldator.Bim2.Common.Api.HitSelectorApi.Data;
using Meldator.Bim2.Common.Models.ProductModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace Meldator.Bim2.Common.Api.HitSelectorApi
{
    public class HitSelectorClient : ApiClientBase.ApiClientBase, IHitSelectorClient
    {
        private const string OPTIONS_URL = "/options";
        private const string FILTER_URL = "/filter";
        /// <summary>
        /// The reference is inserted verbatim, so ABC-12 gives /ABC-12.
        /// </summary>
        private string PRODUCT_URL(string reference) => $"/{reference}";

        public HitSelectorClient(IConfig config) : base(config)
        { }

        public async Task<IEnumerable<FilterItem>> GetFilter(IDictionary<string, object> options)
        {
            string result = await PostRequest(FILTER_URL, new HitItemPayload(options));
            return JsonConvert.DeserializeObject<IEnumerable<FilterItem>>(result);
        }

        public async Task<IDictionary<string, IEnumerable<object>>> GetOptions(IDictionary<string, object> options)
        {
            string result = await PostRequest(OPTIONS_URL, new HitItemPayload(options));

            // With object-typed values, Json.NET yields a JArray for each array and a plain CLR
            // value for each scalar.
            IDictionary<string, object> properties = JsonConvert.DeserializeObject<IDictionary<string, object>>(result);

            var converted = new Dictionary<string, IEnumerable<object>>();
            foreach (var property in properties)
            {
                string key = property.Key;
                object value = property.Value;
                // A JArray passes this test and is kept as is. Any other value, null included,
                // becomes a one-element list, so {"a":[1,2],"b":"x"} maps a to [1,2] and b to
                // ["x"].
                if (value is IList)
                {
                    converted.Add(key, (IEnumerable<object>)value);
                }
                else
                {
                    var container = new List<object>();
                    container.Add(value);
                    converted.Add(key, container);
                }
            }

            // Cast array values of dictionary to object, since casting the values to model objects failed
            return CastOptions(converted);
        }

        // Cast dictionary value items from json object to object
        private IDictionary<String, IEnumerable<Object>> CastOptions(IDictionary<string, IEnumerable<object>> options)
        {
            IDictionary<String, IEnumerable<Object>> castedOptions = new Dictionary<string, IEnumerable<object>>();

            foreach (var option in options)
            {
                // An option whose value is an empty JSON array is dropped instead of kept as an
                // empty sequence.
                int count = option.Value.Count();
                if (count == 0)
                {
                    continue;
                }
                // Select is lazy, so this unwrapping runs each time a caller enumerates the
                // values.
                IEnumerable<Object> values = option.Value.Select(value =>
                {
                    if (value is JValue json)
                    {
                        // Json.NET stores JSON floats as Double and integers as Int64, so [1, 2.5,
                        // "a"] becomes 1L, 2.5 and "a"; other kinds, such as booleans, become
                        // their text.
                        if (json.Value is Double @double)
                        {
                            return @double;
                        }
                        else if (json.Value is Int64 @integer)
                        {
                            return integer;
                        }
                        else
                        {
                            return json.ToString();
                        }
                    }

                    // Non-JValue items, such as scalars already unwrapped at top level, pass
                    // through unchanged.
                    return value;
                });
                castedOptions.Add(option.Key, values);
            }

            return castedOptions;
        }

        public async Task<Product> GetProduct(string product_key, CountrySpecifics countrySpecifics)
        {
            try
            {
                string result = await GetRequest(PRODUCT_URL(product_key));

                FullHitItem hitItem = JsonConvert.DeserializeObject<FullHitItem>(result);
                var converter = new HitItemConverter(hitItem, countrySpecifics);

                return converter.Convert();
            }
            catch (RequestFailedException e)
            {
                // Any 500 response is reported as an unknown product reference, in a JSON detail
                // message. Other request failures are rethrown with the original message only.
                // JSON and converter exceptions are not caught here.
                if (e.StatusCode == HttpStatusCode.InternalServerError)
                {
                    throw new RequestFailedException("{\"detail\": \"Unknown Product Reference\"}");
                }

                throw new RequestFailedException(e.Message);
            }
        }
    }
}
