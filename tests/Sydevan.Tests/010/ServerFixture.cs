/*
 * Starts the REST host once for a collection of tests and stops it afterwards. xUnit calls
 * InitializeAsync before the first test and DisposeAsync after the last one. The settings are
 * placed in the static CustomSettings.Settings before the host is built, and they point logs and
 * the settings file into the temp folder. Tests write their inputs there through File and Project
 * and call the server through Client.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using CI_RestServer;
using Microsoft.Extensions.Hosting;
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.Common.Entities.Custom;
using Xunit;

namespace Sydevan.Tests._010
{
    /// <summary>
    /// The server as Program hosts it (CreateHostBuilder), on a free localhost port, with settings in a temp folder.
    /// It starts behind the licence check of Main, which the refusing licence never passes.
    /// </summary>
    public class ServerFixture : IAsyncLifetime
    {
        /// <summary>
        /// Created when the fixture is constructed and deleted recursively in DisposeAsync.
        /// </summary>
        public string Dir { get; } = Directory.CreateTempSubdirectory("cam010-").FullName;
        public HttpClient Client { get; private set; }
        private IHost host;

        public string File(string name, string content)
        {
            string path = Path.Combine(Dir, name);
            System.IO.File.WriteAllText(path, content);
            return path;
        }

        /// <summary>
        /// A GUID name gives every call a new project file.
        /// </summary>
        public string Project() => File(Guid.NewGuid() + ".xml",
            "<SydevanOptimizerProject><PartCollection><PartFile><PartList><Part Key=\"1\" /></PartList></PartFile></PartCollection></SydevanOptimizerProject>");

        public async Task InitializeAsync()
        {
            var settings = new CustomSettings { pathToSettings = Path.Combine(Dir, "generalSettings.json"), LogPath = Dir };
            // Adds the script constant FEED with the value 10, typed as Int32.
            settings.ConstantValues.Add(new JavaScriptConstant { Name = "FEED", Value = "10", TypeName = SupportedTypes.Int32 });
            CustomSettings.Settings = settings;

            // Binding to port 0 picks a free port; the listener is stopped so that the host can
            // bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = Program.CreateHostBuilder(port).Build();
            await host.StartAsync();
            Client = new HttpClient { BaseAddress = new Uri($"http://localhost:{port}") };
        }

        public async Task DisposeAsync()
        {
            Client.Dispose();
            await host.StopAsync();
            host.Dispose();
            // The folder is deleted last, after the host that was given it has stopped.
            Directory.Delete(Dir, true);
        }
    }

    /// <summary>
    /// Tests in this collection share one fixture and run one at a time.
    /// </summary>
    [CollectionDefinition("010 server", DisableParallelization = true)]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
