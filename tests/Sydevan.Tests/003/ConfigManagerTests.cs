/*
 * Tests ConfigManager's user settings, typed settings, connection string and app settings against
 * a throwaway config folder. Each test instance makes a unique temp folder, points XDG_CONFIG_HOME
 * at it and swaps the database fallback for an in-memory dictionary; Dispose restores the variable
 * and deletes the folder. Save reads DBName first so the settings file exists from its template,
 * then writes the pairs in order. The tests expect a read to take the file's value first, then the
 * database delegate's, then the caller's default.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using ASMS2.Common;
using Xunit;

namespace Sydevan.Tests._003
{
	/// <summary>
	/// ConfigManager keeps static state (the database fallback, the cached connection string), and these
	/// tests point the AppData folder (XDG_CONFIG_HOME) and the command line at their own files, so every
	/// test that touches ConfigManager joins this collection.
	/// </summary>
	[CollectionDefinition("ConfigManager", DisableParallelization = true)]
	public class ConfigManagerCollection { }

	[Collection("ConfigManager")]
	public class ConfigManagerTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets its own empty folder.
		/// </summary>
		readonly string dir = Path.Combine(Path.GetTempPath(), "asms2-" + Guid.NewGuid().ToString("N"));
		readonly string oldAppData = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
		readonly Dictionary<string, string> db = new Dictionary<string, string>();

		/// <summary>
		/// The folder and the variable are set before any ConfigManager call, so its reads and
		/// writes land in this folder.
		/// </summary>
		public ConfigManagerTests()
		{
			Directory.CreateDirectory(dir);
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", dir);
			// A key missing from the dictionary gives back the caller's default, as the database
			// fallback would.
			ConfigManager.ReadUserSettingFromDb = (key, def) => db.TryGetValue(key, out var v) ? v : def;
		}

		/// <summary>
		/// Setting the old value back also covers an unset variable, because a null value removes
		/// it.
		/// </summary>
		public void Dispose()
		{
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldAppData);
			Directory.Delete(dir, true);
		}

		string UserFile => Path.Combine(dir, "STOCK", "STOCK.config");

		static void Save(params string[] keyValues)
		{
			ConfigManager.ReadUserSetting("DBName");   // creates the file from its template when missing
			// Arguments are taken as key/value pairs; an odd count makes keyValues[i + 1] run past
			// the end and throw IndexOutOfRangeException.
			for (int i = 0; i < keyValues.Length; i += 2)
				ConfigManager.SaveUserSetting(keyValues[i], keyValues[i + 1]);
		}

		[Fact]
		public void User_settings_are_saved_in_the_file_and_missing_keys_come_from_the_database()
		{
			// A key present in the file, even with an empty value, wins over the given default.
			Assert.Equal("", ConfigManager.ReadUserSetting("DBName", "ASMS2DB"));   // template key, empty
			Assert.True(File.Exists(UserFile));
			Save("DBName", "Stock", "Printer", "P1");
			Assert.Equal("Stock", ConfigManager.ReadUserSetting("DBName"));
			Assert.Equal("P1", ConfigManager.ReadUserSetting("Printer"));
			// Scanner is not in the file, so its value comes from the database delegate; Other is
			// in neither place and falls back to "none".
			db["Scanner"] = "S1";
			Assert.Equal("S1", ConfigManager.ReadUserSetting("Scanner", "none"));
			Assert.Equal("none", ConfigManager.ReadUserSetting("Other", "none"));
			ConfigManager.DarkMode = true;
			Assert.True(ConfigManager.DarkMode);
		}

		[Fact]
		public void Ini_argument_replaces_the_settings_file_for_reading_and_saving()
		{
			// Changes the process's command-line arguments through a private field of Environment
			// so that ConfigManager sees an /INI= argument; the finally block puts them back
			// because the field is shared by the whole process.
			var args = typeof(Environment).GetField("s_commandLineArgs", BindingFlags.NonPublic | BindingFlags.Static);
			var oldArgs = (string[])args.GetValue(null);
			string ini = Path.Combine(dir, "site.ini");
			args.SetValue(null, new[] { "app", "/INI=" + ini });
			try
			{
				Save("DBName", "Site");
				Assert.Equal("Site", ConfigManager.ReadUserSetting("DBName"));
				Assert.Contains("Site", File.ReadAllText(ini));
				// With /INI given, the per-user STOCK.config is never created.
				Assert.False(File.Exists(UserFile));
			}
			finally { args.SetValue(null, oldArgs); }
		}

		[Fact]
		public void Legacy_folder_and_file_are_taken_over_and_a_broken_file_is_replaced()
		{
			Directory.CreateDirectory(Path.Combine(dir, "ASMS2"));
			// An old-format ASMS2.config in the legacy folder is expected to be read, moved to
			// STOCK/STOCK.config, and its folder removed.
			File.WriteAllText(Path.Combine(dir, "ASMS2", "ASMS2.config"), "<configuration><userSettings><ASMS2.Properties.Settings>"
				+ "<setting name=\"DBName\" serializeAs=\"String\"><value>Old</value></setting></ASMS2.Properties.Settings></userSettings></configuration>");
			Assert.Equal("Old", ConfigManager.ReadUserSetting("DBName"));
			Assert.True(File.Exists(UserFile));
			Assert.False(Directory.Exists(Path.Combine(dir, "ASMS2")));

			// A file that is not XML is expected to be replaced by the template again, so DBName
			// reads back empty rather than the default.
			File.WriteAllText(UserFile, "not xml");
			Assert.Equal("", ConfigManager.ReadUserSetting("DBName", "ASMS2DB"));
		}

		[Fact]
		public void Typed_settings_parse_their_values_or_fall_back_to_defaults()
		{
			Assert.True(ConfigManager.UseWindowsAuthentication);   // empty template value
			Assert.Null(ConfigManager.EditProductProfileId);
			Assert.Equal(8000, ConfigManager.RestServicesPort);
			Assert.Equal("XA", ConfigManager.PrefixOffcutID);
			Assert.Equal(Environment.MachineName, ConfigManager.MachineName);
			Save("UseWindowsAuthentication", "true", "EditProductProfileId", "12", "BarcodeHashTimeout", "x",
				"CefScaleFactor", "1.25", "DbCleanupAtStartup", "10", "ScanOnlyReception", "yes", "IgnoreMachineName", "True");
			Assert.False(ConfigManager.UseWindowsAuthentication);
			Assert.Equal(12, ConfigManager.EditProductProfileId);
			// An unparsable value falls back to the default, here 15.
			Assert.Equal(15, ConfigManager.BarcodeHashTimeout);
			Assert.Equal(1.25, ConfigManager.CefScaleFactor);
			Assert.True(ConfigManager.DbCleanupAtStartup);
			// "yes" does not parse as a boolean, so it reads as false.
			Assert.False(ConfigManager.ScanOnlyReception);
			// With IgnoreMachineName set, MachineName takes UserName instead.
			Assert.Equal(ConfigManager.UserName, ConfigManager.MachineName);
			Assert.Equal(ConfigManager.UserName + "\\" + Environment.UserName + ":" + Process.GetCurrentProcess().Id, SF.InstanceID(true, true));
		}

		[Fact]
		public void ConnectionString_fills_instance_database_and_credentials()
		{
			Save("SQLInstanceName", @"srv\SQL", "DBName", "Stock", "Username", "u", "Password", "p");
			string windows = @"Data Source=srv\SQL;Initial Catalog=Stock;Integrated Security=True;User ID={Username}";
			Assert.Equal(windows, ConfigManager.RefreshConnectionStringASMS2);
			Save("UseWindowsAuthentication", "False");
			// ConnectionStringASMS2 still gives the Windows-authentication string; only the
			// Refresh read below sees the saved change and switches to the SQL login with user and
			// password.
			Assert.Equal(windows, ConfigManager.ConnectionStringASMS2);   // cached until refreshed
			Assert.Equal(@"Data Source=srv\SQL;Initial Catalog=Stock;User ID=u;Password=p", ConfigManager.RefreshConnectionStringASMS2);
			// A connection string name that is not in the config file throws an Exception whose
			// message is the resource key.
			Assert.Equal("resx:noValueConnectionString", Assert.Throws<Exception>(() => ConfigManager.ReadConnectionStringFromConfigFile("Missing")).Message);
		}

		[Fact]
		public void AppSettings_give_defaults_or_throw_for_obligatory_keys()
		{
			Assert.Equal("stock", ConfigManager.DBSchema);
			Assert.Equal(3, ConfigManager.ReadIntFromConfigFile("Retries", true));
			Assert.Equal("d", ConfigManager.ReadStringFromConfigFile("Missing", "d"));
			Assert.False(ConfigManager.ReadBoolFromConfigFile("Missing", false));
			// With the third argument true the key is obligatory, so a missing key throws instead
			// of giving the default.
			Assert.Equal("Give value for Missing in .config file", Assert.Throws<Exception>(() => ConfigManager.ReadStringFromConfigFile("Missing", "d", true)).Message);
		}
	}
}
