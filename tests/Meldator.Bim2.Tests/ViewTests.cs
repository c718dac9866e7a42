/*
 * Tests the non-UI helpers and the ContainerLink configurator: settings round-trips, plugin folder
 * layout, key-based decryption, data-package updates from S3, and option narrowing as values are
 * picked. Several tests point the static FileHelper.PluginFolder at another folder and restore it
 * in a finally block. The Collection attribute puts every test that shares that static state into
 * one xUnit collection, so they run one after another. The ContainerLink tests build their link
 * through CreateLink and collect any reported error messages in a list so they can assert how many
 * occurred.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Meldator.Bim2.Common.Api.S3Storage;
using Meldator.Bim2.Common.Models.GenericUiModel.common.api;
using Meldator.Bim2.Common.Models.ProductModel;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;
using Meldator.Bim2.Common.Models.ViewModel;
using Meldator.Bim2.Common.SoftwareCommons;
using Meldator.Bim2.Common.Views.ConfigurationView.VirtualBinding;
using Meldator.Bim2.Common.Views.MainView;
using Meldator.Bim2.Common.Views.MainView.Helpers;
using Meldator.Bim2.Common.Views.MainView.Services;
using Meldator.Bim2.Common.Views.MainView.Settings;
using Xunit;

namespace Meldator.Bim2.Tests
{
    /// <summary>
    /// The non-UI code the shell and the configurator run on.
    /// </summary>
    [Collection(nameof(FileHelper))]
    public class ViewTests
    {
        [Fact]
        public void ProjectSettingsFile_RoundTrip_RefusesTypesFromOutsideTheProgram()
        {
            // Country, language and project path are the plugin settings that must survive the
            // Base64 round trip.
            var settings = new SettingsModel { SelectedCountry = "de-DE", SelectedLanguage = "de-DE", ProjectSettingsPath = "/projects/hall" };
            var cadSettings = new Dictionary<string, string> { ["AssemblyPrefix"] = "MB" };
            var text = SettingsWrapper.ToBase64(new SettingsWrapper { PluginSettings = settings, CadSettings = cadSettings });

            var loaded = SettingsWrapper.FromBase64(text);
            Assert.Equal("de-DE", loaded.PluginSettings.SelectedCountry);
            Assert.Equal("/projects/hall", loaded.PluginSettings.ProjectSettingsPath);
            Assert.Equal("MB", ((Dictionary<string, string>)loaded.CadSettings)["AssemblyPrefix"]);

            // Uri is a type from outside the program, so reading it back is expected to throw
            // SerializationException rather than create the object.
            var foreign = SettingsWrapper.ToBase64(new SettingsWrapper { PluginSettings = settings, CadSettings = new Uri("https://example.org") });
            Assert.Throws<SerializationException>(() => SettingsWrapper.FromBase64(foreign));
        }

        [Fact]
        public void FileHelper_FoldersLieBelowThePluginFolder()
        {
            var pluginFolder = FileHelper.PluginFolder;
            try
            {
                // With a single argument Path.Combine returns "plugin" unchanged, so each expected
                // path below begins at that relative folder.
                FileHelper.PluginFolder = Path.Combine("plugin");
                Assert.Equal(Path.Combine("plugin", "data", "collections"), FileHelper.CollectionsFolder);
                Assert.Equal(Path.Combine("plugin", "data", "templates", "order_list"), FileHelper.OrderListTemplatesPath);
                Assert.Equal(Path.Combine("plugin", "data", "pictures", "configuration"), FileHelper.ConfigurationPictures);
                Assert.Equal(Path.Combine("plugin", "logs"), FileHelper.LogFolder);
                // Each software type gets its own lower-case subfolder, as Tekla shows here.
                Assert.Equal(Path.Combine("plugin", "tekla"), FileHelper.SoftwareFolder(SoftwareType.Tekla));
            }
            finally
            {
                FileHelper.PluginFolder = pluginFolder;
            }
        }

        [Fact]
        public void EncryptionHelper_PlainWithoutKey_DecryptedWithKey()
        {
            const string json = @"[{""product"":""console""}]";
            // With no key, the input is expected to come back unchanged, as the test name says.
            Assert.Equal(json, EncryptionHelper.DecryptString("", json));
            // The 16-character key gives 16 UTF-8 bytes, an AES-128 key, and TestFiles.Encrypt
            // produces what DecryptString must reverse.
            Assert.Equal(json, EncryptionHelper.DecryptString("0123456789abcdef", TestFiles.Encrypt("0123456789abcdef", json)));
        }

        [Fact]
        public async Task DataPackage_BroughtUpToDateFromS3_OnlyWhenItsVersionChanged()
        {
            using var files = new TestFiles();
            var pluginFolder = FileHelper.PluginFolder;
            try
            {
                // Pointing the plugin folder at a fresh temporary folder makes the first update
                // find no local package.
                FileHelper.PluginFolder = files.Path;
                var client = new S3StorageClient(DataPackageHelper.GetBucketConfig(AppEnvironment.Testing), new Version(2, 0, 0));

                Assert.True(await DataPackageHelper.Update(client));
                Assert.True(File.Exists(Path.Combine(FileHelper.CollectionsFolder, "collections.json")));
                Assert.True(File.Exists(Path.Combine(FileHelper.OrderListTemplatesPath, "en.xlsx")));
                // The downloaded archive must be unpacked and then removed from the plugin folder.
                Assert.False(File.Exists(Path.Combine(files.Path, "data.zip")));

                // The version is unchanged, so no update is done and the call returns false.
                Assert.False(await DataPackageHelper.Update(client));
                // Any differing content in data.version counts as a changed version and triggers a
                // new download.
                File.WriteAllText(Path.Combine(files.Path, "data.version"), "older");
                Assert.True(await DataPackageHelper.Update(client));
            }
            finally
            {
                FileHelper.PluginFolder = pluginFolder;
            }
        }

        private static Property Setter(string key, Source source = Source.SELECTORV2) => new Property { Key = key, Source = source };

        /// <summary>
        /// The error callback records each message and returns true; an unknown reference should
        /// add exactly one entry.
        /// </summary>
        private static ContainerLink CreateLink(List<string> errors) => new ContainerLink(null,
            new Dictionary<Source, IService> { [Source.SELECTORV2] = new ConfigurationApiService("console", "ec2", "de-DE", AppEnvironment.Testing) },
            Source.SELECTORV2, null, (title, message) => { errors.Add(message); return true; }, "de-DE");

        [Fact]
        public async Task ContainerLink_SelectionNarrowsTheOptions_DownToOneProduct()
        {
            var errors = new List<string>();
            var link = CreateLink(errors);
            var reported = new List<Product>();
            link.ProductChanged += reported.Add;
            // While loading, Update must leave Options empty; after loading ends, the next Update
            // fills them.
            link.SetIsLoading(true);
            link.Register(new[] { Setter("height_mm"), Setter("length_mm"), Setter("with_plate"), Setter("comment", Source.USERINPUT) });
            await link.Update(false);
            Assert.Empty(link.Options);
            link.SetIsLoading(false);

            await link.Update(false);
            Assert.Equal(new object[] { 200L, 300L }, link.Options["height_mm"]);
            // No single product matches yet, so ProductChanged is raised with null.
            Assert.Null(reported.Last());

            await link.SetValue(new[] { Setter("height_mm") }, 300L);
            // Picking height 300 narrows the lengths to 1000 and 1500, which still leaves more
            // than one product.
            Assert.Equal(new object[] { 1000L, 1500L }, link.Options["length_mm"]);
            Assert.Null(link.Product);

            // A USERINPUT value is kept for the GUI but does not narrow the options, so it is left
            // out of GetSelection.
            await link.SetValue(new[] { Setter("comment", Source.USERINPUT) }, "north");
            await link.SetValue(new[] { Setter("length_mm") }, 1500L);
            Assert.Equal("MB-C315", reported.Last().General.Reference);
            Assert.Same(reported.Last(), link.Product);
            // with_plate was never picked; its value comes from the single product the selection
            // reached.
            Assert.Equal(true, link.GetGuiValues()["with_plate"]);
            Assert.Equal("north", link.GetGuiValues()["comment"]);
            Assert.False(link.GetSelection().ContainsKey("comment"));
            // GetValue reads the reference from the current product, not from the GUI values.
            Assert.Equal("MB-C315", link.GetValue(Setter("reference")));
            Assert.Equal(new object[] { 1500L }, link.Product.Options["length_mm"]);
            Assert.True(link.Product.Bim.InsertionPoint.SelectedInsertionPoint.IsMin);

            await link.SetValue(new[] { Setter("height_mm") }, 200L);
            // Switching height to 200 makes 1500 invalid, so the length falls back to 1000 and the
            // product becomes MB-C200.
            Assert.Equal(1000L, link.GetGuiValues()["length_mm"]);
            Assert.Equal("MB-C200", link.Product.General.Reference);
            Assert.Empty(errors);
        }

        [Fact]
        public async Task ContainerLink_ProductRestoredByReference_WithItsValues()
        {
            var errors = new List<string>();
            var link = CreateLink(errors);
            link.Register(new[] { Setter("height_mm"), Setter("length_mm"), Setter("with_plate") });

            // Restores a product from its reference, three insertion-point level names, a rotation
            // of 90, an offset and extra GUI values.
            await link.UpdateReference("MB-C300", new[] { "z_max", "y_min", "x_mid" }, 90, new Point3D(0, 0, 0.01), new Dictionary<string, object> { ["comment"] = "north" });
            Assert.Equal("MB-C300", link.Product.General.Reference);
            Assert.Equal(300L, link.GetGuiValues()["height_mm"]);
            Assert.Equal(false, link.GetGuiValues()["with_plate"]);
            Assert.Equal("north", link.GetGuiValues()["comment"]);
            var insertionPoint = link.Product.Bim.InsertionPoint;
            Assert.Equal(new[] { "z_max", "y_min", "x_mid" }, insertionPoint.SelectedInsertionPoint.GetLevels());
            Assert.Equal(90, insertionPoint.RotationAngle);
            Assert.Equal(0.01, insertionPoint.ManualOffset.Z);

            // An unknown reference reports one error and keeps the previously restored product.
            await link.UpdateReference("MB-XX", null, 0, null, null);
            Assert.Single(errors);
            Assert.Equal("MB-C300", link.Product.General.Reference);

            var forced = ModelTests.LoadProduct();
            // Forcing a product sets that exact instance, with no lookup by reference.
            await link.UpdateProductForceAsync(forced);
            Assert.Same(forced, link.Product);
        }
    }
}
