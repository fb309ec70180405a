/*
 * Drives the hosted server's licence and file-less routes over HTTP through the shared
 * ServerFixture, whose Client, Dir, File and Project members supply the endpoint, a scratch folder
 * and input files. The licence in force grants no options, so the licence routes mostly report an
 * invalid or empty state in a successful answer; GetInfoModules answers 500 instead. The
 * ImportBulk and multipart export tests post forms built by the form helper and check the XML or
 * JSON that comes back. The Processing tests post file paths as JSON and check what the CAM
 * processor returns, including files it creates on disk.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using System.Xml.Linq;
using Sydevan.CAM.Common.Entities.Custom;
using Xunit;

namespace Sydevan.Tests._010
{
    /// <summary>
    /// Classes in the same collection run one after another, not in parallel, which matters because
    /// these tests change shared settings such as CustomSettings.
    /// </summary>
    [Collection("010 server")]
    public class LicenseAndFileLessTests
    {
        private readonly ServerFixture s;

        public LicenseAndFileLessTests(ServerFixture fixture)
        {
            s = fixture;
        }

        [Fact]
        public async Task LicenseRoutes_ShowTheRefusedLicence()
        {
            var page = await s.Client.GetAsync("/License");
            Assert.Equal("text/html", page.Content.Headers.ContentType.MediaType);

            // LicenseType 0 is accepted and answers result true with an empty options array.
            var info = await s.Client.GetFromJsonAsync<JsonElement>("/License/GetLicenseInfo?LicenseType=0");
            Assert.True(info.GetProperty("result").GetBoolean());
            Assert.Equal(0, info.GetProperty("options").GetArrayLength());

            // GetFromJsonAsync throws on a failure status, so an out-of-range type is answered
            // with success while the body carries result false and the message in errors.
            info = await s.Client.GetFromJsonAsync<JsonElement>("/License/GetLicenseInfo?LicenseType=99");
            Assert.False(info.GetProperty("result").GetBoolean());
            Assert.Contains("99 is not a valid licenseType", info.GetProperty("errors")[0].GetProperty("message").GetString());

            Assert.Empty(await s.Client.GetFromJsonAsync<Dictionary<string, string>>("/License/GetImportModules"));
            // Only this licence route shows the refusal as a 500 status.
            Assert.Equal(HttpStatusCode.InternalServerError, (await s.Client.GetAsync("/License/GetInfoModules?licType=0")).StatusCode);
        }

        [Fact]
        public async Task SetLicenseInfo_StoresTheLicenceInSettingsAndReportsItInvalid()
        {
            // The .alx file need not exist: its path is still stored in CustomSettings and written
            // to the settings file even though the licence is reported invalid.
            string alx = Path.Combine(s.Dir, "new.alx");
            var response = await s.Client.PostAsJsonAsync("/License/SetLicenseInfo", new { pathToAlx = alx, alxID = "7" });
            var body = await response.Content.ReadFromJsonAsync<JsonElement>();
            Assert.False(body.GetProperty("result").GetBoolean());
            Assert.Equal(alx, CustomSettings.Settings.pathToAlx);
            Assert.Contains("new.alx", File.ReadAllText(CustomSettings.Settings.pathToSettings));
        }

        /// <summary>
        /// Each tuple becomes one string part with the given field and file name, so several parts
        /// can share the field name files.
        /// </summary>
        private static MultipartFormDataContent form(params (string field, string file, string content)[] files)
        {
            var content = new MultipartFormDataContent();
            foreach (var (field, file, text) in files)
                content.Add(new StringContent(text), field, file);
            return content;
        }

        [Fact]
        public async Task ImportBulk_LeavesOutTheAjsonFieldMergesAndRenumbersKeys()
        {
            // The part under field base.ajson is left out; the three and two lines of the files
            // parts give keys 1 to 5, numbered on across files instead of starting again at 1, and
            // the .DXF file is merged with the .dxf one.
            var response = await s.Client.PostAsync("/FileLess/ImportBulk", form(
                ("files", "a.dxf", "A1\nA2\nA3"), ("base.ajson", "t.dxf", "T1"), ("files", "b.DXF", "B1\nB2")));
            var parts = XDocument.Parse(await response.Content.ReadAsStringAsync()).Descendants("Part");
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, parts.Select(x => (int)x.Attribute("Key")));
        }

        [Fact]
        public async Task ImportBulk_FirstFileDecidesTheType()
        {
            // A dxf followed by a txt gives two parts, so the txt is read the same way as the dxf.
            var response = await s.Client.PostAsync("/FileLess/ImportBulk", form(("files", "b.dxf", "B1"), ("files", "a.txt", "A1")));
            Assert.Equal(2, XDocument.Parse(await response.Content.ReadAsStringAsync()).Descendants("Part").Count());

            // With the txt first the same pair fails with 500, the first file's extension deciding
            // the import for all.
            response = await s.Client.PostAsync("/FileLess/ImportBulk", form(("files", "a.txt", "A1"), ("files", "b.dxf", "B1")));
            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        }

        [Theory]
        [InlineData("ExportBulk", "m.mj p.ppj")]
        [InlineData("ExportEdgebander", "e.EBJ")]
        public async Task MultipartExports_HandTheUploadsToTheExport(string route, string components)
        {
            // The project goes in as p.xml and each listed name as a small JSON part under the
            // same files field; the answer's path is the uploaded project's file name.
            var content = form(("files", "p.xml", File.ReadAllText(s.Project())));
            foreach (string name in components.Split(' '))
                content.Add(new StringContent("{\"Name\":\"C\"}"), "files", name);
            var response = await s.Client.PostAsync("/FileLess/" + route, content);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("p.xml", (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("path").GetString());
        }

        [Fact]
        public async Task Processing_HandsImportToTheCamProcessor()
        {
            // The created file is checked on disk, so the destination folder is made before the
            // call.
            string destination = Directory.CreateDirectory(Path.Combine(s.Dir, "out")).FullName;
            // Two lines in x.dxf give partCount 2, one part per line as with ImportBulk.
            var response = await s.Client.PostAsJsonAsync("/api/Processing/import/file",
                new { PathExternalFile = s.File("x.dxf", "P1\nP2"), PathTemplateFile = s.File("t.ajson", "{}"), DestinationDirectory = destination });
            var body = await response.Content.ReadFromJsonAsync<JsonElement>();
            Assert.Equal(2, body.GetProperty("partCount").GetInt32());
            Assert.True(File.Exists(body.GetProperty("createdFiles")[0].GetString()));
        }

        [Theory]
        [InlineData("cnc")]
        [InlineData("saw")]
        [InlineData("strategy")]
        [InlineData("edgebander")]
        public async Task Processing_HandsExportsToTheCamProcessor(string route)
        {
            // One JSON file fills every path field, so the same body serves all four export
            // routes.
            string json = s.File("c.json", "{\"Name\":\"M\"}");
            var response = await s.Client.PostAsJsonAsync("/api/Processing/export/" + route, new
            {
                PathProjectFile = s.Project(), PathMachineFile = json, PathProductionPostFile = json, PathProductionStrategy = json, PathEdgebander = json
            });
            var body = await response.Content.ReadFromJsonAsync<JsonElement>();
            Assert.True(body.GetProperty("success").GetBoolean());
        }
    }
}
