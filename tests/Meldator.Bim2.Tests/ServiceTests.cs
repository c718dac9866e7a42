/*
 * Tests the API clients end to end against locally started services. They cover news in a language
 * with an English fallback, the hit selector's options, filter and product calls, and connectors
 * and multi-part products from the configuration API. They also cover a multi-part import that
 * fetches the products it references, analytics logging read back over HTTP, and the S3 data
 * package. Each test builds its own clients, so the tests share only the services' contents, and
 * every expected value depends on what those services hold.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Collections.Generic;
using Amazon;
using Meldator.Bim.Common.Api.MultipartApi;
using Meldator.Bim2.Common.Api.AnalyticsApi;
using Meldator.Bim2.Common.Api.AnalyticsApi.Data;
using Meldator.Bim2.Common.Api.ApiClientBase.Exceptions;
using Meldator.Bim2.Common.Api.ConfigurationApi;
using Meldator.Bim2.Common.Api.HitSelectorApi;
using Meldator.Bim2.Common.Api.NewsApi;
using Meldator.Bim2.Common.Api.S3Storage;
using Meldator.Bim2.Common.Api.S3Storage.Exceptions;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Part;
using Meldator.Bim2.Common.SoftwareCommons;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Meldator.Bim2.Tests
{
    /// <summary>
    /// The clients against the replacement services that stubs/start-services.sh starts.
    /// </summary>
    public class ServiceTests
    {
        /// <summary>
        /// Supplies the key pair, bucket name and region that S3StorageClient reads through
        /// IS3StorageConfig.
        /// </summary>
        private sealed class TestBucket : IS3StorageConfig
        {
            public string KeyId => "test";
            public string KeySecret => "test";
            public string BucketName => "lds-test-bim";
            public RegionEndpoint RegionEndpoint => RegionEndpoint.EUCentral1;
        }

        /// <summary>
        /// Derives from HitSelectorConfig and re-implements IConfig.ApiUrl explicitly, so code that
        /// reads the URL through that interface gets the loopback address on the given port.
        /// </summary>
        private sealed class SelectorOnPort : HitSelectorConfig, Meldator.Bim2.Common.Api.ApiClientBase.IConfig
        {
            private readonly int port;
            public SelectorOnPort(int port) => this.port = port;
            Uri Meldator.Bim2.Common.Api.ApiClientBase.IConfig.ApiUrl => new Uri($"http://127.0.0.1:{port}/api/v2/connectors");
        }

        [Fact]
        public async System.Threading.Tasks.Task News_InTheLanguage_WithEnglishFallback()
        {
            // ToList makes the items indexable; the first item carries a title and link, and the
            // second has no link.
            var german = (await new NewsClient().GetNews("de-DE")).ToList();
            Assert.Equal("Meldator BIM 2 erschienen", german[0].Title);
            Assert.Equal("https://www.vendor.example/de/news/bim2", german[0].Link);
            Assert.False(german[1].HasLink);
            // The test expects the English title for "es", the English fallback named in the test.
            Assert.Equal("Meldator BIM 2 released", (await new NewsClient().GetNews("es")).First().Title);
        }

        [Fact]
        public async System.Threading.Tasks.Task HitSelector_OptionsFilterAndProduct_UnknownReferenceRefused()
        {
            var client = new HitSelectorClient(new HitSelectorConfig());
            // The selection fixes type, country and height; GetOptions then lists the values still
            // open for each key, height_mm included.
            var selection = new Dictionary<string, object> { ["type"] = "fk-standard", ["country"] = "DE", ["height_mm"] = 200 };

            var options = await client.GetOptions(selection);
            // Numbers come back as long, so the expected arrays hold 160L and 200L; boxed int
            // values would not equal them.
            Assert.Equal(new object[] { 160L, 200L }, options["height_mm"]);
            Assert.Equal(new object[] { 80L, 120L }, options["thickness_mm"]);
            Assert.Equal(new object[] { "M16" }, options["thread_size"]);

            var filter = await client.GetFilter(selection);
            Assert.Equal(new[] { "HIT-200", "HIT-200W" }, filter.Select(x => x.Reference));

            var product = await client.GetProduct("HIT-200", null);
            Assert.Equal("HIT", product.General.Attributes["brand"]);
            Assert.IsType<Rebar>(product.Bim.Parts["rebar_bottom_rebars"]);

            // An unknown reference surfaces as RequestFailedException, and its message carries the
            // service's error text.
            var refused = await Assert.ThrowsAsync<RequestFailedException>(() => client.GetProduct("HIT-999", null));
            Assert.Contains("Unknown Product Reference", refused.Message);

            // A service on a port of its own is asked on that port, and its refusal reaches the caller.
            var free = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            // Binding to port 0 lets the system pick a free port, which is read and then released
            // so HttpListener can claim it.
            free.Start();
            var port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            using var service = new System.Net.HttpListener();
            service.Prefixes.Add($"http://127.0.0.1:{port}/");
            service.Start();
            // Answers a single request with status 404 and no body; the continuation is not
            // awaited, and the client call below is what triggers it.
            _ = service.GetContextAsync().ContinueWith(x => { x.Result.Response.StatusCode = 404; x.Result.Response.Close(); });
            // Through SelectorOnPort the request reaches this listener, and the 404 must arrive as
            // RequestFailedException.
            await Assert.ThrowsAsync<RequestFailedException>(() => new HitSelectorClient(new SelectorOnPort(port)).GetProduct("HIT-200", null));
        }

        [Fact]
        public async System.Threading.Tasks.Task Connectors_ProductAndMultiPartProduct_FromTheConfigurationApi()
        {
            // Environment, product key and calculation standard decide which connector set is
            // queried.
            var client = new ConnectorsClient(AppEnvironment.Testing, "console", "ec2");
            var options = await client.GetOptions(new Dictionary<string, object> { ["country"] = "NL", ["height_mm"] = 300 });
            Assert.Equal(new object[] { 1000L }, options["length_mm"]);
            // Boolean options come back as bool values inside the object array.
            Assert.Equal(new object[] { false }, options["with_plate"]);
            Assert.Equal(new[] { "MB-C300" }, (await client.GetFilter(new Dictionary<string, object> { ["country"] = "NL", ["height_mm"] = 300 })).Select(x => x.Reference));

            var product = await client.GetProduct("MB-C200");
            Assert.Equal("MB", product.General.Attributes["brand"]);
            Assert.Equal(new object[] { 200L }, product.Options["height_mm"]);
            Assert.IsType<Extrusion>(product.Bim.Parts["plate"]);

            // The elements come back in order, and only the last one sets OverrideDefaultPoint.
            var solution = await client.GetMultiPartProduct("MP-B2");
            Assert.Equal(new[] { "MB-C200", "MB-C300" }, solution.Elements.Select(x => x.Reference));
            Assert.True(solution.Elements.Last().OverrideDefaultPoint);
            await Assert.ThrowsAsync<RequestFailedException>(() => client.GetProduct("MB-X"));
        }

        [Fact]
        public async System.Threading.Tasks.Task LdsImport_FetchesEveryReferencedProductOnce()
        {
            // MultiPartClient is disposable, so it is released when the test ends.
            using var client = new MultiPartClient(AppEnvironment.Testing);
            // One position with one solution: MB-C200 appears twice, once with MB-C300 as its
            // accessory.
            client.Parse(@"{""positions"":[{""name"":""P1"",""solution"":[{""product_key"":""console"",""calculation_standard"":""ec2"",
                ""override_measurement_points"":true,""measurement_points"":[{""x"":0,""y"":0,""z"":0}],
                ""elements"":[{""reference"":""MB-C200"",""accessories"":[{""reference"":""MB-C300""}]},{""reference"":""MB-C200""}]}]}]}");
            // Calls follow the order Parse, then Validate, then GetAllProducts.
            client.Validate();
            var products = await client.GetAllProducts();
            // Keys are sorted because dictionary order is not defined; the duplicate MB-C200 gives
            // a single key.
            Assert.Equal(new[] { "MB-C200", "MB-C300" }, products.Keys.OrderBy(x => x));
            // MB-C300 occurs only as an accessory, yet its Bim data is loaded with exactly one
            // measurement point.
            Assert.Single(products["MB-C300"].Bim.MeasurementPoints);
        }

        [Fact]
        public async System.Threading.Tasks.Task Analytics_RecordsTheInsertedProduct()
        {
            // The GUID suffix makes the reference unique, so this run's event can be told apart
            // from earlier ones in the events list.
            var reference = "MB-C200-" + Guid.NewGuid().ToString("N");
            await new AnalyticsClient(AppEnvironment.Testing).Log(reference, "Console", new ProjectData { ProjectCountry = "de-DE" }, SoftwareType.Tekla, "2.0.0");

            using var http = new HttpClient();
            var events = JArray.Parse(await http.GetStringAsync("https://analytics-staging.example/api/v1/events"));
            // Single with a predicate fails if the event was recorded zero times or more than
            // once.
            var recorded = Assert.Single(events, x => (string)x["reference"] == reference);
            Assert.Equal("Tekla", (string)recorded["software"]);
            // Project data is nested under "project" with a snake_case key.
            Assert.Equal("de-DE", (string)recorded["project"]["project_country"]);
        }

        [Fact]
        public async System.Threading.Tasks.Task DataPackage_VersionReadAndZipSaved_MissingKeyReported()
        {
            // TestFiles is disposed at the end of the test, after the zip has been read.
            using var files = new TestFiles();
            // The Version passed here selects which data package the client reads.
            var client = new S3StorageClient(new TestBucket(), new Version(2, 0, 0));
            Assert.False(string.IsNullOrEmpty(await client.GetVersion()));

            // The zip goes into a "download" folder that the test itself never creates.
            var zip = Path.Combine(files.Path, "download", "data.zip");
            await client.SaveTo(zip);
            // The archive sits in its own block so it is closed before the test moves on.
            using (var archive = ZipFile.OpenRead(zip))
            {
                Assert.Contains(archive.Entries, x => x.FullName == "collections/collections.json");
            }

            // Version 9.0.0 has no package, so GetVersion throws StorageNotFoundException.
            await Assert.ThrowsAsync<StorageNotFoundException>(() => new S3StorageClient(new TestBucket(), new Version(9, 0, 0)).GetVersion());
        }
    }
}
