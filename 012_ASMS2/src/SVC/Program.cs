using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using ASMS2.BL;
using ASMS2.BL.BarcodeScanning;
using ASMS2.BO;
using ASMS2.Common;
using ASMS2.DAL;
using Sydevan.Asms2;
using Sydevan.Asms2.Import;
using Sydevan.Asms2.ImportExport;
using Sydevan.Asms2.Reception;
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Sydevan.License.Info.ALX;


namespace ASMS2.SVC
{
    public class BarcodeElementState
    {
        protected string rawValue;
        protected string data;
        public bool required;
        public string defval = string.Empty;
        public string defdata = string.Empty;
        private string appMessage;

        public int PKIndex { get; set; }
        public string ErrMsg { get; set; }
        public string AppMessage { get => appMessage; set => appMessage = value; }
        public string Barcode { get; set; }
        /// <summary>
        /// Once expired, defdata is returned even if data was set.
        /// </summary>
        public string Data { get => IsTimeOut() ? defdata : SF.NZ(data); set => data = value; }
        public DateTime TimeStamp { get; set; }
        public TimeSpan timeout;
        /// <summary>
        /// A required field with no live value shows "?" instead of defval.
        /// </summary>
        public string Display { get => StringValue(required ? "?" : defval); }
        public virtual string StringValue(string defaults)
        {
            if (string.IsNullOrEmpty(rawValue) || IsTimeOut()) return defaults;
            return SF.NZ(rawValue);
        }
        public int IntValue { get => SF.Int(rawValue); }
        public string Value { get => StringValue(defval); set => rawValue = value; }
        public bool HasValue { get => !string.IsNullOrEmpty(Value); }
        /// <summary>
        /// Fields that are not required always count as valid.
        /// </summary>
        public bool HasValidValue { get => !required || HasValue; }
        public bool CheckValidValue(ref string errmsg)
        {
            bool bRet = HasValidValue;
            if (!bRet) errmsg = ErrMsg;
            return bRet;
        }
        public BarcodeElementState()
        {
            // With a nonzero timeout, the MinValue stamp makes a new element count as timed out
            // until a timestamp is set.
            TimeStamp = DateTime.MinValue;
            PKIndex = 0;
        }
        public BarcodeElementState(bool req)
        {
            required = req;
            TimeStamp = DateTime.MinValue;
            PKIndex = 0;
        }
        public override string ToString()
        {
            return Value;
        }
        public void InitValue()
        {
            rawValue = null;
            appMessage = null;
            data = null;
            TimeStamp = DateTime.MinValue;
            PKIndex = 0;
        }
        public bool IsTimeOut()
        {
            return IsTimeOut(DateTime.Now);
        }
        public bool IsTimeOut(DateTime t)
        {
            // A zero timeout means never expiring. Otherwise the strict comparison means that with
            // a stamp of 10:00 and a 5 minute timeout, 10:05 still counts as live and 10:05:01 has
            // expired.
            if (!timeout.Equals(TimeSpan.Zero) &&
                TimeStamp.Add(timeout) < t) return true;
            return false;
        }
        public void UpdateTimeStamp(DateTime t, bool bOverride)
        {
            // Only rows with a positive PKIndex are written. Without bOverride, the stamp only
            // moves forward, and never once the element has expired.
            if (PKIndex > 0 &&
                (bOverride || TimeStamp < t && !IsTimeOut(t)))
            {
                TimeStamp = t;
                (ASMS2SVC.dal as ASMS2DAL).Update_BarcodeTimeStamp(PKIndex, t);
            }
        }
        public void Cancel()
        {
            // The write below reads Value back through StringValue. So if the element has timed
            // out, defval is stored instead of "CANCEL".
            Value = "CANCEL";
            if (PKIndex > 0)
            {
                (ASMS2SVC.dal as ASMS2DAL).Update_BarcodeValue(PKIndex, Value);
            }
        }
    }

    public class BarcodeElementStateLocation : BarcodeElementState
    {
        public BarcodeElementStateLocation() : base(true)
        {
        }
        public override string StringValue(string defaults)
        {
            if (string.IsNullOrEmpty(rawValue) || IsTimeOut()) return defaults;
            // For locations, Data is appended to the live value.
            return SF.NZ(rawValue) + Data;
        }
    }

    /// <summary>
    /// The stock service: it checks that the database answers, hands the barcode workflow its
    /// print and reception jobs, and starts what runs by itself (the REST services, automatic
    /// imports, syncs and workflows, and the serial scanners of this machine feeding InsertBC).
    /// </summary>
    public static class Program
    {
        static readonly List<BarcodeSerialReader> readers = new List<BarcodeSerialReader>();
        static List<AutomaticImporter> importers;

        public static int Main(string[] args)
        {
            // Until the REST start points it at the ConfigurationSettings table, a setting missing
            // from the user file takes its default.
            ConfigManager.ReadUserSettingFromDb = (key, defvalue) => defvalue;
            // The licence that 007's picker saved is activated as the picker does, before any part checks it.
            var licensePath = ConfigManager.SydevanLicensePath;
            var productLicense = ConfigManager.ProductLicense;
            if (!string.IsNullOrWhiteSpace(licensePath) && !string.IsNullOrWhiteSpace(productLicense))
                ProductLicenseActivation.CreateProductLicenseActivation(licensePath, "ASMS2", productLicense, System.IO.File.GetLastWriteTime(typeof(Program).Assembly.Location), true);
            // 009 reports imports and shows its database selector through Application.Current.Dispatcher.
            StartApplication();
            DynamicDbContext.AskCreateNewDatabase = cs =>
            {
                Console.Write("ASMS2 service: create the database " + Database(cs) + "? (yes/no) ");
                return Console.ReadLine()?.Trim().EqAny("y", "yes") == true;
            };
            DynamicDbContext.ShowMessageCreatedNewDatabase = cs => Console.WriteLine("ASMS2 service: database " + Database(cs) + " created.");
            // Views and custom functions are rebuilt by the data access layer when 009 creates or updates the schema.
            Asms2DbContext.RegenerateViews = TransactionExtensions.RegenerateViews;
            ASMS2SVC svc;
            try
            {
                // The server is reached through its master database, so that a missing database is created below.
                using (var conn = new SqlConnection(new SqlConnectionStringBuilder(ConfigManager.ConnectionStringASMS2) { InitialCatalog = "master" }.ConnectionString))
                    conn.Open();
                // The first context checks the database: a missing one is created, an existing one updated.
                Asms2DbContext.GetThreadContext();
                // The service's metadata cache reads the property sets on creation.
                svc = new ASMS2SVC();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("ASMS2 service: the database cannot be reached: " + ex.GetBaseException().Message);
                return 1;
            }

            BarcodeState.PrintLabel = (productId, count) =>
            {
                var row = svc.GetDataByIds("View_Product", ASMS2DAL.col_Id, new[] { productId }).Select(x => new BindingRow(x)).FirstOrDefault()
                    ?? throw new ArgumentException("Product " + productId + " not found");
                var label = ReportsLogic.FindLabel(row) ?? throw new InvalidOperationException("No label for product " + productId);
                // The report renderer is not part of this program: the label job is logged.
                Logger.Info($"Print {count} x label {label.Name} ({label.FilePath}) on {label.Printer} for product {productId}");
            };
            BarcodeState.ExecuteReception = profileId =>
            {
                var execution = Context.Create<ImportExecution>();
                execution.ImportProfileId = profileId;
                execution.Parameters = Asms2DbContext.GetThreadContext().Find<ImportExportProfile>(profileId).CreateSource();
                execution.Preview().Save();
            };
            BarcodeState.ExecuteSilentReception = (locationId, productId, quantity, purchaseRef) =>
            {
                var reception = Context.Create<ReceptionEntity>();
                reception.LocationId = locationId;
                reception.ProductId = productId;
                reception.Quantity = quantity;
                reception.PurchaseOrder = purchaseRef;
                reception.Save();
            };

            // A scan posted to the REST /barcode action takes the same path as a serial scan; the reader id comes from the scan text.
            Sydevan.Asms2.Rest.BarcodeAction.ProcessBarcode = text =>
            {
                var r = svc.InsertBC(SF.ScannerThreadID, null, text, null);
                return r == null || r.HasError ? throw new InvalidOperationException(r?.Message ?? "Barcode not stored") : r.Message;
            };
            Start("REST services", Sydevan.Asms2.Rest.Configuration.Start);
            Start("used languages", () => BO.Translation.USED_LANGUAGES = Sydevan.Asms2.Localization.Languages.LanguageCodes.Select(x => new BO.Language { ShortName = x }).ToList());
            Start("automatic imports", () => importers = Asms2DbContext.GetThreadContext().InitializeAutomaticImports());
            Start("automatic syncs", Sydevan.Asms2.Sync.SyncProfile.StartAutoSyncs);
            Start("automatic workflows", Sydevan.Asms2.Workflows.Script.LaunchAutomaticWorkflows);
            Start("barcode scanners", () =>
            {
                foreach (var scanner in Scanners.GetScanners().Where(x => x.IsRealScanner && (string.IsNullOrWhiteSpace(x.ClientId) || x.ClientId.Eq(ConfigManager.MachineName))))
                {
                    var reader = new BarcodeSerialReader();
                    reader.AttachDataCallback((bcr, text) => Scan(svc, bcr, text));
                    reader.AttachErrorCallback((bcr, error) => Logger.Error("Scanner " + bcr.scanner.ScannerId + ": " + error));
                    if (reader.Init(scanner))
                        readers.Add(reader);
                    else
                        Console.Error.WriteLine("ASMS2 service: scanner " + scanner.ScannerId + " on " + scanner.COMSettings + " failed: " + reader.LastErrorMessage);
                }
            });

            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
            Console.WriteLine("ASMS2 service running; Ctrl+C stops it.");
            stop.Wait();
            foreach (var reader in readers)
                reader.DeInit();
            return 0;
        }

        /// <summary>The database and server that a connection string names.</summary>
        static string Database(string connectionString)
        {
            var cs = new SqlConnectionStringBuilder(connectionString);
            return cs.InitialCatalog + " on " + cs.DataSource;
        }

        /// <summary>
        /// Runs a WPF Application on an STA thread of its own and returns once it is created; where it cannot be
        /// created (no WPF), says so and goes on without it.
        /// </summary>
        static void StartApplication()
        {
            Exception error = null;
            var created = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                try
                {
                    RunApplication(created);
                }
                catch (Exception ex)
                {
                    error = ex;
                    created.Set();
                }
            }) { IsBackground = true };
            thread.TrySetApartmentState(ApartmentState.STA);
            thread.Start();
            created.Wait();
            if (error != null)
                Console.WriteLine("ASMS2 service: no WPF application, so nothing reaches its dispatcher: " + error.GetBaseException().Message.Trim());
        }

        /// <summary>In a method of its own, as a method that names WPF types fails as a whole where WPF is missing.</summary>
        static void RunApplication(ManualResetEventSlim created)
        {
            var app = new System.Windows.Application { ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown };
            created.Set();
            app.Run();
        }

        static void Start(string name, Action start)
        {
            try
            {
                start();
                Console.WriteLine("ASMS2 service: " + name + " started.");
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                Console.Error.WriteLine("ASMS2 service: " + name + " failed: " + ex.Message);
            }
        }

        /// <summary>One scanned line: stored and processed, the answer written back to a two-way scanner.</summary>
        static BarcodeScanResult Scan(ASMS2SVC svc, BarcodeReader bcr, string text)
        {
            var r = svc.InsertBC(SF.ScannerThreadID, bcr.scanner.ScannerId, text, bcr.scanner);
            if (r != null && bcr.TwoWays && !string.IsNullOrEmpty(r.ScannerMessage))
                bcr.Write(r.AdressPrefix, r.ScannerMessage);
            return new BarcodeScanResult { Message = r?.Message, ScannerMessage = r?.ScannerMessage, ScannerPrefix = r?.AdressPrefix, Error = r == null || r.HasError };
        }
    }
}
