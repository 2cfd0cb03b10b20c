/*
 * Covers small helpers used by the plugin base: precedence between user tokens, zip extraction
 * filtered by extension and the removal of a broken archive, camelCase JSON round-tripping through
 * the file parser, the fallback when the element-type filter file is missing, and the drop handler
 * passing data to its callback. Each test builds its own objects and temporary files, so the tests
 * share no state.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Autodesk.Revit.UI;
using Garnonex.Plugin.Base.Application.Helpers;
using Garnonex.Plugin.Base.Application.Helpers.FileReader;
using Garnonex.Plugin.Base.Application.UserSettings;
using Garnonex.Plugin.Base.Filtering;
using Garnonex.Plugin.Base.RevitOverrides;
using Garnonex.Plugin.Base.Services;
using Garnonex.Plugin.Base.Services.Errors;
using Xunit;

namespace Garnonex.Tests
{
    public class HelperTests
    {
        [Fact]
        public void UserToken_ChorusOrGarnonexTokenWinsOverSource()
        {
            var tokens = new UserTokenService();
            // The source token is returned on its own until UpdateGarnonexUserToken sets a token,
            // after which that token wins.
            tokens.UpdateSourceUserToken("source");
            Assert.Equal("source", tokens.GetLatestToken());
            tokens.UpdateGarnonexUserToken("garnonex");
            Assert.Equal("garnonex", tokens.GetLatestToken());
        }

        [Fact]
        public void Unzip_ListsExtractedFilesByExtension_AndDeletesABrokenArchive()
        {
            string folder = Directory.CreateTempSubdirectory().FullName;
            string zip = Path.Combine(folder, "tags.zip");
            // Two empty entries are written. Only the .rfa one should come back, because the
            // extension list passed to Unzip holds just .rfa.
            using (var archive = ZipFile.Open(zip, ZipArchiveMode.Create))
            {
                archive.CreateEntry("Door Tag.rfa");
                archive.CreateEntry("readme.txt");
            }
            var logger = new RecordingLogger();
            var helper = new ZipHelper(logger);

            var files = helper.Unzip(zip, Path.Combine(folder, "out"), new List<string> { ".rfa" });
            Assert.Equal(new[] { Path.Combine(folder, "out", "Door Tag.rfa") }, files);

            // Overwriting the archive with plain text makes extraction fail. Unzip then returns
            // nothing, deletes the archive and logs exactly one error.
            File.WriteAllText(zip, "not a zip");
            Assert.Empty(helper.Unzip(zip, Path.Combine(folder, "other"), new List<string> { ".rfa" }));
            Assert.False(File.Exists(zip));
            Assert.Single(logger.Errors);
        }

        [Fact]
        public void FileParser_ReadsJsonWrittenCamelCase()
        {
            string file = Path.GetTempFileName();
            // SerializerWrapper writes property names in camelCase, so the file holds blackList
            // rather than BlackList. ParseJson still maps it back onto the property.
            File.WriteAllText(file, new SerializerWrapper().Serialize(new ElementTypeFilter { BlackList = { "Rooms" } }));

            Assert.Contains("\"blackList\"", new FileParser().ReadFile(file));
            Assert.Equal(new[] { "Rooms" }, new FileParser().ParseJson<ElementTypeFilter>(file).BlackList);
        }

        [Fact]
        public void UserSettings_MissingFilter_ShowsPathAndUsesEmptyBlacklist()
        {
            var model = new TestModel();
            // An empty temporary folder as the asset location guarantees that
            // ElementTypeFilter.json is absent. The settings therefore show a dialog naming that
            // full path and fall back to an empty blacklist.
            model.Settings.AssetLocation = Directory.CreateTempSubdirectory().FullName;

            var filter = new UserSettings(model.Settings, new FileParser(), new ErrorDailogService()).ElementTypeFilter;

            Assert.Empty(filter.BlackList);
            Assert.Contains(TaskDialog.Shown, d => d.MainContent.Contains(Path.Combine(model.Settings.AssetLocation, "ElementTypeFilter.json")));
        }

        [Fact]
        public void DropHandler_HandsTheDroppedDataOn()
        {
            object dropped = null;
            // Execute gets null as its first argument and the dropped path as its second. The
            // callback records the path and returns true.
            new DropHandler(new RecordingLogger(), data => { dropped = data; return true; }).Execute(null, "family.rfa");
            Assert.Equal("family.rfa", dropped);
        }
    }
}
