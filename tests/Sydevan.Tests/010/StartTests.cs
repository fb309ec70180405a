/*
 * Runs the server assembly as a separate process from a temp working folder. The folder's settings
 * point the licence at a file that is never created. The test expects the process to log the
 * refusal and exit with code 0 within a minute.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;

namespace Sydevan.Tests._010
{
    public class StartTests
    {
        [Fact]
        public void Main_WithTheRefusingLicence_LogsAndExits()
        {
            string dir = Directory.CreateTempSubdirectory("cam010-start-").FullName;
            // The settings file is written under TestFiles in the working folder that the process
            // is given.
            Directory.CreateDirectory(Path.Combine(dir, "TestFiles"));
            File.WriteAllText(Path.Combine(dir, "TestFiles", "generalSettings.json"),
                JsonSerializer.Serialize(new { LogPath = Path.Combine(dir, "log"), pathToAlx = Path.Combine(dir, "none.alx") }));

            // The last argument, 5001, is the port passed to the server's Main.
            using var process = Process.Start(new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "CI_RestServer.dll")}\" 5001")
            {
                WorkingDirectory = dir,
                RedirectStandardOutput = true
            });
            Assert.True(process.WaitForExit(60_000));
            Assert.Equal(0, process.ExitCode);
            // Exactly one log file is expected in the log folder named in the settings.
            Assert.Contains("No valid Alx found", File.ReadAllText(Directory.GetFiles(Path.Combine(dir, "log")).Single()));
            Directory.Delete(dir, true);
        }
    }
}
