/*
 * Tests the process-wide settings: a JSON file per test in a fresh temp folder, with defaults,
 * saving, upgrading older files, the command-line path and temp copy, and a file watcher that
 * reloads. Also covers the Serilog configuration driven by LogPath and the level switch, and the
 * global counter read from a file or an HTTP endpoint. Every init replaces the static
 * CustomSettings.Settings, which the counter and logger then read. Dispose resets the static
 * command-line arguments and removes the folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Serilog;
using Serilog.Events;
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.Common.Entities.Custom;
using Sydevan.CAM.Common.GlobalCounter;
using Sydevan.CAM.Utilities;
using Xunit;

namespace Sydevan.Tests._001
{
  // The shared settings, the logger and the global counter are process-wide: their tests run one at a time.
  [CollectionDefinition("001 settings", DisableParallelization = true)]
  public class SettingsCollection { }

  [Collection("001 settings")]
  public class SettingsTests : IDisposable
  {
    /// <summary>
    /// xUnit creates a new class instance per fact, so each test gets its own uniquely named
    /// folder.
    /// </summary>
    private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "sydevan001-" + Guid.NewGuid().ToString("N"))).FullName;
    private string SettingsFile => Path.Combine(dir, "generalSettings.json");

    public void Dispose()
    {
      // A test replaces the static arguments, so they are reset here. Deletion ignores
      // IOException, for files still held open.
      CommandLineArguments.Arguments = new CommandLineArguments();
      try { Directory.Delete(dir, true); } catch (IOException) { }
    }

    [Fact]
    public void NoFileWritesTheEmbeddedDefaultsAndShares()
    {
      // With no file present, init writes the embedded defaults to the path and publishes the
      // instance as CustomSettings.Settings.
      var settings = new CustomSettings().init(SettingsFile);

      Assert.Same(settings, CustomSettings.Settings);
      Assert.True(File.Exists(SettingsFile));
      Assert.Equal("Office2019White", settings.selectedTheme);
      Assert.Equal(Assembly.GetAssembly(typeof(CustomSettings)).GetName().Version.ToString(), settings.Version);
      Assert.Equal(CounterSourceType.File, settings.CounterConfiguration.SourceType);
    }

    [Fact]
    public void SavedValuesAreReadBack()
    {
      var settings = new CustomSettings().init(SettingsFile);
      settings.comFolder = "COM-X";
      // Templates are keyed by extension without regard to case, so ".DXF" is found again through
      // ".dxf".
      settings.setStd("a.ajson", ".DXF");

      var loaded = new CustomSettings().init(SettingsFile);

      Assert.Equal("COM-X", loaded.comFolder);
      Assert.Equal("a.ajson", loaded.getTemp(".dxf"));
      Assert.True(loaded.isAStdTemp("a.ajson"));
      // setStd with the same path again clears it.
      loaded.setStd("a.ajson", ".DXF");
      Assert.Null(new CustomSettings().init(SettingsFile).stdDXF);
    }

    [Fact]
    public void OlderFileIsUpgraded()
    {
      // An old-format file: "pyxcam" moves to stdPYXCAM, missing extensions are added, and unset
      // values take their defaults. GlobalCounterPath and FailOnBadRead move into
      // CounterConfiguration, and the upgrade is recorded in static flags.
      File.WriteAllText(SettingsFile, "{\"Version\":\"0.9.0.0\",\"stdTemplate\":{\"pyxcam\":\"p.ajson\"},\"GlobalCounterPath\":\"c.data\",\"FailOnBadRead\":true}");

      var settings = new CustomSettings().init(SettingsFile);

      Assert.Equal("p.ajson", settings.stdPYXCAM);
      Assert.True(settings.stdTemplate.ContainsKey(".XXL") && settings.stdTemplate.ContainsKey(".CIX"));
      Assert.Equal("Office2019White", settings.selectedTheme);
      Assert.Equal(@"C:\sydevan\LOG", settings.LogPath);
      Assert.Equal("c.data", settings.CounterConfiguration.FilePath);
      Assert.True(settings.CounterConfiguration.FailOnBadRead);
      Assert.True(CustomSettings.VersionUpdated);
      Assert.Equal("0.9.0.0", CustomSettings.PreviousVersion);
    }

    [Fact]
    public void CommandLinePathWinsAndTempCopyReplacesTheFile()
    {
      var other = Path.Combine(dir, "cmd", "generalSettings.json");
      // --settings overrides the path passed to init, and "--port=5050" is parsed into Port.
      CommandLineArguments.Arguments = CommandLineArguments.Parse(new[] { "--settings", other, "--port=5050" });
      Assert.Equal(5050, CommandLineArguments.Arguments.Port);
      var temp = Path.Combine(Path.GetTempPath(), "SYDEVAN/CADIMPORT", "generalSettings.json");
      Directory.CreateDirectory(Path.GetDirectoryName(temp));
      // A settings copy in the SYDEVAN/CADIMPORT temp folder takes precedence. Once read, it is
      // deleted, and nothing is written at SettingsFile.
      File.WriteAllText(temp, "{\"comFolder\":\"FROM-TEMP\"}");

      var settings = new CustomSettings().init(SettingsFile);

      Assert.Equal(other, settings.pathToSettings);
      Assert.Equal("FROM-TEMP", settings.comFolder);
      Assert.False(File.Exists(temp));
      Assert.False(File.Exists(SettingsFile));
    }

    [Fact]
    public void WatcherReportsChangesOfTheSettingsFile()
    {
      var settings = new CustomSettings().init(SettingsFile);
      // Watching a missing file throws. Without an argument the watcher follows the loaded
      // settings file.
      Assert.Throws<FileNotFoundException>(() => settings.InitializeWatcher(Path.Combine(dir, "missing.json")));

      settings.InitializeWatcher();
      using var changed = new ManualResetEventSlim();
      settings.watcher.Changed += (_, e) => changed.Set();
      File.AppendAllText(SettingsFile, " ");

      Assert.True(changed.Wait(TimeSpan.FromSeconds(10)));
      settings.Dispose();
    }

    [Fact]
    public void ChangedSettingsFileIsReloaded()
    {
      File.WriteAllText(SettingsFile, "{\"comFolder\":\"COM-A\"}");
      var settings = new CustomSettings().init(SettingsFile);
      settings.InitializeWatcher();

      // Another program changes one letter in place, so the file stays whole JSON throughout.
      using (var file = new FileStream(SettingsFile, FileMode.Open, FileAccess.Write, FileShare.ReadWrite))
      {
        // Moves to the byte after "COM-" and overwrites 'A' with 'B'.
        file.Seek("{\"comFolder\":\"COM-".Length, SeekOrigin.Begin);
        file.WriteByte((byte)'B');
      }

      // The reload replaces the shared instance, so the test polls CustomSettings.Settings rather
      // than the local variable.
      Assert.True(SpinWait.SpinUntil(() => CustomSettings.Settings.comFolder == "COM-B", TimeSpan.FromSeconds(10)));
      settings.Dispose();
    }

    [Fact]
    public void LoggerWritesTheDailyFileInLogPathAtTheSwitchLevel()
    {
      // LogPath must be set on the shared settings before the configuration is built, because the
      // daily CI-*.log file is placed there.
      new CustomSettings().init(SettingsFile).LogPath = dir;
      var logger = LogSettings.GetLoggerConfiguration().CreateLogger();
      try
      {
        logger.Information("shown-001");
        // levelSwitch is shared: raising it to Warning suppresses the next Information. Finally
        // restores Verbose for later tests.
        LogSettings.levelSwitch.MinimumLevel = LogEventLevel.Warning;
        logger.Information("hidden-001");
        logger.Warning("warned-001");
      }
      finally
      {
        // Disposing flushes the file sink before the file is read back.
        logger.Dispose();
        LogSettings.levelSwitch.MinimumLevel = LogEventLevel.Verbose;
      }

      var file = Directory.GetFiles(dir, "CI-*.log").Single();
      string text;
      using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        text = new StreamReader(stream).ReadToEnd();
      Assert.Contains("shown-001", text);
      Assert.Contains("warned-001", text);
      Assert.DoesNotContain("hidden-001", text);
    }

    [Fact]
    public void FileCounterCountsOnFromTheStoredNumber()
    {
      new CustomSettings().init(SettingsFile);
      var path = Path.Combine(dir, "counter", "GlobalCounter.data");
      // With FailOnBadRead, a missing file throws at creation. Otherwise creation writes "0".
      Assert.Throws<GlobalCounterException>(() => CounterSourceFactory.CreateCounterSource(new CounterConfiguration { FilePath = path, FailOnBadRead = true }));

      var config = new CounterConfiguration { SourceType = CounterSourceType.File, FilePath = path };
      var source = CounterSourceFactory.CreateCounterSource(config);
      Assert.Equal("0", File.ReadAllText(path));
      File.WriteAllText(path, "41");
      // GetNumber reads the stored value, adds one and writes it back: 41 becomes 42.
      Assert.Equal(42, source.GetNumber());
      Assert.Equal("42", File.ReadAllText(path));

      // Unreadable content restarts from zero unless the shared settings forbid it.
      File.WriteAllText(path, "x");
      Assert.Equal(1, source.GetNumber());
      File.WriteAllText(path, "x");
      // Setting the flag on the shared settings, not on the config the source was built from, is
      // what makes the bad read throw.
      CustomSettings.Settings.CounterConfiguration.FailOnBadRead = true;
      Assert.Throws<GlobalCounterException>(() => source.GetNumber());

      // The static GlobalCounter reads the same file: 7 becomes 8.
      GlobalCounter.Initialize(config);
      File.WriteAllText(path, "7");
      Assert.Equal(8, GlobalCounter.GetNumber());
    }

    [Fact]
    public void ApiCounterReadsABareNumberOrAJsonPath()
    {
      // Binding port 0 obtains a free port, which is released for the HttpListener.
      var probe = new TcpListener(IPAddress.Loopback, 0);
      probe.Start();
      int port = ((IPEndPoint)probe.LocalEndpoint).Port;
      probe.Stop();
      var url = $"http://127.0.0.1:{port}/";
      using var listener = new HttpListener();
      listener.Prefixes.Add(url);
      listener.Start();
      // The server answers one request per body, in order: a bare number, a JSON body with the
      // path, and a JSON body without it.
      var bodies = new[] { "17", "{\"data\":{\"counter\":\"12\"}}", "{\"data\":{}}" };
      var server = new Thread(() =>
      {
        foreach (var body in bodies)
        {
          var context = listener.GetContext();
          var bytes = Encoding.UTF8.GetBytes(body);
          context.Response.OutputStream.Write(bytes, 0, bytes.Length);
          context.Response.Close();
        }
      }) { IsBackground = true };
      server.Start();

      // Each call builds a new source. The third response lacks $.data.counter and throws. After
      // Stop the request fails and also throws.
      Func<ICounterSource> source = () => CounterSourceFactory.CreateCounterSource(new CounterConfiguration { SourceType = CounterSourceType.Api, ApiEndpointUrl = url, ApiJsonPath = "$.data.counter" });
      Assert.Equal(17, source().GetNumber());
      Assert.Equal(12, source().GetNumber());
      Assert.Throws<GlobalCounterException>(() => source().GetNumber());
      listener.Stop();
      Assert.Throws<GlobalCounterException>(() => source().GetNumber());
    }
  }
}
