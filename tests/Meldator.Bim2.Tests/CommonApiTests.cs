/*
 * Tests the common API clients (translations, country specifics, plug-in updates), unit conversion
 * and the logger. Each test that reads files writes them through a disposable TestFiles and passes
 * its Path as the folder the client reads from, so every test gets its own fixtures. A client is
 * then checked on the lookups that succeed and also on its refusals: missing keys, unknown codes,
 * a wrong password, unknown unit names, and log levels that are dropped.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Meldator.Bim2.Common.Api.Common;
using Meldator.Bim2.Common.Api.CountrySpecificApi;
using Meldator.Bim2.Common.Api.CountrySpecificApi.Exceptions;
using Meldator.Bim2.Common.Api.TranslationApi;
using Meldator.Bim2.Common.Api.UpdateApi;
using Meldator.Bim2.Common.Framework.Logger;
using Xunit;

namespace Meldator.Bim2.Tests
{
    public class CommonApiTests
    {
        /// <summary>
        /// Encrypts the update fixture and reads it back. The wrong-password case uses a different
        /// string of the same length, so the failure comes from the key and not from its size.
        /// </summary>
        private const string Password = "0123456789abcdef";

        [Fact]
        public void Translation_ReadFromFolder_LooksUpKeysAndReportsNotFoundAndInvalid()
        {
            using var files = new TestFiles();
            // The keys deliberately mix case ("Download", "Cor") against the lower-case lookups
            // below, so these assertions show that lookup ignores case under gui_general and
            // products.
            files.Write("de-DE.json", @"{""gui_general"":{""Download"":""Herunterladen""},
                ""products"":{""Cor"":{""type_name"":{""fk"":""Kragplatte""},""code"":""C1""}},
                ""cad"":{""tekla"":{""subpart"":""Teil""},""Revit"":{""SubPart"":""Unterteil""}}}");
            files.Write("en-GB.json", @"{""gui_general"":{""download"":""Download""}}");

            var client = new TranslationClient(files.Path, "");
            Assert.Equal(new[] { "de-DE", "en-GB" }, client.GetCultures().OrderBy(x => x));

            // "de" resolves to the de-DE file. A culture with no file ("fr") throws
            // CultureNotFoundException instead of returning an empty translation.
            var translation = client.GetCulture("de");
            Assert.Equal("Herunterladen", translation["gui_general.download"]);
            Assert.Equal("Kragplatte", translation["products.cor.type_name.fk"]);
            Assert.Equal("C1", translation["products.cor.code"]);
            Assert.Equal("Teil", translation["cad.tekla.subpart"]);
            Assert.Equal("Unterteil", translation["cad.Revit.SubPart"]);
            // A missing leaf gives a "notfound: " string instead of throwing. A key that names an
            // object rather than a text gives "invalid: ", which IsValid rejects.
            Assert.Equal("notfound: gui_general.upload", translation["gui_general.upload"]);
            Assert.Equal("notfound: products.other.code", translation["products.other.code"]);
            Assert.Equal("invalid: gui_general", translation["gui_general"]);
            Assert.False(Translation.IsValid(translation["gui_general"]));
            Assert.Throws<System.Globalization.CultureNotFoundException>(() => client.GetCulture("fr"));
        }

        [Fact]
        public void CountrySpecifics_FoundByCountryLanguageCode_UnknownCodeRefused()
        {
            using var files = new TestFiles();
            files.Write("country_specifics.json", @"{
                ""DE"":{""country_language"":{""de-DE"":""Deutsch"",""en-DE"":""English""},
                        ""localized_information"":{""de-DE"":{""website_update"":""https://de.example/update"",
                            ""export_lists"":{""partList"":{""template"":""de"",""name"":""Stückliste""}}}}},
                ""NL"":{""country_language"":{""nl-NL"":""Nederlands""}}}");

            var client = new CountrySpecificsClient(files.Path, "");
            // "en-DE" has no localized block of its own, but it still finds DE through
            // country_language, and the de-DE block is read from that result.
            var germany = client.GetCountrySpecifics("en-DE");
            Assert.Equal("DE", germany.CountryCode);
            Assert.Equal("https://de.example/update", germany.LocalizedInformation["de-DE"].WebsiteUpdate);
            Assert.Equal("de", germany.LocalizedInformation["de-DE"].ExportLists.PartList.Template);
            Assert.Equal("NL", client.GetCountrySpecifics("nl-NL").CountryCode);
            // An unknown country-language code gives null. A bare country code such as "DE" is not
            // a country-language code, so it throws. The three languages are de-DE, en-DE and
            // nl-NL, counted across both countries.
            Assert.Null(client.GetCountrySpecifics("fr-FR"));
            Assert.Equal(3, client.GetLanguages().Count());
            Assert.Throws<CountryLanguageNotFoundException>(() => client.GetCountrySpecifics("DE"));
        }

        [Fact]
        public void PluginUpdate_EncryptedFile_DecryptedWithPassword_ValidityAndMandatoryDates()
        {
            using var files = new TestFiles();
            // The fixture is stored encrypted with Password, so reading it also tests decryption.
            files.Write("plugin_updates.json", TestFiles.Encrypt(Password,
                @"{""version"":""2.1.0"",""start_time"":""2024-03-01"",""mandatory_from"":""2024-06-01"",
                   ""tekla"":{""title"":{""en"":""New""},""bullet_points"":{""en"":[""a"",""b""]}}}"));

            var update = new PluginUpdateClient(files.Path, Password).GetPluginUpdates().Result;
            Assert.Equal("2.1.0", update.Version);
            Assert.Equal(2, update.Tekla.BulletPoints["en"].Count());
            // The day before start_time is not valid, and start_time itself is. mandatory_from
            // counts from the start of its day, so noon that day is mandatory while the previous
            // day is not.
            Assert.False(update.IsValid(new DateTime(2024, 2, 29)));
            Assert.True(update.IsValid(new DateTime(2024, 3, 1)));
            Assert.False(update.IsMandatory(new DateTime(2024, 5, 31)));
            Assert.True(update.IsMandatory(new DateTime(2024, 6, 1, 12, 0, 0)));

            // .Result wraps the failure in an AggregateException, and GetBaseException unwraps it
            // to reach the CryptographicException.
            var wrongPassword = Assert.ThrowsAny<Exception>(() => new PluginUpdateClient(files.Path, "fedcba9876543210").GetPluginUpdates().Result);
            Assert.IsType<CryptographicException>(wrongPassword.GetBaseException());
        }

        [Fact]
        public void Unit_ConvertsBetweenUnitsOfOneKind()
        {
            // 2500 mm gives 2.5 m. The string "2" in km is parsed and gives 2000 m. Converting to
            // NOT_SET returns the value unchanged.
            Assert.Equal(2.5, (double)Unit.mm.ConvertTo(Unit.m, 2500));
            Assert.Equal(1.5, (double)Unit.m.ConvertTo(Unit.km, 1500), 9);
            Assert.Equal(2000.0, (double)Unit.km.ConvertTo(Unit.m, "2"), 9);
            Assert.Equal(7, Unit.mm.ConvertTo(Unit.NOT_SET, 7));
            // FromString accepts the upper-case full unit name. An unknown name gives NOT_SET
            // rather than throwing.
            Assert.Equal(Unit.km, Unit.NOT_SET.FromString("KILOMETER"));
            Assert.Equal(Unit.NOT_SET, Unit.NOT_SET.FromString("parsec"));
        }

        [Fact]
        public void Logger_WritesEventsIntoItsSoftwareFile()
        {
            using var files = new TestFiles();
            var folder = Path.Combine(files.Path, "logs");
            // CreateInstance must run before Instance is used. The file is named by the
            // upper-cased software name, and the Verbose event is not written, so exactly one line
            // is left.
            MeldatorLoggerFactory.CreateInstance(folder, "tekla");
            MeldatorLoggerFactory.Instance.GetLogger().Information("Inserted {Count} products", 3);
            MeldatorLoggerFactory.Instance.GetLogger().Verbose("dropped");

            var file = Assert.Single(Directory.GetFiles(folder, "TEKLA_*.log"));
            var line = Assert.Single(File.ReadAllLines(file));
            Assert.EndsWith("[Information] Inserted 3 products", line);
        }
    }
}
