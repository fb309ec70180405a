/*
 * Sets up the REST service at startup and defines several of the actions it serves. Start first
 * installs the license checks, the logger and the text-file delegates, and initialises the
 * database context. It then maps path prefixes to factories that build action objects, tries to
 * reserve the HTTP URL with netsh when running elevated, and finally starts the server on the
 * configured port. Each action class implements IAction: its constructor gets the path text for
 * the request, Execute fills Result, and TryNext is true when a profile action found no matching
 * profile. The delete and export actions look up an ImportExportProfile by name and type code, and
 * their help actions list the profiles that have service endpoints.
 */
using ASMS2.Common;
using ASMS2.Licensing;
using Sydevan.Rest;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Configuration;
using System.Data.Common;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;
using Sydevan.Data.Migrations;
using Sydevan.Data.Formats;
using Sydevan.Asms2.ImportExport;
using Sydevan.Data.Business;
using Sydevan.Data.Interfaces;
using System.IO;
using Sydevan.Data.Dynamic;
using Sydevan.Asms2.Settings;
using Sydevan.Asms2.Production;
using System.ComponentModel.DataAnnotations;
using Sydevan.Asms2.Migrations;

namespace Sydevan.Asms2.Rest
{
	public static class Configuration
	{
		/// <summary>
		/// Binds to the Win32 AllocConsole and FreeConsole functions, which attach a console window
		/// to the process or release it.
		/// </summary>
		[DllImport("Kernel32", EntryPoint = "AllocConsole")]
		public static extern void ShowConsole();

		[DllImport("Kernel32", EntryPoint = "FreeConsole")]
		public static extern void HideConsole();

		public static void Start()
		{
			// These are delegates, so the module check runs each time it is invoked rather than
			// once here.
			RestServer.ValidLicense = () => ALX_Validator.HasModule("GEN_WAREHOUSE") || ALX_Validator.HasModule("GEN_PRODUCTION");
			RestServer.Logger = Logger.Error;
			FlatFileParser.AllowTextInput = () => ALX_Validator.HasModule("EXT_Import_TXT");
			FlatFileParser.AllowTextOutput = () => ALX_Validator.HasModule("EXT_Import_TXT");
			Asms2DbContext.Init();
			Asms2DbContext.GetThreadContext();
			ConfigManager.ReadUserSettingFromDb = ConfigurationSetting.GetUserSetting;
			RestServer.AddActionsHandler("/license", path => new HtmlAction(ALX_Validator.GetLicenseHtmlPage()));
			RestServer.AddActionsHandler("/Html", path => new FileAction("Html", path, "text/html"));
            // Only locations with a positive DX width are returned, as objects with lower-case
            // keys; size repeats DY and fill is always 0.
            RestServer.AddActionsHandler("/api/locations", path => new QueryAction(() => Asms2DbContext.GetThreadContext().Set<Location>().CreateProjection<LocationView>().Where(x => x.DX > 0).Select(x => new { id = x.Id, name = x.Name, type = x.TypeName, parentId = x.ParentId, x = x.X, y = x.Y, w = x.DX, h = x.DY, size = x.DY, fill = 0}).Rewrite()));
			RestServer.AddActionsHandler("/barcode", x => new BarcodeAction());
			RestServer.AddActionsHandler("/metadata/schema", x => new SchemaAction());
			RestServer.AddActionsHandler("/script", x => new ScriptAction());
			RestServer.AddActionsHandler("/workflows", x => new WorkflowsAction());
			RestServer.AddActionsHandler("/cache", x => new CacheAction());
			RestServer.AddActionsHandler("/snapshot", x => new SnapshotAction());
			RestServer.AddActionsHandler("/metadata/databaseinfo", x => new DatabaseInfoAction());
			RestServer.AddActionsHandler("/import/reservations", x => new ReservationsImportAction());
			RestServer.AddActionsHandler("/import/CommitProductionOrder", x => new CommitProductionOrderAction());
			RestServer.AddActionsHandler("/import/RemovePart", x => new RemovePartAction());
			RestServer.AddActionsHandler("/export/sheets", x => new SheetsExportAction());
			// The handler gets the rest of the path; when that is empty or whitespace it returns a
			// listing or help action, otherwise the text is used as a type or profile name.
			RestServer.AddActionsHandler("/types", x => String.IsNullOrWhiteSpace(x) ? (IAction)new TypesAction() : new TypeAction(x));
			RestServer.AddActionsHandler("/delete", x => String.IsNullOrWhiteSpace(x) ? (IAction)new DeleteHelpAction() : new DeleteAction(x));
			RestServer.AddActionsHandler("/import", x => String.IsNullOrWhiteSpace(x) ? (IAction)new ImportHelpAction() : new ImportAction(x));
			RestServer.AddActionsHandler("/export", x => String.IsNullOrWhiteSpace(x) ? (IAction)new ExportHelpAction() : new ExportAction(x));
			RestServer.AddTablesQueryHandler();
			var port = ConfigManager.RestServicesPort;
			// The reservation needs elevation; any exception in this block is ignored so that
			// starting the server is still attempted.
			if (IsAdministrator())
				try
				{
					// The Everyone group is tried under its German, Dutch, French and English
					// names, and && stops at the first one that works. The French name is quoted
					// because it contains spaces. The else belongs to the inner if, so success is
					// reported only when a new reservation was made.
					if (!HasUrlReservation(port))
						if ((!TryCreateReservation("Jeder", port))
							&& (!TryCreateReservation("Iedereen", port))
							&& (!TryCreateReservation("\"Tout le monde\"", port))
							&& (!TryCreateReservation("Everyone", port))
							)
							ErrorMessage("Error executing netsh http add urlacl url=http://+:" + port + "/ user=Everyone");
						else
							SuccessMessage("Url Reservation Succeeded");
				}
				catch (Exception)
				{
				}
			try
			{
				RestServer.Start(port);
			}
			catch (Exception)
			{
				// Without elevation and without a reservation, the likely cause is the missing URL
				// ACL; otherwise it is reported as a port conflict or a second running instance.
				if (!IsAdministrator() && !HasUrlReservation(port))
					ErrorMessage("Rest Services could not be started.\nTry running once the application as Administrator");
				else
					ErrorMessage($"Rest Services could not be started.\nASMS2 is already running or port {port} is used by another application.");
			}
		}

		/// <summary>
		/// Dispatcher.Invoke runs the box on the UI thread and waits, so Start does not continue
		/// until the user closes it.
		/// </summary>
		static void SuccessMessage(string message)
		{
			Action a = () =>
			{
				// Display a message box.
				DevExpress.Xpf.Core.DXMessageBox.Show(message, "ASMS2 Rest Services", MessageBoxButton.OK, MessageBoxImage.Information);
			};
			Application.Current.Dispatcher.Invoke(a);
		}

		static bool IsWinVistaOrHigher()
		{
			OperatingSystem os = Environment.OSVersion;
			// Checks for the NT platform with a major version of 6 or higher.
			return (os.Platform == PlatformID.Win32NT) && (os.Version.Major >= 6);// Vista will be 6.0
		}

		public static bool HasUrlReservation(int port)
		{
			// Older systems return true with no query, which treats the reservation as present.
			if (!IsWinVistaOrHigher())
				return true;
			using (var p = new Process())
			{
				p.StartInfo = new ProcessStartInfo
				{
					UseShellExecute = false,
					FileName = "netsh",
					CreateNoWindow = true,
					Arguments = $"http show urlacl url=http://+:{ConfigManager.RestServicesPort}/",
					RedirectStandardOutput = true
				};
				p.Start();
				// Whitespace and dashes are trimmed from both ends. Any line break left means the
				// output had more than one line of content, which is taken as a listed
				// reservation; a single line means none.
				var s = p.StandardOutput.ReadToEnd().Trim().Trim('-').Trim();
				return s.Contains('\n');
			}
		}

		static void ErrorMessage(string message)
		{
			Action a = () =>
			{
				// Display a message box.
				DevExpress.Xpf.Core.DXMessageBox.Show(message, "ASMS2 Rest Services", MessageBoxButton.OK, MessageBoxImage.Error);
			};
			Application.Current.Dispatcher.Invoke(a);
		}

		/// <summary>
		/// Success is judged by querying the reservation afterwards, not by the exit code of netsh.
		/// </summary>
		static bool TryCreateReservation(string name, int port)
		{
			using (var p = new Process())
			{
				p.StartInfo = new ProcessStartInfo
				{
					UseShellExecute = false,
					FileName = "netsh",
					CreateNoWindow = true,
					Arguments = "http add urlacl url=http://+:" + port + "/ user=" + name,
					RedirectStandardOutput = true
				};
				p.Start();
				// Reading the output to the end waits for netsh to finish before the check below
				// runs.
				p.StandardOutput.ReadToEnd();
				return HasUrlReservation(port);
			}
		}


		/// <summary>
		/// Any failure to read the current identity returns false, which sends Start down the
		/// non-elevated paths.
		/// </summary>
		public static bool IsAdministrator()
		{
			try
			{
				var identity = System.Security.Principal.WindowsIdentity.GetCurrent();
				var principal = new System.Security.Principal.WindowsPrincipal(identity);
				return principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
			}
			catch (Exception)
			{
				return false;
			}
		}
	}


	public class DatabaseInfoAction : RestAction
    {
        public override void Execute()
        {
            var db = SqlDatabase.Open();
            // The result object holds the server version from select @@version and the database
            // name.
            Result = new { ServerVersion = db.Execute(cmd => { cmd.CommandText = "select @@version"; return (string)cmd.ExecuteScalar(); }), db.DatabaseName };
        }
    }

    public class DeleteAction : IAction
    {
        public string ContentType => null;

        public ExportParameters Args { get; private set; }

        public object Parameters => Args;
        /// <param name="profileName">Is the name of a profile so it should be recorded in the DB with a service endpoint</param>
        public DeleteAction(string profileName)
        {
            Args = new ExportParameters();
            ProfileName = profileName;
            // Only an enabled profile of type "D" with a service endpoint matches. SingleOrDefault
            // throws if more than one profile has this name.
            m_profile = Asms2DbContext.GetThreadContext().Set<ImportExportProfile>().SingleOrDefault(x => x.Name == ProfileName && x.CreateServiceEndpoint && x.Type == "D" && !x.IsDisabled);
            // TryNext is true when no profile matched, and Execute reads m_profile.Id, so it needs
            // a profile.
            TryNext = m_profile == null;
        }

        public object Result { get; private set; }

        public string ProfileName { get; private set; }

        public bool TryNext { get; private set; }

        ImportExportProfile m_profile;

        public void Execute()
        {
            var export = Context.Create<Sydevan.Asms2.Delete.DeleteExecution>();
            export.ExportProfileId = m_profile.Id;
            Result = export.GetResult();
        }

    }
    public class DeleteHelpAction : IAction
    {
        public string ContentType => null;

        public DeleteHelpAction()
        {
            Parameters = new object();
        }

        public bool TryNext => false;

        public object Parameters { get; private set; }

        public object Result { get; private set; }

        public void Execute()
        {
            // Lists every type "D" profile with an endpoint, disabled ones included, because
            // IsDisabled is not filtered here.
            Result = Asms2DbContext.GetThreadContext().Set<ImportExportProfile>().Where(x => x.CreateServiceEndpoint && x.Type == "D");
        }
    }
    /// <summary>
    /// Filter is passed to the export query; FileName is not read by the actions shown.
    /// </summary>
    public class ExportParameters
    {
        public string FileName { get; set; }
        public string Filter { get; set; }
    }
    public class ExportAction : IAction
    {
        public string ContentType => null;

        public ExportParameters Args { get; private set; }

        public object Parameters => Args;
        /// <param name="profileName">Is the name of a profile so it should be recorded in the DB with a service endpoint</param>
        public ExportAction(string profileName)
        {
            Args = new ExportParameters();
            ProfileName = profileName;
            // Same lookup as DeleteAction, but for type "E" export profiles.
            m_profile = Asms2DbContext.GetThreadContext().Set<ImportExportProfile>().SingleOrDefault(x => x.Name == ProfileName && x.CreateServiceEndpoint && x.Type == "E" && !x.IsDisabled);
            TryNext = m_profile == null;
        }

        public object Result { get; private set; }

        public string ProfileName { get; private set; }

        public bool TryNext { get; private set; }

        ImportExportProfile m_profile;

        public void Execute()
        {
            var export = Context.Create<Sydevan.Asms2.Export.ExportExecution>();
            export.ExportProfileId = m_profile.Id;
#pragma warning disable CS8604 // Possible null reference argument.
			// Only the Items of the export result are returned.
			Result = export.GetResult(Args.Filter).Items;
#pragma warning restore CS8604 // Possible null reference argument.

			// When the profile names both a connection string and a table, the exported items are
			// also bulk-inserted into that table.
			if (!String.IsNullOrWhiteSpace(m_profile.ConnectionString) && !String.IsNullOrWhiteSpace(m_profile.TableName))
            {
                // The items are turned into a list first so that ObjectDataReader works over a
                // fixed set of rows.
                SqlDatabase.Open(m_profile.ConnectionString).BulkInsert(m_profile.TableName, new ObjectDataReader(((IEnumerable)Result).Cast<object>().ToList()));
            }
        }
    }
    public class ExportHelpAction : IAction
    {
        public string ContentType => null;

        public ExportHelpAction()
        {
            Parameters = new object();
        }

        public bool TryNext => false;

        public object Parameters { get; private set; }

        public object Result { get; private set; }

        public void Execute()
        {
            // Lists type "E" profiles with endpoints, including disabled ones.
            Result = Asms2DbContext.GetThreadContext().Set<ImportExportProfile>().Where(x => x.CreateServiceEndpoint && x.Type == "E");
        }
    }
    public class FileAction : IAction
    {
        public object Parameters { get; protected set; }

        public object Result { get; protected set; }

        public virtual bool TryNext => false;

        public string ContentType { get; private set; }

        public string Folder { get; private set; }

        public string FileName { get; private set; }

        public void Execute()
        {
            Stream stream = null;
            // The folder is resolved next to the assembly file, and both paths are made absolute
            // so that segments like ".." are resolved before the containment check.
            var baseFolder = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), Folder));
            var path = Path.GetFullPath(Path.Combine(baseFolder, FileName));
            // A name that escapes the folder, such as "../x", or a file that does not exist on
            // disk falls through to the embedded resource.
            if (IsInsideFolder(path, baseFolder) && File.Exists(path))
            {
                stream = File.OpenRead(path);
            }
            else
            {
                // Resource names use dots in place of folder separators, e.g. Folder "Html" and
                // file "index.html" give "Sydevan.Asms2.Rest.Html.index.html".
                stream = GetType().Assembly.GetManifestResourceStream("Sydevan.Asms2.Rest." + Folder + "." + FileName);
            }
            // The stream is disposed after its text is read into Result.
            using (stream)
            {
                using (var reader = new StreamReader(stream))
                {
                    Result = reader.ReadToEnd();
                }
            }
        }

        private static bool IsInsideFolder(string path, string folder)
        {
            // A trailing separator is added so that a sibling folder sharing the prefix fails:
            // with base C:\app\Html the root is C:\app\Html\, so C:\app\HtmlX\a.html does not
            // match. The comparison ignores case.
            var root = folder.EndsWith(Path.DirectorySeparatorChar) ? folder : folder + Path.DirectorySeparatorChar;
            return path.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        public FileAction(string folder, string fileName, string contentType)
        {
            Folder = folder;
            FileName = fileName;
            ContentType = contentType;
        }
    }
    /// <summary>
    /// Serves HTML that is fixed when the action is built; Execute has nothing to compute.
    /// </summary>
    public class HtmlAction : IAction
    {
        public object Parameters => null;

        public object Result { get; }

        public string ContentType => "text/html";

        public bool TryNext => false;

        public void Execute()
        {
            //  nothing
        }

        public HtmlAction(string html)
        {
            Result = html;
        }
    }
    public class ImportParameters
    {
        /// <summary>
        /// Body is left out of JSON serialisation.
        /// </summary>
        [JsonIgnore]
        public object Body { get; set; }
        public bool UseTransaction { get; set; }
        public bool Async { get; set; }
        public bool ReturnSuccessOnExists { get; set; }
    }
}
