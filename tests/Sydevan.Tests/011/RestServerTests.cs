/*
 * Runs one real RestServer per test class through an xUnit class fixture and registers handlers by
 * path prefix. It then sends HTTP requests with HttpClient and checks the answers: the JSON
 * envelope Response.Data, XML, flat text and raw bodies. The class joins the "Sydevan.Data serial"
 * collection because it switches the static FlatFileParser delegates and RestServer.ValidLicense,
 * and it restores each of them in finally. Query arguments and POST bodies fill an Args instance,
 * which the handlers read.
 */
using Sydevan.Data.Formats;
using Sydevan.Data.Interfaces;
using Sydevan.Rest;
using Sydevan.Rest.Query;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Xunit;

namespace Sydevan.Tests.SydevanRest
{
    public class Row
    {
        public string A { get; set; }
        /// <summary>
        /// B is nullable, so a posted row without a B element keeps null.
        /// </summary>
        public decimal? B { get; set; }
    }

    public class Args
    {
        public string Name { get; set; }
        public decimal? Limit { get; set; }
        public string FileName { get; set; }
        public List<Row> Body { get; set; }
    }

    /// <summary>A handler as the stock side registers them: parameters in, a result out.</summary>
    public class TestAction : IAction
    {
        /// <summary>
        /// Parameters starts as an empty Args for the server to fill; Execute casts it back to Args
        /// and stores the handler's return value as Result.
        /// </summary>
        public object Parameters { get; set; } = new Args();
        public Func<Args, object> Run;
        public object Result { get; private set; }
        public string ContentType { get; set; }
        public bool TryNext { get; set; }
        public void Execute() => Result = Run((Args)Parameters);
    }

    /// <summary>One server per test run, on a free port of this machine, with the handlers registered once.</summary>
    public class RestServerFixture
    {
        public readonly HttpClient Client;

        public RestServerFixture()
        {
            // Listening on port 0 and stopping again yields a free port number for the server to
            // take.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var rows = new List<Row> { new Row { A = "x", B = 1 }, new Row { A = "y", B = 2 } };
            // The handler gets the path after its prefix. For "t/x/y" the "/t" handler sees "x/y"
            // and sets TryNext, so the request passes on to "/t/x", which sees "y".
            RestServer.AddActionsHandler("/t", rest => new TestAction { TryNext = rest.StartsWith("x"), Run = a => "short:" + rest });
            RestServer.AddActionsHandler("/t/x", rest => new TestAction { Run = a => "long:" + rest });
            RestServer.AddActionsHandler("/args", rest => new TestAction { Run = a => a });
            RestServer.AddActionsHandler("/rows", rest => new TestAction { Run = a => rows });
            RestServer.AddActionsHandler("/body", rest => new TestAction { Run = a => a.Body });
            RestServer.AddActionsHandler("/html", rest => new TestAction { ContentType = "text/html", Run = a => "<p>" + a.Name + "</p>" });
            // The thrown exception wraps an inner one; the test expects the inner message in the
            // answer.
            RestServer.AddActionsHandler("/fail", rest => new TestAction { Run = a => throw new InvalidOperationException("boom", new Exception("inner boom")) });
            RestServer.AddActionsHandler("/htmlfail", rest => new TestAction { ContentType = "text/html", Run = a => throw new InvalidOperationException("html boom") });
            RestServer.AddActionsHandler("/htmlnone", rest => new TestAction { ContentType = "text/html", Run = a => null });
            // Request logging would go to the console, which other tests capture.
            Environment.SetEnvironmentVariable("Logging__LogLevel__Default", "Warning");
            RestServer.Start(port);

            Client = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{port}/"), Timeout = TimeSpan.FromSeconds(20) };
            // This polls up to 100 times, 100 ms apart, until the server answers any request. A
            // refused connection surfaces as AggregateException from Wait, while a 404 still
            // counts as ready.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    Client.GetAsync("/none").Wait();
                    return;
                }
                catch (AggregateException)
                {
                    Thread.Sleep(100);
                }
            }
        }
    }

    [Collection("Sydevan.Data serial")]
    public class RestServerTests : IClassFixture<RestServerFixture>
    {
        readonly HttpClient client;

        public RestServerTests(RestServerFixture fixture)
        {
            client = fixture.Client;
        }

        /// <summary>
        /// With no body this sends a GET, otherwise a POST with the given content type; it blocks
        /// on Result.
        /// </summary>
        HttpResponseMessage Send(string url, string body = null, string contentType = null)
        {
            var request = new HttpRequestMessage(body == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (body != null)
            {
                request.Content = new StringContent(body, Encoding.UTF8, contentType);
            }
            return client.SendAsync(request).Result;
        }

        string Text(string url, string body = null, string contentType = null) => Send(url, body, contentType).Content.ReadAsStringAsync().Result;

        /// <summary>
        /// Data throws if the answer is not the JSON envelope, which also catches a wrong output
        /// format.
        /// </summary>
        JToken Data(string url, string body = null, string contentType = null) => JObject.Parse(Text(url, body, contentType))["Response"]["Data"];

        [Fact]
        public void ShorterPrefixFirstAndTryNextPassesOn()
        {
            // Traced through the two "/t" handlers registered above; no handler matches "nothing",
            // so the answer is 404.
            Assert.Equal("short:abc", (string)Data("t/abc?accept=json"));
            Assert.Equal("long:y", (string)Data("t/x/y?accept=json"));
            Assert.Equal(HttpStatusCode.NotFound, Send("nothing").StatusCode);
        }

        [Fact]
        public void QueryArgumentsFillParametersAndTheRestFilters()
        {
            // Query names match case-insensitively, so "limit" fills Limit, parsed as 2.5. In the
            // rows request B is not an Args property, so B=2 filters the rows: only "y" is left,
            // and TotalCount counts after filtering.
            var args = Data("args?Name=n1&limit=2.5&accept=json");
            Assert.Equal("n1", (string)args["Name"]);
            Assert.Equal(2.5m, (decimal)args["Limit"]);

            var answer = JObject.Parse(Text("rows?B=2&accept=json"))["Response"];
            Assert.Equal("y", (string)answer["Data"].Single()["A"]);
            Assert.Equal(1, (int)answer["Arg"]["TotalCount"]);
        }

        [Fact]
        public void PostBodiesAreReadAsXmlJsonAndFlatText()
        {
            // XML rows come as Row elements under Request, and JSON rows come as Request.Rows.
            // Flat text picks its parser from the parser argument and needs AllowTextInput.
            var xml = Data("body?accept=json", "<Request><Row><A>a</A><B>1</B></Row><Row><A>b</A></Row></Request>", "application/xml");
            Assert.Equal(new[] { "a", "b" }, xml.Select(x => (string)x["A"]));
            Assert.Equal(1, (int)xml[0]["B"]);

            var json = Data("body?accept=json", "{\"Request\":{\"Rows\":[{\"A\":\"j\",\"B\":3}]}}", "application/json");
            Assert.Equal(3, (int)json.Single()["B"]);

            FlatFileParser.AllowTextInput = () => true;
            try
            {
                var flat = Data("body?parser=Csv&accept=json", "A,B\r\nc,4\r\nd,5", "text/plain");
                Assert.Equal(new[] { "c", "d" }, flat.Select(x => (string)x["A"]));
            }
            finally
            {
                FlatFileParser.AllowTextInput = () => false;
            }
        }

        [Fact]
        public void AnswersAsXmlFlatTextAndRaw()
        {
            // With accept=text/xml, each row becomes a Rows element under the root. A flat format
            // named in accept needs AllowTextOutput; with it off, Tab answers with the refusal
            // text.
            var xml = XDocument.Parse(Text("rows?accept=text/xml"));
            Assert.Equal(new[] { "x", "y" }, xml.Root.Elements("Rows").Select(x => (string)x.Element("A")));

            FlatFileParser.AllowTextOutput = () => true;
            try
            {
                Assert.Equal("A;B\r\nx;1\r\ny;2\r\n", Text("rows?accept=Semicolon"));
            }
            finally
            {
                FlatFileParser.AllowTextOutput = () => false;
            }
            Assert.Contains("Text based output files are not available!", Text("rows?accept=Tab"));

            // With no accept argument and the action's ContentType set, the result is sent raw
            // with that media type.
            var raw = Send("html?Name=hi");
            Assert.Equal("text/html", raw.Content.Headers.ContentType.MediaType);
            Assert.Equal("<p>hi</p>", raw.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void ErrorsAndRefusedLicenceAnswerInKind()
        {
            // In JSON, a failure comes back as one Data item with Error true and the inner
            // message, and the status is 500. A raw content type answers 500 with the message as
            // the body. A null raw result gives 200 and an empty body.
            var error = Data("fail?accept=json").Single();
            Assert.True((bool)error["Error"]);
            Assert.Equal("inner boom", (string)error["Message"]);
            Assert.Equal(HttpStatusCode.InternalServerError, Send("fail?accept=json").StatusCode);

            var raw = Send("htmlfail");
            Assert.Equal(HttpStatusCode.InternalServerError, raw.StatusCode);
            Assert.Equal("html boom", raw.Content.ReadAsStringAsync().Result);
            raw = Send("htmlnone");
            Assert.Equal(HttpStatusCode.OK, raw.StatusCode);
            Assert.Equal("", raw.Content.ReadAsStringAsync().Result);

            // ValidLicense returning false makes the server answer 500 with a plain message. It is
            // restored to null, the state the other tests run in.
            RestServer.ValidLicense = () => false;
            try
            {
                var refused = Send("args?accept=json");
                Assert.Equal(HttpStatusCode.InternalServerError, refused.StatusCode);
                Assert.Equal("Could not validate license", refused.Content.ReadAsStringAsync().Result);
            }
            finally
            {
                RestServer.ValidLicense = null;
            }
        }

        [Fact]
        public void AnswerCopyIsWrittenOnlyInsideTheWorkingFolder()
        {
            // A bare fileName writes a copy of the answer to the working folder. An absolute temp
            // path still gets the answer but must not create a file.
            var inside = "copy-" + Guid.NewGuid().ToString("N") + ".json";
            var outside = System.IO.Path.Combine(System.IO.Path.GetTempPath(), inside);
            try
            {
                Assert.Equal("n1", (string)Data("args?Name=n1&accept=json&fileName=" + inside)["Name"]);
                Assert.Contains("n1", System.IO.File.ReadAllText(inside));
                Assert.Equal("n1", (string)Data("args?Name=n1&accept=json&fileName=" + Uri.EscapeDataString(outside))["Name"]);
                Assert.False(System.IO.File.Exists(outside));
            }
            finally
            {
                System.IO.File.Delete(inside);
                System.IO.File.Delete(outside);
            }
        }

        [Fact]
        public void StartFailsWhenThePortIsTaken()
        {
            // Starting again on the port the fixture's server holds must throw.
            Assert.ThrowsAny<Exception>(() => RestServer.Start(client.BaseAddress.Port));
        }
    }

    public class QueryParametersTests
    {
        [Fact]
        public void SortPagesAndFindsByKey()
        {
            var rows = new[] { new Row { A = "b", B = 1 }, new Row { A = "a", B = 2 }, new Row { A = "a", B = 3 } }.AsQueryable();
            // Sorted by A and then B descending, the rows are (a,3), (a,2), (b,1). Skip 1 and Take
            // 1 leave (a,2), so B is 2.
            var page = new QueryParameters { OrderBy = "A,B desc", Skip = 1, Take = 1 }.Apply(rows).Cast<Row>().Single();
            Assert.Equal(2, page.B);
        }
    }
}
