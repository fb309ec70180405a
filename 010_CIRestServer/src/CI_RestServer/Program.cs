/*
 * Starts the REST host after checking the licence, and the process exits when the licence registry
 * is invalid or its support date is earlier than the build date. On success, the registry is
 * handed to CIController as the shared default. Two file watchers then keep it current: a settings
 * change reloads the licence and rebuilds the licence-file watcher, and a licence-file change
 * reloads the licence and then re-reads the settings. The listening port comes from the parsed
 * command-line options, then the first raw argument, then 5001, and the web host runs until
 * shutdown.
 */
using System;
using System.IO;
using System.Runtime;
using Sydevan.CAM.Utilities;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Hosting;
using SelfHost;
using Serilog;
using sydevanLicenseEntities = Sydevan.CAM.Licensing;
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.Common.Entities.Custom;

namespace CI_RestServer
{
    public class Program
    {
        private static FileSystemWatcher _alxWatcher;

        public static void Main(string[] args)
        {
            // The logger is created first so that the licence checks below can log, and the level
            // switch then applies the minimum level taken from the settings.
            Log.Logger = LogSettings.GetLoggerConfiguration().CreateLogger();
            Log.Information("Start logging");
            Log.Information("Set Log level to {LevelSwitchMinimumLevel}", CustomSettings.Settings.LogEventLevel);
            LogSettings.levelSwitch.MinimumLevel = CustomSettings.Settings.LogEventLevel;

            if (!sydevanLicenseEntities.Registry.currentRegistry.isValid)
            {
                Log.Error("No valid Alx found");
                CustomSettings.Settings.Dispose();
                Log.CloseAndFlush();
                // Settings are disposed and the log is flushed before exiting, since
                // Environment.Exit ends the process without running the rest of Main.
                Environment.Exit(0);
            }
            else
            {
                CIController.DefaultRegistry = sydevanLicenseEntities.Registry.currentRegistry;
            }

            // The licence's support date must not be earlier than this build's date, so a licence
            // whose support ended before the build was made stops the process here.
            if (sydevanLicenseEntities.Registry.currentRegistry.Alx_Content.SydevanInfo.ProductLicenseActivation.SupportDate <
                sydevanLicenseEntities.Registry.GetBuildDate())
            {
                Log.Fatal($"No valid ALX was used: Invalid support date it ended {sydevanLicenseEntities.Registry.currentRegistry.Alx_Content.SydevanInfo.ProductLicenseActivation.SupportDate} and today is {DateTime.Now}");
                sydevanLicenseEntities.Registry.currentRegistry.Alx_Content.SydevanInfo.Dispose();
                CustomSettings.Settings.Dispose();
                Log.CloseAndFlush();
                Environment.Exit(0);
            }

            // The licence-file watcher has to exist before the settings handler can run, because
            // that handler disposes and replaces it.
            createAlxWatcher();
            CustomSettings.Settings.InitializeWatcher();
            CustomSettings.Settings.watcher.Changed += (_, systemEventArgs) =>
            {
                if (systemEventArgs.ChangeType != WatcherChangeTypes.Changed)
                {
                    return;
                }

                Log.Debug("Settings changed");
                CIController.DefaultRegistry?.UpdateWIBU(new sydevanLicenseEntities.RegistryRequest()
                {
                    PathToAlx = CustomSettings.Settings.pathToAlx,
                    ApplicationName = CustomSettings.Settings.productKey,
                    ProductLicenseId = CustomSettings.Settings.alxID,
                    SoftwareVersionDate = sydevanLicenseEntities.Registry.GetBuildDate(),
                    IpAddress = CustomSettings.Settings.IpAddress
                });
                // The watcher is rebuilt from the settings' licence path, so a path changed in the
                // settings is the one watched from then on.
                _alxWatcher.Dispose();
                createAlxWatcher();
            };

            CustomSettings.Settings.watcher.Error += (_, errorArgs) =>
            {
                Log.Error(errorArgs.GetException().Message);
            };

            // A positive parsed Port wins; otherwise a numeric first argument is used, so running
            // with 6000 and no parsed port listens on 6000, and anything else keeps 5001.
            var port = 5001;
            if (CommandLineArguments.Arguments?.Port > 0)
            {
                port = CommandLineArguments.Arguments?.Port ?? 5001;
            }
            else if (args.Length > 0 && int.TryParse(args[0], out int arg))
            {
                port = arg;
            }

            CreateHostBuilder(port).Build().Run();
        }

        public static IHostBuilder CreateHostBuilder(int port = 5001) =>
            Host.CreateDefaultBuilder()
            .ConfigureWebHostDefaults(webBuilder =>
            {
                // The host listens on localhost over plain HTTP, so only local clients reach it.
                webBuilder.UseStartup<Startup>()
                .UseUrls($"http://localhost:{port}");
            }).UseSerilog();

        private static void createAlxWatcher()
        {
            // Only the licence file itself is watched, because both the directory and the
            // file-name filter come from the configured licence path.
            _alxWatcher = new FileSystemWatcher(Path.GetDirectoryName(CustomSettings.Settings.pathToAlx))
            {
                Filter = Path.GetFileName(CustomSettings.Settings.pathToAlx)
            };
            _alxWatcher.Changed += (_, args) =>
            {
                if (args.ChangeType != WatcherChangeTypes.Changed)
                {
                    return;
                }

                Log.Warning("Alx changed");
                CIController.DefaultRegistry?.UpdateWIBU(new sydevanLicenseEntities.RegistryRequest()
                {
                    PathToAlx = CustomSettings.Settings.pathToAlx,
                    ApplicationName = CustomSettings.Settings.productKey,
                    ProductLicenseId = CustomSettings.Settings.alxID,
                    SoftwareVersionDate = sydevanLicenseEntities.Registry.GetBuildDate(),
                    IpAddress = CustomSettings.Settings.IpAddress
                });

                // Settings are re-initialised from the settings file after the licence is
                // reloaded.
                CustomSettings.Settings.init(CustomSettings.Settings.pathToSettings);

            };
            _alxWatcher.Error += (_, args) =>
            {
                Log.Error(args.GetException().Message);
            };

            // No events arrive until raising is switched on, so this step comes after both
            // handlers are attached.
            _alxWatcher.EnableRaisingEvents = true;
        }
    }
}
