/*
 * Calls the self-hosted /CI routes through the shared ServerFixture and checks status codes, JSON
 * error bodies and side effects on disk and in CustomSettings. Without an active key the export
 * and import routes answer 500 with success false, and the import routes leave the project file
 * and scratch folder as they were. The post helper sends a JSON body and parses the reply only
 * when it is not empty. ExportSAW checks its constants against those defined in settings, and
 * ConvertCAD checks the export type before the licence.
 */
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
    [Collection("010 server")]
    public class RouteTests
    {
        private readonly ServerFixture s;

        public RouteTests(ServerFixture fixture)
        {
            s = fixture;
        }

        /// <summary>
        /// An empty reply gives default(JsonElement), which has no properties to read, so only
        /// callers that expect a body look into it.
        /// </summary>
        private async Task<(HttpStatusCode, JsonElement)> post(string route, object body)
        {
            var response = await s.Client.PostAsJsonAsync(route, body);
            string text = await response.Content.ReadAsStringAsync();
            return (response.StatusCode, text.Length > 0 ? JsonDocument.Parse(text).RootElement : default);
        }

        [Fact]
        public async Task GetVersion_AnswersOnTheHostedPort()
        {
            string version = await s.Client.GetStringAsync("/CI/GetVersion");
            // The answer must equal the CI_RestServer assembly's version string.
            Assert.Equal(typeof(CI_RestServer.Program).Assembly.GetName().Version.ToString(), version);
        }

        [Theory]
        [InlineData("ExportCAD")]
        [InlineData("ExportSAW")]
        [InlineData("ExportCADStrategy")]
        [InlineData("ExportCADEdgeBander")]
        public async Task SelfHostExports_RefuseWithoutActiveKey(string route)
        {
            // Every path field gets one of two files, so one body serves all four export routes.
            string project = s.Project(), json = s.File("c.json", "{}");
            var (status, body) = await post("/CI/" + route, new
            {
                pathXML = project, templMach = json, templPP = json, pathMach = json, pathPP = json, pathStrategy = json, pathEdgeBander = json,
                constants = new[] { new { Name = "FEED", Value = "20" } }
            });
            Assert.Equal(HttpStatusCode.InternalServerError, status);
            Assert.False(body.GetProperty("success").GetBoolean());
            // Here errors is a single string; ConvertCAD answers with an array instead.
            Assert.Equal("No active key is present", body.GetProperty("errors").GetString());
        }

        [Fact]
        public async Task SelfHostImports_RefuseWithoutActiveKey()
        {
            // The project's text is kept to prove that the refused ImportCADXML does not rewrite
            // it.
            string project = s.Project(), before = System.IO.File.ReadAllText(project);
            var (status, body) = await post("/CI/ImportCAD", new { pathXML = s.File("a.dxf", "P1"), pathTempl = s.File("t.ajson", "{}"), destFolder = s.Dir });
            Assert.Equal(HttpStatusCode.InternalServerError, status);
            Assert.False(body.GetProperty("success").GetBoolean());
            // No .stkx file may appear in the scratch folder after a refused ImportCAD.
            Assert.Empty(Directory.GetFiles(s.Dir, "*.stkx"));

            (status, _) = await post("/CI/ImportCADXML", new { pathXML = project, pathTempl = s.File("t.ajson", "{}") });
            Assert.Equal(HttpStatusCode.InternalServerError, status);
            Assert.Equal(before, System.IO.File.ReadAllText(project));
        }

        [Fact]
        public async Task ExportSaw_TakesOnlyConstantsDefinedInSettings()
        {
            // FEED is defined and NOPE is not, so the whole call fails and the stored FEED value
            // stays 10 instead of taking 20.
            var (status, body) = await post("/CI/ExportSAW", new { pathXML = s.Project(), constants = new[] { new { Name = "FEED", Value = "20" }, new { Name = "NOPE", Value = "1" } } });
            Assert.Equal(HttpStatusCode.InternalServerError, status);
            Assert.Contains("which NOPE was not", body.GetProperty("errors").GetString());
            Assert.Equal("10", CustomSettings.Settings.ConstantValues.Single().Value);
        }

        [Theory]
        [InlineData(1, "No active key is present")]
        [InlineData(0, "Export type given is: STKX")]
        public async Task ConvertCad_ChecksTypeThenLicence(int exportType, string error)
        {
            // Type 0 is refused by name; type 1 passes the type check and fails on the missing
            // key, which shows the type is checked first.
            var (status, body) = await post("/CI/ConvertCAD", new { pathXML = s.File("p.btlx", "P1"), destFolder = s.Dir, ExportType = exportType });
            Assert.Equal(HttpStatusCode.InternalServerError, status);
            Assert.False(body.GetProperty("success").GetBoolean());
            Assert.Contains(body.GetProperty("errors").EnumerateArray(), x => x.GetString().Contains(error));
        }
    }
}
