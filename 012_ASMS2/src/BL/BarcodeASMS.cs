using ASMS2.BO;
using ASMS2.Common;
using ASMS2.DAL;
using ASMS2.SVC;
using Sydevan.Asms2;
using Sydevan.Asms2.ItemLocation;
using Sydevan.Asms2.Localization;
using Sydevan.Data.Cache;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text.RegularExpressions;

namespace ASMS2.BL
{
    /// <summary>
    /// Each instance wraps exactly one scan; Parse resets HasError and the scan's Value and
    /// Property, so an instance can be parsed again, but Extra and the result fields are not reset
    /// there.
    /// </summary>
    public class BarcodeASMS : ASMS2.SVC.ASMS2SVC
    {
        #region Constants
        /// <summary>
        /// Action codes that the Set handlers below write into bc.Value; location handlers use "+"
        /// and "-" for add and remove, and every handler writes "CANCEL" instead when the scan is
        /// cancelled.
        /// </summary>
        public const string BCR_REMOVE = "-";
        public const string BCR_ADD = "+";
        public const string BCR_MOVE = "Move";
        public const string BCR_EDIT = "Edit";
        public const string BCR_CARRYBACK = "CarryBack";
        public const string BCR_GRUNDNER = "Grundner";
        public const string BCR_NEW = "New";
        public const string BCR_PRINT = "Print";
        public const string BCR_RECEPTION = "Reception";
        public const string BCR_EXECUTE = "Execute";
        public const string BCR_FINISH = "Finish";
        public const string BCR_STOCK = "Stock";
        public const string BCR_R41 = "R41";
        #endregion

        #region Params
        // These contain the settings property names on which they are declared.
        public const string PARAM_BCRADDRDELIM_NAME = "BcrAddrDelim";
        public const string PARAM_BCRINPUT_NAME = "BcrInput";   // prefixul "+-" - Pune de tip Add
        public const string PARAM_BCRMOVE_NAME = "BcrMove";   // prefixul "Move", "R21+"
        public const string PARAM_BCROUTPUT_NAME = "BcrOutput";   // prefixul "--"
        public const string PARAM_BCREDIT_NAME = "BcrEdit";    // prefixul "ED"
        public const string PARAM_BCRUSER_NAME = "BcrUser";    // prefixul "US"
        public const string PARAM_BCRREF_NAME = "BcrRef";    // prefixul "ORDER"
        public const string PARAM_BCRINDEX_NAME = "BcrIndex";  // prefixul "idx-"
        public const string PARAM_BCRID_NAME = "BcrID";     // prefixul "#"sau#B#
        public const string PARAM_BCRID_HASH_BARCODE = "BcrHashBarcode";  // prefixul "#B#"
        public const string PARAM_BCRNEW_NAME = "BcrNew";   // prefixul "New"
        public const string PARAM_BCRPRINT_NAME = "BcrPrint"; // prefixul "Print"
        public const string PARAM_BCRRECEPTION_NAME = "BcrReception"; // prefixul "Reception"
        public const string PARAM_BCREXECUTE_NAME = "BcrExecute"; // prefixul "Execute"
        public const string PARAM_BCRFINISH_NAME = "BcrFinish"; // prefixul "Finish"
        public const string PARAM_BCRCLEAR_NAME = "BcrClear";  // prefixul "CLEAR"
        public const string PARAM_BCRCARRYBACK_NAME = "GrundnerCarryBack";  // prefixul "CARRY-BACK"
        public const string PARAM_BCRNUMBER_NAME = "BcrNumber"; // prefixul "QTY"
        public const string PARAM_BCRLOCATION_NAME = "BcrLocation"; // prefixul "LOC"
        public const string PARAM_BCRCONFIRM_NAME = "BcrConfirmFlag"; // prefixul "CONFIRM"
        public const string PARAM_BCRPALLET_NAME = "BcrPallet"; // prefixul "PL"
        public const string PARAM_BCRSTOCK_NAME = "BcrStock"; // prefixul "STOCK{id}"
        /// <summary>
        /// Read once in Init; when the setting yields zero or less, the cap falls back to 99, so an
        /// unprefixed number is a quantity only in the range 1..MaxBCQty.
        /// </summary>
        public const string PARAM_BCR_MAXQTY_NAME = "BcrMaxQty"; // the maximum qty we accept at input
        #endregion
        #region Helpers
        /// <summary>
        /// The scan record every handler writes into: Property names the kind of scan, Extra
        /// carries the payload (an id, a raw string, or text ending in "?"), and Value carries the
        /// action code or "CANCEL".
        /// </summary>
        public BO.BarcodeScan bc;
        /// <summary>
        /// True only when the reader ID still has to be cut out of the text; see the constructors
        /// for when it is switched off.
        /// </summary>
        public bool BParseReaderID { get; set; }
        public char AddrDelim { get; set; }
        /// <summary>
        /// Init stores '\0' when the BcrAddrDelim setting is empty, so '\0' stands for "no
        /// delimiter configured", and ParseReaderID then leaves the text whole.
        /// </summary>
        public bool HasAddrDelim
        {
            get
            {
                return this.AddrDelim != '\0';
            }
        }
        public bool HasData
        {
            get
            {
                return !string.IsNullOrEmpty(this.bc.Text);
            }
        }
        /// <summary>
        /// Rebuilds the head that ParseReaderID cut off, e.g. ReaderID "12" with delimiter ':'
        /// gives "12:"; with no delimiter it is the bare ReaderID, and with no ReaderID it is
        /// empty.
        /// </summary>
        public string AdressPrefix
        {
            get
            {
                if (string.IsNullOrEmpty(this.bc.ReaderID))
                    return string.Empty;

                if (this.HasAddrDelim)
                    return this.bc.ReaderID + this.AddrDelim.ToString();

                return this.bc.ReaderID;
            }
        }
        /// <summary>
        /// A parse counts as successful only when some handler set a Property and none raised
        /// HasError; Parse returns this value.
        /// </summary>
        public bool IsOK
        {
            get
            {
                return !this.HasError && !string.IsNullOrEmpty(this.bc.Property);
            }
        }

        /// <summary>
        /// Message is the long text for logs and audit; ScannerMessage is the shortened form meant
        /// for the scanner's own display.
        /// </summary>
        public string Message { get; set; }
        public string ScannerMessage { get; set; }
        public bool HasError { get; set; }

        public int MaxBCQty { get; set; }
        // the following result from parsing the text
        public string ArtID { get; set; }
        public string LocID { get; set; }
        public int BCQty { get; set; }
        public string Action { get; set; }
        public int ProfileID { get; set; }
        public string MachineName { get; set; }

        /// <summary>
        /// Compares the Action copied back from BarcodeState, so it is meaningful only after
        /// ProcessBarcode has run Exec successfully.
        /// </summary>
        public bool IsActionEdit { get { return BCR_EDIT == Action; } }
        public bool IsActionNew { get { return BCR_NEW == Action; } }
        #endregion

        /// <summary>
        /// Shared setup for every constructor; it leaves bc null, so each constructor must assign
        /// bc right after calling it.
        /// </summary>
        protected void Init()
        {
            var s = ASMS2.BO.Properties.Settings.Default.BcrAddrDelim;
            this.AddrDelim = string.IsNullOrEmpty(s) ? '\0' : s[0];
            this.MaxBCQty = SF.Int(BCHandler.GetPrefixFromConfig(PARAM_BCR_MAXQTY_NAME));
            if (this.MaxBCQty <= 0)
            {
                // Fallback cap used when the configured maximum is missing or not positive.
                this.MaxBCQty = 99;
            }
            this.BParseReaderID = true;
            this.bc = null;
        }
        /// <summary>
        /// The reader ID is parsed out of the text only when the incoming scan does not already
        /// carry one.
        /// </summary>
        public BarcodeASMS(BO.BarcodeScan bcs)
        {
            this.Init();
            this.bc = bcs;
            this.BParseReaderID = this.BParseReaderID && string.IsNullOrWhiteSpace(this.bc.ReaderID);
        }
        /// <summary>
        /// Builds a fresh scan with Id 0, so Update later inserts it instead of updating; the
        /// reader ID stays to be parsed from the text.
        /// </summary>
        public BarcodeASMS(string szText)
        {
            this.Init();
            this.bc = new BO.BarcodeScan
            {
                Text = szText,
                Id = 0,
                ClientID = ASMS2.Common.SF.ScannerThreadID   // scanner thread
            };
        }
        /// <summary>
        /// Takes the scan record for the given id from GetBarcodeScanningData and turns reader-ID
        /// parsing off, so the stored text is used exactly as it is.
        /// </summary>
        public BarcodeASMS(int id)
        {
            this.Init();
            this.BParseReaderID = false;
            this.bc = this.GetBarcodeScanningData(id);
        }

        /// <summary>
        /// Gets the data that follows the prefix together with the prefix itself (null for handlers
        /// without one); returning true claims the scan and stops Parse from trying later handlers.
        /// </summary>
        public delegate bool VerifyCode(string data, string prefix);
        /// <summary>
        /// Pairs one configured prefix with one setter; a handler whose prefix setting is empty has
        /// no delegate and never matches.
        /// </summary>
        public class BCHandler
        {
            /// <summary>
            /// Null only for the no-prefix handlers, which receive the whole text.
            /// </summary>
            public string prefix;
            public VerifyCode del;

            public BCHandler(string cfgid, VerifyCode del)
            {
                this.prefix = BCHandler.GetPrefixFromConfig(cfgid);
                // With no prefix configured the delegate is dropped, so Check returns false and
                // Parse moves on to the next handler.
                this.del = string.IsNullOrEmpty(prefix) ? null : del;
            }
            /// <summary>
            /// Joins two configured prefixes into one, e.g. the stock prefix followed by the order
            /// prefix, so only text carrying both in that order matches.
            /// </summary>
            public BCHandler(string cfgid1, string cfgid2, VerifyCode del)
            {
                this.prefix = ASMS2.Common.SF.NZ(BCHandler.GetPrefixFromConfig(cfgid1)) +
                     ASMS2.Common.SF.NZ(BCHandler.GetPrefixFromConfig(cfgid2));
                this.del = string.IsNullOrEmpty(prefix) ? null : del;
            }
            /// <summary>
            /// Reads the user setting for the key, passing the Settings.Default value under the
            /// same key; any exception, such as an unknown key, is swallowed and the method returns
            /// null.
            /// </summary>
            public static string GetPrefixFromConfig(string cfgid)
            {
                string value = null;
                if (!string.IsNullOrEmpty(cfgid))
                {
                    try
                    {
                        value = ASMS2.Common.ConfigManager.ReadUserSetting(cfgid, (string)ASMS2.BO.Properties.Settings.Default[cfgid], ConfigurationUserLevel.PerUserRoaming);
                    }
                    catch (Exception)
                    {
                    }
                }
                return value;
            }
            public BCHandler(VerifyCode del)
            {
                // handler for no prefix
                this.prefix = null;
                this.del = del;
            }

            /// <summary>
            /// Checks for the prefix, cuts off the prefix and anything from the next occurrence of
            /// the prefix's first character onward, and hands the rest to the delegate.
            /// </summary>
            public bool Check(string bc)
            {
                if (string.IsNullOrEmpty(bc))
                {
                    return false;
                }
                if (this.del == null)
                {
                    return false;
                }
                if (this.prefix == null)
                {
                    return this.del(bc, null);
                }
                // The comparison is culture-sensitive and case-sensitive, unlike
                // IgnoreScanIfRepeated, which ignores case.
                if (bc.StartsWith(this.prefix))
                {
                    var data = bc.Substring(this.prefix.Length);
                    // strip other prefixes
                    int index = data.IndexOf(this.prefix[0]);
                    if (index >= 0)
                    {
                        data = data.Remove(index);
                    }
                    // acomodarea de ce e mai sus
                    if (prefix.StartsWith(BCHandler.GetPrefixFromConfig(PARAM_BCRINDEX_NAME)))
                    {
                        // prelucrarea barcode-urilor cu prefix
                        var hashPrefix = ASMS2.Common.ConfigManager.BarcodeHashPrefix;
                        if (!string.IsNullOrWhiteSpace(hashPrefix))
                        {
                            int hashIndex = data.IndexOf(hashPrefix);
                            if (hashIndex > 0)
                            {
                                data = data.Remove(hashIndex);
                            }
                        }
                    }
                    return this.del(data, this.prefix);
                }
                return false;
            }
        }

        #region Parsing
        /// <summary>
        /// With delimiter ':', "12:LOC5" sets ReaderID "12" and leaves "LOC5". A delimiter at
        /// position 0 or at the very end does not count, and in those cases, as when nothing is
        /// found, ReaderID is cleared and the text is kept.
        /// </summary>
        public bool ParseReaderID()
        {
            // The reader id must be followed by the addr delimiter and the text to be recognized
            if (this.HasData && this.HasAddrDelim)
            {
                int idx = this.bc.Text.IndexOf(AddrDelim);
                if (idx > 0)
                {
                    if (idx + 1 < this.bc.Text.Length)
                    {
                        this.bc.ReaderID = this.bc.Text.Substring(0, idx);
                        this.bc.Text = this.bc.Text.Remove(0, idx + 1);
                        return true;
                    }
                }
            }
            this.bc.ReaderID = string.Empty;
            return false; // did not find reader ID - keep the text
        }

        private void SkipGarbage()
        {
            if (this.bc.Text.StartsWith("/*"))
            {
                var endIdx = this.bc.Text.IndexOf("*/", 2);
                if (endIdx >= 0)
                {
                    this.bc.Text = this.bc.Text.Remove(0, endIdx + 2);
                }
            }
            return;
        }

        // return false on failure to leave the scanned data untouched
        public bool Parse(bool bParseReaderID)
        {
            // Resets the error flag and the scan's Value and Property, so IsOK reflects only this
            // parse; Message starts as the raw text and a handler may replace it.
            this.HasError = false;
            this.bc.Value = null;
            this.Message = this.bc.Text;
            this.bc.Property = null;
            this.SkipGarbage();

            // Compute reader ID if needed
            if (bParseReaderID)
            {
                this.ParseReaderID();
            }

            if (!this.HasData)
            {
                return false;
            }

            // Order matters because the first match wins. The combined stock-and-order prefix must
            // come before the stock prefix alone, the hash-barcode prefix before the ID prefix,
            // and unprefixed quantities before free barcodes.
            var Handlers = new BCHandler[]
            {
                // Handler for Add used location as source for articles
                new BCHandler(PARAM_BCRINPUT_NAME, this.SetLocInput),
                // Handler for Move used location as source for articles
                new BCHandler(PARAM_BCRMOVE_NAME,this.SetLocMove),
                // Handler for Substract usedd location as destination for articles
                new BCHandler(PARAM_BCROUTPUT_NAME, this.SetLocOuput),
                // Handler for edit article
                new BCHandler(PARAM_BCREDIT_NAME, this.SetArtEdit),
                // Handler for writing the user that scanned this barcode
                new BCHandler(PARAM_BCRUSER_NAME, this.SetUser),
                // Handler for reservation/project names
                new BCHandler(PARAM_BCRREF_NAME, this.SetOrder),
                // Handler for article internal index
                new BCHandler(PARAM_BCRINDEX_NAME, this.SetArtIndex),
                // Handler for Hash Barcode
                new BCHandler(PARAM_BCRID_HASH_BARCODE, this.CheckFreeBarcode),
                // Handler for article interaction using a prefix
                new BCHandler(PARAM_BCRID_NAME, this.SetArtID),
                // Handler for New job
                new BCHandler(PARAM_BCRNEW_NAME, this.SetArtNew),
                // Handler for Print job
                new BCHandler(PARAM_BCRPRINT_NAME, this.SetPrint),
                // Handler for Reception job
                new BCHandler(PARAM_BCRRECEPTION_NAME, this.SetReception),
                // Handler for Execute  job
                new BCHandler(PARAM_BCREXECUTE_NAME, this.SetOrderExec),
                // Handler for Finish job
                new BCHandler(PARAM_BCRFINISH_NAME, this.SetOrderDone),
                // Handler for Carry back job
                new BCHandler(PARAM_BCRCARRYBACK_NAME, this.SetCarryBack),
                // Handler for Article Pallet name
                new BCHandler(PARAM_BCRPALLET_NAME, this.SetArtPallet),
                // Handler for R41 process reservation
                new BCHandler(PARAM_BCRSTOCK_NAME, PARAM_BCRREF_NAME, this.SetR41Reservation),
                // Handler for Stock article details
                new BCHandler(PARAM_BCRSTOCK_NAME, this.SetArtStock),
                // Handler for quantity
                new BCHandler(PARAM_BCRNUMBER_NAME, this.SetQty),
                // Handler for location
                new BCHandler(PARAM_BCRLOCATION_NAME, this.SetLoc),
                // Handler for (human) operator confirming some action
                new BCHandler(PARAM_BCRCONFIRM_NAME, this.BcrConfirm),
                // Handler for quantity - accepts numbers without prefixes
                new BCHandler(this.CheckQty),
                // Handler for free barcodes - accepts barcodes without prefixes
                new BCHandler(this.CheckFreeBarcode),
            };

            // A handler that returns false, for lack of a prefix or because its checks failed,
            // passes the scan on to the next one.
            foreach (var del in Handlers)
            {
                if (del.Check(this.bc.Text))
                {
                    break;
                }
            }
            // When no handler claims the text, Property stays null and IsOK is false.
            return this.IsOK; // prefix or free code
        }
        #endregion Parsing

        #region SetHandlers
        /// <summary>
        /// Example: if the rest after the index prefix is "12H3" and the hash prefix is "H", idx is
        /// 2 and 2 &lt; 3, so the result is true. A hash prefix at the very start of the rest, or
        /// starting at its last character, gives false.
        /// </summary>
        public static bool IgnoreScanIfRepeated(string text)
        {
            var indexPrefix = BCHandler.GetPrefixFromConfig(BarcodeASMS.PARAM_BCRINDEX_NAME);
            if (text.StartsWith(indexPrefix, StringComparison.OrdinalIgnoreCase))
            {
                var rest = text.Substring(indexPrefix.Length);
                var idx = rest.IndexOf(ConfigManager.BarcodeHashPrefix);
                return (idx > 0 && idx < rest.Length - 1);
            }
            return false;
        }
        /// <summary>
        /// Static, so it is shared by all instances and threads; it maps a string key to a
        /// dictionary of string to a value paired with a time.
        /// </summary>
        public static readonly ConcurrentDictionary<string, Dictionary<string, Tuple<string, DateTime>>> m_ScannerIgnoreIfRepeated =
                new ConcurrentDictionary<string, Dictionary<string, Tuple<string, DateTime>>>();

        /// <summary>
        /// Reads bc.Extra as it stands when called; several handlers write data into Extra first,
        /// so scanning their prefix followed by CANCEL cancels the step.
        /// </summary>
        private bool IsCancelText
        {
            get { return "CANCEL".Eq(this.bc.Extra); }
        }
        #region Verify handlers
        /// <summary>
        /// Any 13-digit numeric text goes to the name lookup through SetArtID; since that returns
        /// true, the check succeeds whenever the length and digit test passes.
        /// </summary>
        public bool CheckEAN13(string data, string prefix)
        {
            if (data.Length == 13 && data.IsInteger() &&
                this.SetArtID(data, prefix))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Same as CheckEAN13 but for numeric text of 8 to 12 digits inclusive.
        /// </summary>
        public bool CheckDigits8to12(string data, string prefix)
        {
            if (8 <= data.Length && data.Length <= 12 && data.IsInteger() &&
                this.SetArtID(data, prefix))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Example with MaxBCQty 99: "5" becomes SetQty("5"), while "150" or "0" returns false and
        /// falls through to CheckFreeBarcode. Parsing as long means a long digit string fails
        /// TryParse cleanly instead of overflowing an int.
        /// </summary>
        public bool CheckQty(string data, string prefix)
        {
            if (data.IsInteger() == false)
                return false;

            long qty;
            if (long.TryParse(data, out qty))
            {
                if (0 < qty && qty <= this.MaxBCQty)
                {
                    return this.SetQty(qty.ToString(), prefix);
                }
            }
            return false;
        }

        /// <summary>
        /// Accepts "X" followed by at least one character and passes the whole text, "X" included,
        /// to the name lookup with "X" as the prefix.
        /// </summary>
        public bool CheckOffcut(string data, string prefix)
        {
            if (data.Length <= 1 || !data.StartsWith("X"))
            {
                return false;
            }
            return this.SetArtID(data, "X");
        }

        /// <summary>
        /// SetLocationMove runs outside the try blocks below, so an exception it throws leaves
        /// Parse; the acceptance check runs only on a fully resolved numeric location id.
        /// </summary>
        public bool SetLocMove(string data, string prefix)
        {
            // Set the current location as source
            if (this.SetLocationMove(data, prefix))
            {
                // we do not run the check if we cancel this location nor if the passed value is incomplete
                if (!string.IsNullOrWhiteSpace(this.bc.Extra) && !this.bc.Extra.EndsWith("?"))
                {
                    try
                    {
                        // int.Parse throws on anything that is not a plain number; the outer catch
                        // turns that into the same invalid-location error.
                        int locID = int.Parse(this.bc.Extra);
                        try
                        {
                            // Check the current location
                            LocationView.CheckAcceptsProducts(locID, true);
                        }
                        catch (Exception ex)
                        {
                            ASMS2.Common.Logger.Error(ex);

                            // We got a trigger for the scanned "bad" location
                            Sydevan.Asms2.Devices.SignalView.Trigger(locID, false);

                            // block this barcode read with an error status
                            this.HasError = true;
                            this.Message = Languages.GetLocalizedString("locationInvalid") + " " + prefix + data;
                            this.ScannerMessage = Languages.GetShortenedString("invalidLocation");
                        }
                    }
                    catch (Exception parseEx)
                    {
                        ASMS2.Common.Logger.Error(parseEx);

                        // block this barcode read with an error status
                        this.HasError = true;
                        this.Message = Languages.GetLocalizedString("locationInvalid") + " " + prefix + data;
                        this.ScannerMessage = Languages.GetShortenedString("invalidLocation");
                    }
                }
            }
            // An error forces CANCEL, so a rejected location cannot start a move; true is returned
            // anyway, so the chain stops at this handler.
            this.bc.Value = this.IsCancelText || this.HasError ? "CANCEL" : BCR_MOVE;
            return true;
        }
        /// <summary>
        /// Same flow as SetLocMove but through SetLocation, so Property is "Location", and Value
        /// becomes "+" for adding articles.
        /// </summary>
        public bool SetLocInput(string data, string prefix)
        {
            // Set the current location as source
            if (this.SetLocation(data, prefix))
            {
                // we do not run the check if we cancel this location nor if the passed value is incomplete
                if (!string.IsNullOrWhiteSpace(this.bc.Extra) && !this.bc.Extra.EndsWith("?"))
                {
                    try
                    {
                        int locID = int.Parse(this.bc.Extra);
                        try
                        {
                            // Check the current location
                            LocationView.CheckAcceptsProducts(locID, true);
                        }
                        catch (Exception ex)
                        {
                            ASMS2.Common.Logger.Error(ex);

                            // We got a trigger for the scanned "bad" location
                            Sydevan.Asms2.Devices.SignalView.Trigger(locID, false);

                            // block this barcode read with an error status
                            this.HasError = true;
                            this.Message = Languages.GetLocalizedString("locationInvalid") + " " + prefix + data;
                            this.ScannerMessage = Languages.GetShortenedString("invalidLocation");
                        }
                    }
                    catch (Exception parseEx)
                    {
                        ASMS2.Common.Logger.Error(parseEx);

                        // block this barcode read with an error status
                        this.HasError = true;
                        this.Message = Languages.GetLocalizedString("locationInvalid") + " " + prefix + data;
                        this.ScannerMessage = Languages.GetShortenedString("invalidLocation");
                    }
                }
            }
            this.bc.Value = this.IsCancelText || this.HasError ? "CANCEL" : BCR_ADD;
            if (this.HasError)
            {
                // Wraps the short error in the input-specific display format configured for the
                // scanner.
                this.ScannerMessage = ASMS2.SVC.BarcodeState.FormatScannerMessage(this.ScannerMessage, ASMS2.Common.ConfigManager.BCR_INPUT_ERROR_FORMAT);
            }
            return true;
        }
        /// <summary>
        /// Removal skips the accepts-products check; only the location lookup in SetLocation can
        /// fail it.
        /// </summary>
        public bool SetLocOuput(string data, string prefix)
        {
            // Unset the given location as source
            this.SetLocation(data, prefix);
            this.bc.Value = this.IsCancelText || this.HasError ? "CANCEL" : BCR_REMOVE;
            if (this.HasError)
            {
                this.ScannerMessage = ASMS2.SVC.BarcodeState.FormatScannerMessage(this.ScannerMessage, ASMS2.Common.ConfigManager.BCR_OUTPUT_ERROR_FORMAT);
            }
            return true;
        }
        public bool SetArtEdit(string data, string prefix)
        {
            // Extra is written before IsCancelText is read, so an edit prefix followed by CANCEL
            // gives Value "CANCEL".
            this.bc.Extra = data;

            this.bc.Property = "Action";
            this.bc.Value = this.IsCancelText ? "CANCEL" : BCR_EDIT;
            return true;
        }
        public bool SetUser(string data, string prefix)
        {
            // A blank name is stored as "?", the placeholder that CheckFreeBarcode looks for in a
            // User state when it takes a later free barcode as the user.
            this.bc.Extra = string.IsNullOrWhiteSpace(data) ? "?" : data;
            this.bc.Property = "User";
            this.bc.Value = this.IsCancelText ? "CANCEL" : string.Empty;
            return true;
        }
        public bool SetOrder(string data, string prefix)
        {
            // Extra takes the raw data first so that the cancel check below can see a CANCEL scan.
            this.bc.Extra = data;
            if (!this.IsCancelText)
            {
                try
                {
                    var id = Sydevan.Asms2.Reservations.Project.ParseProjectId(data);
                    if (id == null)
                    {
                        // A null project id is turned into an exception so that both failure cases
                        // share the catch below.
                        throw new InvalidOperationException();
                    }
                    this.bc.Extra = id.ToString();
                }
                catch (Exception)
                {
                    this.HasError = true;
                    this.Message = Languages.GetLocalizedString("orderInvalid", "Invalid order") + " " +
                                            prefix + data;
                    this.ScannerMessage = Languages.GetLocalizedString("orderInvalid", "Invalid order");
                    // Writing CANCEL into Extra makes IsCancelText true, so Value below becomes
                    // "CANCEL" as well, and HasError keeps IsOK false.
                    this.bc.Extra = "CANCEL";
                }
            }
            else
            {
                this.Message = this.ScannerMessage = Languages.GetShortenedString("orderCancelled", "Order Cancelled");
            }
            this.bc.Property = "Order";
            this.bc.Value = this.IsCancelText ? "CANCEL" : string.Empty;
            return true;
        }
        public bool SetArtIndex(string data, string prefix)
        {
            return this.SetArticleIndex(data, prefix);
        }
        /// <summary>
        /// The same unprefixed text means different things depending on the stored reception state
        /// of this client and reader; only when no state applies is it looked up as an article
        /// barcode.
        /// </summary>
        public bool CheckFreeBarcode(string data, string prefix)
        {
            // depending on the current reception state the free barcode is a quantity, a purchase order or a user
            if (data.Length > 0)
            {
                // process input
                var bcv = new ASMS2.SVC.BarcodeState(this.bc.ClientID, this.bc.ReaderID, 0);
                // BarcodeState is read with id 0, so the stored state for this client and reader
                // is consulted without tying it to this scan.
                bcv.SetTimeouts();
                if (bcv.ReadState())
                {
                    if (bcv.ReceptionState == (int)any_action.input)
                    {
                        this.bc.Property = "Qty";
                        this.bc.Extra = data;
                        this.bc.Value = string.Empty;
                        return true;
                    }
                    if (bcv.ReceptionState == (int)any_action.orders)
                    {
                        this.bc.Property = "PurchaseOrder";
                        this.bc.Extra = string.Empty;
                        // In the orders state the purchase order number goes into Value, not
                        // Extra, unlike the quantity and user cases.
                        this.bc.Value = data;
                        return true;
                    }
                    if (bcv.User.HasValidValue && bcv.User.Value == "?")
                    {
                        this.bc.Property = "User";
                        this.bc.Extra = data;
                        this.bc.Value = string.Empty;
                        return true;
                    }
                }
            }
            // in any other case treat the barcode as article name
            return this.SetArtByBarcode(data, prefix);
        }
        /// <summary>
        /// Returns false only for empty data; any non-empty text ends the chain, even when the
        /// lookup fails and HasError is set.
        /// </summary>
        public bool SetArtByBarcode(string data, string prefix)
        {
            if (data.Length > 0)
            {
                this.bc.Property = "Article";
                // The prefix is put back so the lookup sees the full printed barcode; a null
                // prefix from a no-prefix handler adds nothing in C# string concatenation.
                var barcode = prefix + data;

                // Keeps only the leading "#B#" plus digits when more "#…" text follows, e.g.
                // "#B#123#XYZ" is looked up as "#B#123".
                var rx = new Regex("(#B#[0-9]+)#.+");
                var ms = rx.Match(barcode);
                if (ms.Success && ms.Groups.Count > 1)
                {
                    barcode = ms.Groups[1].Value;
                }
                int? artID = ProductView.GetProductIdByBarcode(barcode);

                if (artID != null)
                {
                    this.bc.Extra = artID.Value.ToString();
                }
                else
                {
                    // Fallback for offcuts: the configured offcut prefix followed by a number is
                    // accepted if a product with that id exists.
                    int offcutID;
                    if (data.StartsWith(ASMS2.Common.ConfigManager.PrefixOffcutID) &&
                        int.TryParse(data.Substring(ASMS2.Common.ConfigManager.PrefixOffcutID.Length), out offcutID))
                    {
                        if (ProductView.GetProductIdById(offcutID.ToString()) != null)
                        {
                            this.bc.Extra = offcutID.ToString();
                            return true;
                        }
                    }
                    // block this barcode read with an error status
                    this.HasError = true;
                    this.Message = Languages.GetLocalizedString("articleInvalid") + " " + prefix + data;
                    this.ScannerMessage = Languages.GetShortenedString("invalidArticle");
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Checks only that the data is an integer; whether such an article exists is not tested
        /// here.
        /// </summary>
        public bool SetArticleIndex(string data, string prefix)
        {
            if (!this.IsCancelText)
            {
                int artID;
                if (int.TryParse(data, out artID))
                {
                    this.bc.Extra = data;
                }
                else
                {
                    // block this barcode read with an error status
                    this.HasError = true;
                    this.Message = Languages.GetLocalizedString("articleInvalid") + " " + prefix + data;
                    this.ScannerMessage = Languages.GetShortenedString("invalidArticle");
                }
            }
            this.bc.Property = "Article";
            this.bc.Value = this.IsCancelText || this.HasError ? "CANCEL" : string.Empty;
            return true;
        }
        /// <summary>
        /// Looks up the product by its id, on success storing the id that the lookup returns.
        /// </summary>
        public bool SetArtById(string data, string prefix)
        {
            if (!this.IsCancelText)
            {
                int? artID = ProductView.GetProductIdById(data);
                if (artID != null)
                {
                    this.bc.Extra = artID.Value.ToString();
                }
                else
                {
                    // block this barcode read with an error status
                    this.HasError = true;
                    this.Message = Languages.GetLocalizedString("articleInvalid") + " " + prefix + data;
                    this.ScannerMessage = Languages.GetShortenedString("invalidArticle");
                }
            }
            this.bc.Property = "Article";
            this.bc.Value = this.IsCancelText || this.HasError ? "CANCEL" : string.Empty;
            return true;
        }
        /// <summary>
        /// Offcut ids are tried before a name lookup. Every path returns true, so the handler chain
        /// ends once Property and the error state have been set.
        /// </summary>
        public bool SetArtByName(string data, string prefix)
        {
            if (!this.IsCancelText)
            {
                int offcutID;
                if (data.StartsWith(ASMS2.Common.ConfigManager.PrefixOffcutID) &&
                     int.TryParse(data.Substring(ASMS2.Common.ConfigManager.PrefixOffcutID.Length), out offcutID))
                {
                    if (ProductView.GetProductIdById(offcutID.ToString()) != null)
                    {
                        this.bc.Extra = offcutID.ToString();
                        this.bc.Property = "Article";
                        this.bc.Value = string.Empty;
                        return true;
                    }
                }

                // When the offcut route does not apply, the data is looked up as a product name.
                int? artID = ProductView.GetProductIdByName(data);
                if (artID != null)
                {
                    this.bc.Extra = artID.Value.ToString();
                }
                else
                {
                    // block this barcode read with an error status
                    this.HasError = true;
                    this.Message = Languages.GetLocalizedString("articleInvalid") + " " + prefix + data;
                    this.ScannerMessage = Languages.GetShortenedString("invalidArticle");
                }
            }
            this.bc.Property = "Article";
            this.bc.Value = this.IsCancelText || this.HasError ? "CANCEL" : string.Empty;
            return true;
        }
        /// <summary>
        /// Stores the raw data without any lookup, CANCEL included.
        /// </summary>
        public bool SetLocation2(string data, string prefix)
        {
            Console.WriteLine(prefix);
            this.bc.Extra = data; // setat inclusiv la cancel
            return true;
        }
        /// <summary>
        /// Mirrors SetLocation but with Property "MoveLocation", and any exception is rethrown as a
        /// new exception with the localized invalid-location text instead of being turned into
        /// HasError.
        /// </summary>
        public bool SetLocationMove(string data, string prefix)
        {
            try
            {
                if (!this.IsCancelText)
                {
                    int locID = this.GetLocationId(data, prefix);
                    if (locID > 0)
                    {
                        // Rezultatul - scanare completa
                        this.bc.Extra = locID.ToString();
                    }
                    else
                    {
                        // Assume incomplete scan only if there is a prefix 
                        // in ASMS storage areas that match the data
                        if (Location.AnyStartsWith(data))
                        {
                            this.bc.Extra = data + "?";
                        }
                        else
                        {
                            // block this barcode read with an error status
                            this.HasError = true;
                            this.Message = Languages.GetLocalizedString("locationInvalid") + " " + prefix + data;
                            this.ScannerMessage = Languages.GetShortenedString("invalidLocation");
                        }
                    }
                }
                this.bc.Property = "MoveLocation";
                this.bc.Value = this.IsCancelText || this.HasError ? "CANCEL" : string.Empty;
                return true;
            }
            catch
            {
                throw new Exception(Languages.GetLocalizedString("locationInvalid"));
            }
        }
        /// <summary>
        /// Resolves scanned text to a location id and stores it in Extra. Property is set first, so
        /// even a failed lookup leaves a Property; HasError then makes IsOK false.
        /// </summary>
        public bool SetLocation(string data, string prefix)
        {
            try
            {
                this.bc.Property = "Location";
                if (!this.IsCancelText)
                {
                    int locID = this.GetLocationId(data, prefix);
                    if (locID > 0)
                    {
                        // Rezultatul - scanare completa
                        this.bc.Extra = locID.ToString();
                    }
                    else
                    {
                        // Assume incomplete scan only if there is a prefix 
                        // in ASMS storage areas that match the data
                        if (Location.AnyStartsWith(data))
                        {
                            this.bc.Extra = data + "?";
                        }
                        else
                        {
                            // block this barcode read with an error status
                            this.HasError = true;
                            this.Message = Languages.GetLocalizedString("locationInvalid") + " " + prefix + data;
                            this.ScannerMessage = Languages.GetShortenedString("invalidLocation");
                        }
                    }
                }
            }
            catch
            {
                this.HasError = true;
                this.Message = Languages.GetLocalizedString("locationInvalid") + " " + prefix + data;
                this.ScannerMessage = Languages.GetShortenedString("invalidLocation");
            }
            this.bc.Value = this.IsCancelText || this.HasError ? "CANCEL" : string.Empty;
            return true;
        }
        /// <summary>
        /// Article ids with the ID prefix, EAN13 and 8-to-12-digit checks all end in this name
        /// lookup.
        /// </summary>
        public bool SetArtID(string data, string prefix)
        {
            return this.SetArtByName(data, prefix);
        }
        public bool SetArtNew(string data, string prefix)
        {
            this.bc.Extra = data;
            this.bc.Property = "Action";
            this.bc.Value = this.IsCancelText ? "CANCEL" : BCR_NEW;
            return true;
        }
        public bool SetOrderExec(string data, string prefix)
        {
            this.bc.Extra = data;
            this.bc.Property = "Action";
            this.bc.Value = this.IsCancelText ? "CANCEL" : BCR_EXECUTE;
            return true;
        }
        public bool SetPrint(string data, string prefix)
        {
            this.bc.Extra = data;
            this.bc.Property = "Action";
            this.bc.Value = this.IsCancelText ? "CANCEL" : BCR_PRINT;
            return true;
        }
        public bool SetReception(string data, string prefix)
        {
            this.bc.Extra = data;
            this.bc.Property = "Action";
            this.bc.Value = this.IsCancelText ? "CANCEL" : BCR_RECEPTION;
            return true;
        }
        public bool SetOrderDone(string data, string prefix)
        {
            this.bc.Extra = data;
            this.bc.Property = "Action";
            this.bc.Value = this.IsCancelText ? "CANCEL" : BCR_FINISH;
            return true;
        }
        /// <summary>
        /// Reuses the location lookup, keeping Property "Location"; Value checks only for cancel,
        /// so a failed lookup still carries CarryBack while HasError keeps IsOK false.
        /// </summary>
        public bool SetCarryBack(string data, string prefix)
        {
            this.SetLocation(data, prefix);
            this.bc.Value = this.IsCancelText ? "CANCEL" : BCR_CARRYBACK;
            return true;
        }
        /// <summary>
        /// A pallet is resolved as a location, then reported as an Article whose Value is "Pallet";
        /// an error turns Value into CANCEL.
        /// </summary>
        public bool SetArtPallet(string data, string prefix)
        {
            this.SetLocation(data, prefix);
            this.bc.Property = "Article";
            this.bc.Value = this.IsCancelText || this.HasError ? "CANCEL" : "Pallet";
            return true;
        }
        /// <summary>
        /// Reached only through the combined stock-and-order prefix; the data is stored unchecked.
        /// </summary>
        public bool SetR41Reservation(string data, string prefix)
        {
            this.bc.Extra = data;
            this.bc.Property = "Action";
            this.bc.Value = this.IsCancelText ? "CANCEL" : BCR_R41;
            return true;
        }
        /// <summary>
        /// The product is resolved by id through SetArtById, after which Property is changed from
        /// "Article" to "Action".
        /// </summary>
        public bool SetArtStock(string data, string prefix)
        {
            this.SetArtById(data, prefix);
            this.bc.Property = "Action";
            this.bc.Value = this.IsCancelText || this.HasError ? "CANCEL" : BCR_STOCK;
            return true;
        }
        /// <summary>
        /// In the input reception state a quantity is taken as is, cancel or not; otherwise a QTY
        /// prefix followed by CANCEL gives Value "CANCEL", since Extra is written before the check.
        /// </summary>
        public bool SetQty(string data, string prefix)
        {
            //if action is insert then set the data to qty and value empty
            var bcs0 = new ASMS2.SVC.BarcodeState(this.bc.ClientID, this.bc.ReaderID, 0);
            bcs0.SetTimeouts();
            if (bcs0.ReadState())
            {
                if (bcs0.ReceptionState == (int)any_action.input)
                {
                    this.bc.Property = "Qty";
                    this.bc.Extra = data;
                    this.bc.Value = string.Empty;
                    return true;
                }
            }
            this.bc.Extra = data;
            this.bc.Property = "Qty";
            this.bc.Value = this.IsCancelText ? "CANCEL" : string.Empty;
            return true;
        }
        /// <summary>
        /// Stores the raw location text via SetLocation2 under Property "Location2", without
        /// resolving it to an id.
        /// </summary>
        public bool SetLoc(string data, string prefix)
        {
            this.SetLocation2(data, prefix);
            this.bc.Property = "Location2";
            this.bc.Value = this.IsCancelText ? "CANCEL" : string.Empty;
            return true;
        }
        public bool BcrConfirm(string data, string prefix)
        {
            this.bc.Extra = data;
            this.bc.Property = "Confirm";
            this.bc.Value = this.IsCancelText ? "CANCEL" : string.Empty;
            return true;
        }
        #endregion
        #endregion

        #region Database
        #region Add/Update data

        /// <summary>
        /// A scan with Id zero or less, such as one built from raw text, is inserted; any other is
        /// updated.
        /// </summary>
        public bool Update()
        {
            if (this.bc.Id <= 0)
                return ((ASMS2DAL)BarcodeASMS.dal).Insert_Barcode(this.bc);
            return ((ASMS2DAL)BarcodeASMS.dal).Update_Barcode(this.bc);
        }

        public bool Log()
        {
            // The entry's state is always success; the error outcome goes into Code instead, 1 on
            // error and 0 otherwise.
            var entry = new PlcLogEntry
            {
                DateBegin = System.DateTime.Now,
                ID = Languages.GetLocalizedString("barcode"),
                State = (int)c_state.success
            };
            if (!string.IsNullOrWhiteSpace(this.Message))
            {
                // "$(CR)" markers in the message are flattened to spaces for the log.
                entry.Details = this.Message.Replace("$(CR)", " ");
            }
            entry.LocID = this.LocID;
            entry.Qty = this.BCQty;
            entry.Ref01 = this.bc.Text;
            entry.Ref02 = this.bc.Value;
            entry.Ref03 = this.bc.ReaderID;
            entry.BeginLocID = null;
            entry.EndLocID = null;
            entry.ArtID = this.ArtID;
            entry.Code = this.HasError ? 1 : 0;
            entry.BCID = this.bc.Id;
            return ((ASMS2DAL)BarcodeASMS.dal).Insert_PlcLog(entry);
        }

        /// <summary>
        /// Returns the parse result, not the execution result; execution failures show up through
        /// HasError, Message and the audit and log rows instead.
        /// </summary>
        public bool ProcessBarcode(ASMS2.BO.EF.Scanner scanner)
        {
            if (string.IsNullOrEmpty(this.bc.Text))
            {
                return false;
            }

            var executedOK = this.Parse(this.BParseReaderID);
            // Built after Parse so that it gets the reader ID cut from the text.
            var bcState = new ASMS2.SVC.BarcodeState(this.bc.ClientID, this.bc.ReaderID, this.bc.Id);

            if (scanner == null && !string.IsNullOrWhiteSpace(this.bc.ReaderID))
            {
                // When no scanner is passed in, the scanner is found by comparing its id, as text,
                // to the parsed reader ID.
                scanner = ASMS2.DAL.DAL_Scanners.GetScanners().FirstOrDefault(x => x.ScannerId.ToString().Eq(this.bc.ReaderID));
            }

            bcState.scanner = scanner;
            bcState.SetTimeouts();
            // The scan is saved whether or not parsing succeeded, and before the state machine
            // runs.
            this.Update();
            if (executedOK)
            {
                if (bcState.ReadState()) // this also adds lastscantime in ddbb
                {
                    if (bcState.Exec())  // this also adds lastsuccessfulscantime in ddbb
                    {
                        this.ArtID = bcState.ArtID;
                        this.LocID = bcState.LocID;
                        this.BCQty = bcState.Qty;
                        this.Action = bcState.Action;
                        this.ProfileID = bcState.ProfileID;
                        this.MachineName = bcState.MachineName;
                        // The full state text goes to Message and the short form to
                        // ScannerMessage, matching how error texts are split.
                        this.Message = bcState.DisplayState(false);
                        this.ScannerMessage = bcState.DisplayState(true);
                    }
                    else
                    {
                        this.HasError = true; // it was set in BarcodeState already but must be here too..
                        this.Message = bcState.Msg;
                        this.ScannerMessage = bcState.FmtErrMsg(bcState.ShortMsg);
                    }
                }
                else
                {
                    this.HasError = true; // it was set in BarcodeState already but must be here too..
                    this.Message = bcState.Msg;
                    this.ScannerMessage = bcState.FmtErrMsg(bcState.ShortMsg);
                }
                // Audit runs after the results or error texts are set, because it reads HasError
                // and Message.
                this.Audit(bcState);
            }
            else
            {
                // log wrong barcodes - they display in the Last-scanned-barcode screen
                this.Audit(bcState);
            }
            // Every processed scan is logged, whether it succeeded or not.
            this.Log();
            return executedOK; // if this fails the main dialog loop logs failure
        }
        #endregion Add/Mode data

        /// <summary>
        /// On error, writes one error entry. Otherwise, an add or remove scan without a valid
        /// article becomes a location entry, one with a valid article becomes a product entry
        /// parented to the last location entry, and any other scan becomes an unknown-scan entry.
        /// </summary>
        private void Audit(BarcodeState bcstate)
        {
            if (this.HasError)
            {
                var ae = new ASMS2.BO.EF.AuditEntry()
                {
                    Author = bcstate.ClientID,
                    EntryType = ASMS2.BO.EF.AuditEntryType.ScanBarcodeError,
                    EventSource = ASMS2.BO.EF.AuditEventSource.Barcode,
                    ErrorMessage = this.Message
                };
                // The raw scan text is stored as JSON in the entry's payload.
                ae.Payload = ASMS2.BO.DataUtils.GetJson(this.bc.Text, true, true);

                if (!string.IsNullOrWhiteSpace(bcstate.ArtID))
                {
                    ae.ProductId = Convert.ToInt32(bcstate.ArtID);
                }
                if (!string.IsNullOrWhiteSpace(bcstate.LocID))
                {
                    ae.LocationId = Convert.ToInt32(bcstate.LocID);
                }
                // For a nullable id, the comparison is false when the id is null, so the name
                // lookup is skipped.
                if (ae.LocationId > 0)
                {
                    ae.LocationName = Sydevan.Data.Cache.CacheFactory.Get<Sydevan.Asms2.Location>(ae.LocationId.Value, false)?.Name;
                }
                if (ae.ProductId > 0)
                {
                    var prod = Sydevan.Data.Cache.CacheFactory.Get<Sydevan.Asms2.Product>(ae.ProductId.Value, false);
                    ae.ProductName = prod?.Name;
                    ae.ProductTypeId = prod?.TypeId;
                    ae.ProductTypeName = prod?.TypeName;
                }
                ae.Quantity = 1;

                DAL_Audit.InsertAuditEntry(ae);
            }
            else
            {
                if (bcstate.IsActionAdd || bcstate.IsActionRemove)
                {
                    if (!bcstate.HasValidArticle)
                    {
                        var ae = new ASMS2.BO.EF.AuditEntry()
                        {
                            Author = bcstate.ClientID,
                            EntryType = ASMS2.BO.EF.AuditEntryType.ScanLocation,
                            EventSource = ASMS2.BO.EF.AuditEventSource.Barcode,
                        };
                        ae.Payload = ASMS2.BO.DataUtils.GetJson(this.bc.Text, true, true);
                        ae.LocationId = string.IsNullOrWhiteSpace(bcstate.LocID) ? (int?)null : Convert.ToInt32(bcstate.LocID);
                        if (ae.LocationId > 0)
                            ae.LocationName = Sydevan.Data.Cache.CacheFactory.Get<Sydevan.Asms2.Location>(ae.LocationId.Value, false)?.Name;
                        DAL_Audit.InsertAuditEntry(ae);
                        // Kept in a static field, so later product scans in any instance take this
                        // entry as their parent.
                        ASMS2.BO.EF.AuditEntry.LAST_SCANNED_LOCATION_AUDIT_ENTRY = ae;
                        return;
                    }
                }
                if (bcstate.IsActionAdd || bcstate.IsActionRemove)
                {
                    if (bcstate.HasValidArticle)
                    {
                        var ae = new ASMS2.BO.EF.AuditEntry()
                        {
                            ParentId = ASMS2.BO.EF.AuditEntry.LAST_SCANNED_LOCATION_AUDIT_ENTRY?.Id,
                            Author = bcstate.ClientID,
                            EntryType = ASMS2.BO.EF.AuditEntryType.ScanProduct,
                            EventSource = ASMS2.BO.EF.AuditEventSource.Barcode,
                        };
                        ae.Payload = ASMS2.BO.DataUtils.GetJson(this.bc.Text, true, true);
                        ae.ProductId = Convert.ToInt32(bcstate.ArtID);
                        ae.LocationId = Convert.ToInt32(bcstate.LocID);
                        if (ae.LocationId > 0)
                            ae.LocationName = Sydevan.Data.Cache.CacheFactory.Get<Sydevan.Asms2.Location>(ae.LocationId.Value, false).Name;
                        if (bcstate.IsPallet)
                        {
                            // Pallet scans get their own entry type text, and the product name and
                            // type are not filled in.
                            ae.EntryTypeAsString = "SCAN_PALLET";
                        }
                        else
                        {
                            if (ae.ProductId > 0)
                            {
                                var prod = Sydevan.Data.Cache.CacheFactory.Get<Sydevan.Asms2.Product>(ae.ProductId.Value, false);
                                ae.ProductName = prod.Name;
                                ae.ProductTypeId = prod.TypeId;
                                ae.ProductTypeName = prod.TypeName;
                            }
                        }
                        ae.Quantity = 1;
                        ae = DAL_Audit.InsertAuditEntry(ae);
                        // The latest product entry is kept statically as well, next to the latest
                        // location entry.
                        ASMS2.BO.EF.AuditEntry.LAST_SCANNED_PRODUCT_AUDIT_ENTRY = ae;
                        return;
                    }
                }
                // Scans that are neither add nor remove, such as actions, orders or quantities,
                // are recorded through this overload with the whole BarcodeState.
                ASMS2.DAL.DAL_Audit.InsertAuditEntry(bcstate.ClientID, ASMS2.BO.EF.AuditEntryType.ScanUnk, ASMS2.BO.EF.AuditEventSource.Barcode, bcstate);
            }
        }
        #endregion
    }
}
