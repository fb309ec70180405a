/*
 * Rebuilds the state of one barcode reader on the server from its queue of stored scans, then
 * carries out the action that state describes. ReadState loads the scan rows for a
 * ClientID/ReaderID pair and replays them into element states for user, order, location, move
 * target, action, purchase order and article. While replaying it decides IsConfirmAction and
 * advances ReceptionState. Exec then acts on that state: product or pallet movements, receptions,
 * label printing, or executing and clearing an order, and it writes Msg and ShortMsg for the
 * reply. DisplayState, FmtErrMsg and Fmt turn the state into reader screen text or a plain line,
 * so ReadState must run before Exec or DisplayState.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using ASMS2.DAL;
using ASMS2.BO;
using ASMS2.BO.EF;
using ASMS2.BL;
using ASMS2.Licensing;
using Sydevan.Data;
using Sydevan.Data.Cache;
using Sydevan.Asms2;
using Sydevan.Asms2.ItemLocation;
using Sydevan.Asms2.Localization;
using Sydevan.Asms2.Devices;
using ASMS2.Common;

namespace ASMS2.SVC
{
    //CLASS BARCODESTATE DESDE LA PERSPECTIVA DEL SERVIDOR
    public class BarcodeState : ASMS2SVC
    {
        /// <summary>
        /// Raw control strings written to the reader. Fmt substitutes these for the matching
        /// $(NAME) placeholders declared below, and only when scanner-formatted output is
        /// requested.
        /// </summary>
        public const string BCR_ESC = "\x1b";
        public const string BCR_CLS = "\x1b[2J";
        public const string BCR_ACK = "\x06";
        public const string BCR_CR = "\x1bE";
        public const string BCR_GREEN = "\x1b[6q"; //MERLIN: BLUE LED
        public const string BCR_RED = "\x1b[8q";
        public const string BCR_HIGHTONE = "\x1b[0q"; //MERLIN: FIRST BEEP
        public const string BCR_LOWTONE = "\x1b[2q"; //MERLIN: LOW BEEP
        public const string BCR_GREEN_OFF = "\x1b[7q"; //MERLIN
        public const string BCR_SPACE = " ";

        public const string POWERSCAN_GUN_RESTORE  = "$+RX0$-";                                                   // RX0 - Gun power reset

        public const string POWERSCAN_BIND_ADDR    = "$+RF1234RN0$-";                                             // RF1234 - Bind the PS8 to the receiver id 1234, this will allow the PS8 to be scanned without having to aim at the receiver
                                                                                                                  // RN0 - No Laser while not scanning

        public const string POWERSCAN_CONFIG       = "$+RU1RV13BRH08RR05IE1ID0$-";                                // RU1 - Scan Mode is Press and RV13BRH08RR05 - Press and Release Sensitivity - H active, R release counts
                                                                                                                  // IE1 - Enable -- Restore Factory Defaults - Yes
                                                                                                                  // ID0 - Disable -- Restore All except Osc Page Factory Defaults - No

        public const string POWERSCAN_DSP_TIME  = "$+IR50IF50$-";                                                 // IR50 - Restore LED/Beeper Defaults - Yes    
                                                                                                                  // IF50 - Beeper Freq - (4000 Hz)

        public const string POWERSCAN_2WAY         = "$+RI1$-";                                                   // RI1 enable RF Diagnostic (only 1 and 5 second beeps)



        /// <summary>
        /// Lists every field placeholder in display order, with no control placeholders.
        /// </summary>
        public const string BCR_SCREEN = "$(USER)$(ORDER)$(LOC)$(ACTION)$(QTY)$(ART)$(MSG)";

        /// <summary>
        /// Default OK screen template. DisplayState passes it to SF.NZ together with the scanner's
        /// MsgFmt_OK, and expands control placeholders before field placeholders.
        /// </summary>
        public const string BCR_DSP = "$(CLS)$(USER) $(ORDER)$(CR)$(LOC)$(CR)$(ACTION) $(QTY) $(ART)$(CR)$(MSG)$(GREEN)";
        /// <summary>
        /// Template used for a Finish action on a reader. It carries only the message slot and the
        /// green signal.
        /// </summary>
        public const string BCR_DSP_CUSTOM_MSG = "$(CLS)$(MSG)$(GREEN)";
        /// <summary>
        /// Error template: clear screen, the message, the red signal and three low tones. FmtErrMsg
        /// passes it to SF.NZ together with the scanner's MsgFmt_Err.
        /// </summary>
        public const string BCR_DSP_ERR = "$(CLS)$(MSG)$(RED)$(LOWTONE)$(LOWTONE)$(LOWTONE)";
                                                                                
        /// <summary>
        /// Placeholder tokens. Fmt replaces the control tokens (CLS, CR, ESC, colours, tones), and
        /// DisplayState replaces the field tokens (USER, ORDER, LOC, ACTION, QTY, ART, MSG).
        /// </summary>
        public const string BCR_DSP_CLS  = "$(CLS)";                            
        public const string BCR_DSP_CR   = "$(CR)";                             
        public const string BCR_DSP_ESC  = "$(ESC)";                            
        public const string BCR_DSP_GREEN = "$(GREEN)";                         
        public const string BCR_DSP_RED   = "$(RED)";                           
        public const string BCR_DSP_HIGHTONE = "$(HIGHTONE)";                   
        public const string BCR_DSP_LOWTONE = "$(LOWTONE)";                     
        public const string BCR_DSP_MSG   = "$(MSG)";                           
        public const string BCR_DSP_USER = "$(USER)";
        public const string BCR_DSP_ORDER = "$(ORDER)";
        public const string BCR_DSP_LOC  = "$(LOC)";
        public const string BCR_DSP_ACTION = "$(ACTION)";
        public const string BCR_DSP_QTY  = "$(QTY)";
        public const string BCR_DSP_ART  = "$(ART)";
		
		/// <summary>
		/// Static hooks shared by every instance and invoked from Exec. If one is still unassigned
		/// when its branch runs, the call throws NullReferenceException, which Exec's catch turns
		/// into a false result with the exception text in Msg.
		/// </summary>
		public static Action<int,int> PrintLabel;
        /// <summary>
        /// Exec passes the id parsed from action.Data when receptions are not scan-only.
        /// </summary>
        public static Action<int> ExecuteReception;
		/// <summary>
		/// Exec calls this with location id, product id, quantity and purchase reference, in that
		/// order, when ConfigManager.ScanOnlyReception is on.
		/// </summary>
		public static Action<int,int,int,string> ExecuteSilentReception;


		/// <summary>
		/// Set only by ReadState and InitArticle. When true, Exec performs the action instead of
		/// validating or prompting.
		/// </summary>
		public bool IsConfirmAction { get; private set; }

        /// <summary>
        /// Together with ReaderID this selects the scan rows in ReadState, and the pair
        /// "ReaderID@ClientID" keys the repeated-scan table in Exec.
        /// </summary>
        public string ClientID {get;private set;}
        public string ReaderID {get;private set;}

        /// <summary>
        /// Msg holds the full text and ShortMsg the compact reader text. Both are overwritten by
        /// ReadState prompts and by every Exec outcome.
        /// </summary>
        public string Msg {get;set;}
        public string ShortMsg {get;set;}

        public int BCID {get;set;}
        /// <summary>
        /// CheckProfileID fills ProfileID and MachineName from action.Data; the constructor only
        /// sets ProfileID to 0.
        /// </summary>
        public int ProfileID {get;set;}
        public string MachineName {get;set;}
		

        /// <summary>
        /// Each element keeps a scanned value, extra data, a display text (AppMessage), a timestamp
        /// and the scan row id (PKIndex). The Init* methods reset them in a fixed hierarchy.
        /// </summary>
        protected BarcodeElementState user;
        protected BarcodeElementState order;
        protected BarcodeElementStateLocation location;
        /// <summary>
        /// Target location of a move. Only MoveLocation scans set it, and IsActionMove reads it.
        /// </summary>
        protected BarcodeElementStateLocation locationMove;
        public BarcodeElementState action;
        protected BarcodeElementState article;
        
        /// <summary>
        /// Filled only during the scan-only reception flow, where ReceptionState is above zero.
        /// </summary>
        protected BarcodeElementState purchaseOrder;
        protected BarcodeElementState qty;
         
        /// <summary>
        /// Scan rows from Get_BarcodeState for this reader; ReadState casts each entry to
        /// BarcodeScan.
        /// </summary>
        protected ArrayList bcs;

        /// <summary>
        /// Reader configuration. The constructor leaves it null, in which case NeedsConfirm is
        /// false, IsRealScanner is true and SetTimeouts does nothing.
        /// </summary>
        public ASMS2.BO.EF.Scanner scanner;

        /// <summary>
        /// Reception step counter. 0 means no reception; 1 waits for a location; 2 waits for a
        /// purchase order; 3 waits for an article; 4 waits for a quantity; 5 is ready. Each step is
        /// advanced by the ReadState case for that scan.
        /// </summary>
        public int ReceptionState; //FOR SCAN ONLY RECEPTION
        
		/// <summary>
		/// True when the scanner demands confirmation for anything except Print, or when a
		/// reception has its purchase order and now waits for the article (step 3).
		/// </summary>
		public bool NeedsConfirm
		{
            get
            {
                return (scanner != null && scanner.Confirm && action.Value != "Print")
				    || ReceptionState == 3;
            }
		}

        /// <summary>
        /// Builds every element before anything reads them. The location, action and article
        /// elements carry a localized name plus "???" as their error text.
        /// </summary>
        public BarcodeState(string ClientID,string ReaderID,int BCID)
        {
            this.ClientID = ClientID;
            this.ReaderID = ReaderID;
            this.BCID = BCID;

            // OPTIONAL
            ProfileID = 0;

            scanner = null;

            // scanner was set to null on the line above, so user and order are built with a
            // required flag of false.
            user      = new BarcodeElementState(scanner != null && scanner.UserReq) { ErrMsg = Languages.GetLocalizedString("ref01")+"???" };
            order     = new BarcodeElementState(scanner != null && scanner.OrderReq) { ErrMsg = Languages.GetLocalizedString("ref02")+"???" };
            
            locationMove = new BarcodeElementStateLocation();
        
            purchaseOrder = new BarcodeElementState(false);

            location  = new BarcodeElementStateLocation() { ErrMsg = Languages.GetLocalizedString("location")+"???" };
            action    = new BarcodeElementState(true) { ErrMsg = Languages.GetLocalizedString("action")+"???" };
            article   = new BarcodeElementState(true) { ErrMsg = Languages.GetLocalizedString("article")+"???" };

            // This call changes nothing while scanner is null. It has to be called again after
            // scanner is assigned.
            SetTimeouts();
        }

        /// <summary>
        /// Copies per-element timeouts from the scanner. The action element reuses the location
        /// timeout, and the purchase order reuses the article timeout. Each read uses .Value, so a
        /// timeout still null after SetDefaultTimeOuts throws InvalidOperationException.
        /// </summary>
        public void SetTimeouts()
        {
            if (scanner != null)
            {
                scanner.SetDefaultTimeOuts();

                user.timeout     = scanner.UserTO.Value;
                order.timeout    = scanner.OrderTO.Value;
                location.timeout = scanner.LocTO.Value;
                action.timeout   = scanner.LocTO.Value;

                purchaseOrder.timeout = scanner.ArtTO.Value;
                article.timeout = scanner.ArtTO.Value;
            }
        }

        public BarcodeElementState PurchaseOrder
        {
            get {return purchaseOrder;}
        }

        public BarcodeElementState Article
        {
            get {return article;}
        }

        /// <summary>
        /// Returns an empty string for a cancelled action. Exec treats "" as a cancel and calls
        /// Cancel on locationMove.
        /// </summary>
        public string Action
        {
            get
            {
                if (!IsActionCancel) return action.ToString();

                return string.Empty;
            }
        }

        /// <summary>
        /// The Article case copies the scan's Value into article.Data, so a pallet scan is one
        /// whose Value equals "Pallet".
        /// </summary>
        public bool IsPallet
        {
            get {return SF.Equals(article.Data,"Pallet");}
        }

        /// <summary>
        /// Returns article.Data with its "ChargeNo" prefix removed; "ChargeNo4711" gives "4711".
        /// Any other value gives an empty string.
        /// </summary>
        public string ChargeNo
        {
            get
            {
                if (!string.IsNullOrEmpty(article.Data) && article.Data.StartsWith("ChargeNo"))
                {
                    return article.Data.Substring("ChargeNo".Length);
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Quantity carried in article.Data, defaulting to 1. "5" gives 5 and "Pallet" gives 1. If
        /// SF.IsInteger accepts text that int.TryParse rejects, q ends at 0, because TryParse
        /// writes 0 on failure.
        /// </summary>
        public int Qty
        {
            get
            {
                string s = article.Data;

                int q = 1;

                if (SF.IsInteger(s))
                {
                    int.TryParse(s,out q);
                }

                return q;

            }
        }

        public BarcodeElementState Order
        {
            get {return order;}
        }

        public bool HasValidOrder
        {
            get {return order.HasValidValue;}	
        }

        public BarcodeElementStateLocation Location
        {
            get {return location;}
        }

        public bool HasValidLocationMove
        {
            get {return locationMove.HasValidValue;}
        }

        public bool HasValidLocation
        {
            get 
            {
                return location.HasValidValue;
            }
        }

        /// <summary>
        /// Raw location value. After a Location scan it can still hold a partial name ending in
        /// "?", which only a later Location2 scan replaces with an id.
        /// </summary>
        public string LocID
        {
            get {return location.Value;}
        }

        public string MoveLocID
        {
            get {return locationMove.Value;}
        }

        public BarcodeElementState User
        {
            get {return user;}
        }

        public bool HasValidArticle
        {
            get {return article.HasValidValue;}
        }

        public string ArtID
        {
            get {return article.Value;}
        }

        public bool HasValidUser
        {
            get {return user.HasValidValue;}	
        }

        /// <summary>
        /// The action predicates compare action.Value with fixed tokens using ordinal ==. Only the
        /// cancel check goes through Eq.
        /// </summary>
        public bool IsActionCarryBack 
        {
            get {return "CarryBack" == action.Value; }	
        }

        public bool IsActionStock
        {
            get {return "Stock" == action.Value; }	
        }
		
		public bool IsActionStockR41
        {
            get {return "R41" == action.Value; }	
        }


        public bool IsActionEdit
        {
            get {return "Edit" == action.Value; }	
        }

        public bool IsActionNew
        {
            get {return "New" == action.Value; }	
        }
        
        public bool IsActionCancel
        {
            get {return "CANCEL".Eq(action.Value);}	
        }

        public bool IsActionExecute
        {
            get {return "Execute" == action.Value;}	
        }

        public bool IsActionFinish
        {
            get {return "Finish" == action.Value;}
        }

        public bool IsActionAdd
        {
            get {return "+" == action.Value;}	
        }

        /// <summary>
        /// A move is a remove ("-") that also has a valid move target with a positive id.
        /// IsActionRemove is therefore true for moves as well.
        /// </summary>
        public bool IsActionMove
        {
            get {return IsActionRemove && locationMove.HasValidValue && locationMove.IntValue > 0;}	
        }

        public bool IsActionRemove
        {
            get {return "-" == action.Value;}	
        }

        /// <summary>
        /// The nested ifs stop at the first element that fails its check, so the later checks run
        /// only if all earlier ones passed. A pallet passes even when the article check fails.
        /// </summary>
        public bool CheckValidArticleAction()
        {
            string err = string.Empty;

            if (user.CheckValidValue(ref err))
            if (order.CheckValidValue(ref err))
            if (location.CheckValidValue(ref err))
            if (article.CheckValidValue(ref err)
            ||  IsPallet)
            if (action.CheckValidValue(ref err))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds reader text when bScanner is true, or a plain "label=value" line otherwise.
        /// Finish actions take their own path and return early.
        /// </summary>
        public string DisplayState(bool bScanner)
        {
            string display = "";
            // The local variable shadows the action field, which is why the next line reaches the
            // field through this.action.
            string action = Action;
            // Edit and New actions show the profile data that CheckProfileID will later parse.
            if (IsActionEdit || IsActionNew) action = action.Concat(" ", "ProfileId=".PrefixNE(this.action.Data));
            if (IsActionFinish)
            {
                if (bScanner)
                {
                    // The custom Finish template goes only through Fmt; no field placeholder is
                    // substituted on this path.
                    display = SF.NZ(scanner?.MsgFmt_Custom, BarcodeState.BCR_DSP_CUSTOM_MSG);
                    display = Fmt(display,bScanner);
                }
                else
                {
                    display = Msg;
                }
                return display;
            }

			if (bScanner)
			{
                display = SF.NZ(scanner?.MsgFmt_OK, BarcodeState.BCR_DSP);
                // Control placeholders are expanded first, so the Replace calls that follow see
                // only the field placeholders.
                display = Fmt(display,bScanner);

				display = display.Replace(BCR_DSP_USER,user.Display);
				display = display.Replace(BCR_DSP_ORDER,order.AppMessage);
				display = display.Replace(BCR_DSP_LOC,location.AppMessage);
				display = display.Replace(BCR_DSP_ACTION,action);

                // Quantity shows only above 1: Qty 3 becomes "3*", and Qty 1 leaves the slot
                // empty.
                string qty = (Qty > 1) ? Qty.ToString() + "*" : string.Empty;
                display = display.Replace(BCR_DSP_QTY,qty);

                display = display.Replace(BCR_DSP_ART,this.Article.AppMessage);
                display = display.Replace(BCR_DSP_MSG,ShortMsg);
			
                // Optional formats from ConfigManager wrap the whole screen as the $(MSG) of
                // another template. The format is chosen by whether an article is present and
                // whether the action is "+" or "-". For example, "+" with no valid article uses
                // BCR_INPUT_FORMAT.
                if (!HasValidArticle)
                {
                    if (action == "+" && !string.IsNullOrWhiteSpace(ConfigManager.BCR_INPUT_FORMAT)) display = FormatScannerMessage(display, ConfigManager.BCR_INPUT_FORMAT);
					if (action == "-" && !string.IsNullOrWhiteSpace(ConfigManager.BCR_OUTPUT_FORMAT)) display = FormatScannerMessage(display, ConfigManager.BCR_OUTPUT_FORMAT);
                }
                else
                {
                    if (action == "+" && !string.IsNullOrWhiteSpace(ConfigManager.BCR_ADD_FORMAT)) display = FormatScannerMessage(display, ConfigManager.BCR_ADD_FORMAT);
					if (action == "-" && !string.IsNullOrWhiteSpace(ConfigManager.BCR_REMOVE_FORMAT)) display = FormatScannerMessage(display, ConfigManager.BCR_REMOVE_FORMAT);
                }
            }
			else
			{
                // The plain path starts from an empty string and appends localized labelled parts,
                // then the action, then the quantity, then the product and Msg.
                display = display.Concat(" ", (Languages.GetLocalizedString("user") + "=").PrefixNE(user.Display));
                display = display.Concat(" ", (Languages.GetLocalizedString("order") + "=").PrefixNE(order.AppMessage));
                display = display.Concat(" ", (Languages.GetLocalizedString("location") + "=").PrefixNE(Location.AppMessage));
                display = display.Concat(" ", action);

                if (Qty > 1) display = display.Concat(" ", "*".PrefixNE(Qty.ToString()));

                display = display.Concat(" ", (Languages.GetLocalizedString("product") + "=").PrefixNE(Article.AppMessage));

				display = display.Concat(" ",Msg);
			}

            return display;

        }

        /// <summary>
        /// Bottom of the reset hierarchy. Clearing the article also drops any pending confirmation.
        /// </summary>
        protected void InitArticle()
        {
            this.IsConfirmAction = false;
            article.InitValue();

        }

        /// <summary>
        /// Resets action, location and purchase order, then the article. Anything scanned at
        /// location level or below is discarded.
        /// </summary>
        private void InitLocation()
        {
            action.InitValue();
            location.InitValue();
            purchaseOrder.InitValue();

            InitArticle();

        }

        /// <summary>
        /// Same as InitLocation, plus the move target.
        /// </summary>
        private void InitLocationMove()
        {
            this.InitLocation();
            locationMove.InitValue();

        }

        /// <summary>
        /// A new or cancelled order invalidates the location and everything beneath it.
        /// </summary>
        private void InitOrderRef()
        {
            order.InitValue();
            InitLocation();
        }

        /// <summary>
        /// A cancel clears the order and its dependents. Otherwise Extra must parse as an int: a
        /// non-numeric value throws, and ReadState then returns false.
        /// </summary>
        private void SetOrderRef(BarcodeScan bc)
        {
            if (bc.IsCancel) {
                InitOrderRef();
                return;
            }

            InitLocation();

            order.Value = bc.Extra;
            order.AppMessage = Asms2Database.GetOrderNameByOrderId(int.Parse(bc.Extra));
            order.TimeStamp = bc.ScanDate;
            order.PKIndex = bc.Id;

        }

        /// <summary>
        /// Any user scan, cancel or not, also resets the order and everything below it.
        /// </summary>
        private void SetUserRef(BarcodeScan bc)
        {
            if (bc.IsCancel) 
            {
                user.InitValue();
            }
            else 
            {
                user.Value  = bc.Extra;
                user.TimeStamp = bc.ScanDate;
                user.PKIndex = bc.Id;
            }

            InitOrderRef();

        }

        /// <summary>
        /// A location counts as existing when GetLocationId returns a positive id.
        /// </summary>
        public bool ExistingLoc(string locid)
        {
            return GetLocationId(locid, null) > 0;
        }

        /// <summary>
        /// Replays the stored scans into the element states and returns false on an empty queue or
        /// on any exception. Msg and ShortMsg may already be set when it returns false.
        /// </summary>
        public bool ReadState()
        {	
            bool isexecuting = false;
                    
            // Clears the article and the confirm flag first, so a stale confirmation from a
            // previous read cannot carry over.
            InitArticle();
            bcs = Get_BarcodeState(ClientID,ReaderID);
                        
            // Returns before the license check, so an empty queue never sets the license messages.
            if (bcs.Count <= 0) return false;
			
            // Recorrido inverso ya que la cola de barcodes son tal FCFS
			try
			{
				// Without the module the read is aborted through the catch below, leaving the
				// license messages in Msg and ShortMsg.
				if (!ALX_Validator.HasModule("GEN_WAREHOUSE"))
				{
					Msg = "Could not validate license";
					ShortMsg = "Invalid License";
					throw new InvalidOperationException("Could not validate license");
				}

                // Index 0 is applied last, so the "i == 0" checks below mean "this is the final
                // scan", and only that scan sets prompts or enables execution.
                for (int i=bcs.Count-1; i>=0; i--) 
                {
                    BarcodeScan bc = (BarcodeScan)bcs[i];

                    switch (bc.Property)
                    {
                        // A Confirm scan counts only as the final scan, and only if no article
                        // seen earlier in the replay was already executing. Otherwise it discards
                        // the article.
                        case "Confirm":
                        {
                            if (i == 0 && !isexecuting)
                                IsConfirmAction = true;
                            else
                                InitArticle();

                            break;
                        }


                        // A new action drops location, purchase order and article. A cancel also
                        // drops the order and leaves reception mode.
                        case "Action":
                        {
                            InitLocation();

                            if (bc.IsCancel)
                            {
                                InitOrderRef();
                                ReceptionState = 0;
                                if (i == 0) ShortMsg = Msg = "Cancelled";    
                            }
                                
                            // The value is stored even for a cancel, so IsActionCancel becomes
                            // true and Action returns "".
                            action.Value = bc.Value;
                            action.TimeStamp = bc.ScanDate;
                                    
                            action.Data = bc.Extra;
                                                
                            // A plain final action such as Print, Execute or Finish becomes
                            // executable at once. Edit waits for its article.
                            IsConfirmAction = !bc.IsCancel 
                                && !IsActionEdit
								&& i==0;

                            // Scan-only reception. If the action already carries a location in its
                            // Data, that location is taken whole and the flow jumps to step 2. The
                            // flow never confirms at this point.
                            if (ConfigManager.ScanOnlyReception && action.Value.Eq("Reception"))
                            {
                                ReceptionState = 1; // Waiting for Location Data
                                
				                if (!string.IsNullOrWhiteSpace(action.Data)) // Scan Location as whole
                                {
					                location.Value = action.Data;
					                ReceptionState = 2;
                                }

                                if (i == 0)
                                {
                                    if (ReceptionState == 1) ShortMsg = Msg = "Location = ?";
				                    else ShortMsg = Msg = "PurchaseOrder = ?";
                                }
				                IsConfirmAction = false;
                            }

                            break;
                        }


                        case "PurchaseOrder":
                        {
                            // Purchase order scans are ignored outside a reception.
                            if (ReceptionState <= 0) break;

                            purchaseOrder.Value = bc.Value;
                            purchaseOrder.TimeStamp = bc.ScanDate;
                            purchaseOrder.Data = bc.Extra;

                            IsConfirmAction = false;

                            // Moves the reception from step 2 to step 3, where NeedsConfirm
                            // becomes true.
                            ReceptionState ++; // waiting for Product Ref

                            if (i == 0)
                            {
                                ShortMsg = Msg = "Article = ?";    
                            }
                            IsConfirmAction = false;
                            break;
                        }


                        case "Article":
                        {
                            // A cancelled article clears only the article and leaves location and
                            // order intact.
                            if (bc.IsCancel)
                            {
                                InitArticle();
                                break;
                            }

                            // Remembered for the remaining scans, where a later Confirm, Article
                            // or Qty must not re-confirm an article that is already executing.
                            isexecuting = bc.IsExecuting;

                            int id = SF.Int(bc.Extra);
                            
                            article.PKIndex = bc.Id;
                            // Value carries the quantity or "Pallet" marker into Data, and Extra
                            // carries the id into Value. Qty and IsPallet rely on this crossing.
                            article.Data = bc.Value;
                            article.Value = bc.Extra;
                            article.Barcode = bc.Text;

                            if (IsPallet)
                            {
                                // A pallet id is looked up as a location in the cache, and a
                                // pallet scan confirms immediately.
                                article.AppMessage = CacheFactory.Get<Sydevan.Asms2.Location>(id, false).Name;
                                                
                                IsConfirmAction = true;
                            }
                            else
                            {
                                article.AppMessage = Asms2Database.GetProductNameByItemId(id);
                                article.TimeStamp = bc.ScanDate;
                                                

                                // During a reception the article advances the flow from step 3 to
                                // step 4 and asks for the quantity instead of confirming.
                                if (ReceptionState > 0) // Reception workflow
                                {
                                    ReceptionState ++;
                                    ShortMsg = Msg = "Quantity = ?";
                                    IsConfirmAction = false;
                                }
                                else if (i == 0 && !(NeedsConfirm && !IsActionEdit) && article.HasValue && !isexecuting && !IsActionNew)
                                    IsConfirmAction = true;


                            }

                            break;
                        }


                        case "Qty": // ONLY FOR SCANNEING WORKFLOW
                        {
                            // In a reception only a final Qty scan counts: it stores the quantity
                            // in article.Data, moves the flow to step 5 and confirms. Earlier Qty
                            // scans are ignored.
                            if (ReceptionState > 0) // Reception workflow
                            {
                                if (i == 0)
                                {
                                    ReceptionState ++;
                                    article.Data = bc.Extra;
                                    IsConfirmAction = true;
                                }
                                break;
                            }

                            // Outside a reception a quantity confirms a pending article. Otherwise
                            // the article is reset, yet the quantity below is still written into
                            // it.
                            if (i == 0 && NeedsConfirm && this.HasValidArticle && !isexecuting)
                                IsConfirmAction = true;
                            else
                                InitArticle();

                            article.TimeStamp = bc.ScanDate;
                            
                            article.Data = bc.Extra;

                            break;
                        }
						

                        // A Location scan carries the action in Value ("+" or "-") and the
                        // location in Extra. An Extra ending in "?" is a partial name kept as text
                        // until Location2 completes it.
                        case "Location":
                        {
                            if (bc.IsCancel)
                            { 
                                InitLocation();
                                break;
                            }

                            InitArticle();

                            action.Value = bc.Value;

                            if (!bc.Extra.EndsWith("?")) 
                            {
                                // Any other Extra must be a numeric id. A non-numeric value
                                // throws, and the read fails.
                                string name = Asms2Database.GetLocationNameByLocationId(int.Parse(bc.Extra));
                                location.AppMessage = name;
                            }
                            else
                                location.AppMessage = bc.Extra;

                            location.Value = bc.Extra;
                            if (!string.IsNullOrEmpty(bc.Extra)) location.Data = null;

                            action.TimeStamp = bc.ScanDate;
                            location.TimeStamp = bc.ScanDate;

                            location.PKIndex = bc.Id;
                            action.PKIndex = bc.Id;

                            // An add at reception step 1 supplies the location and moves the flow
                            // to step 2.
                            if (bc.Value == "+" && ReceptionState == 1)
                            {
                                ReceptionState ++;

                                if (i == 0)
                                {
                                    ShortMsg = Msg = "PurchaseOrder = ?";    
                                }
                            }

                            break;
                        }


                        // Same handling as Location, but it fills the move target that
                        // IsActionMove and Exec use.
                        case "MoveLocation":
                        {
                            if (bc.IsCancel)
                            { 
                                InitLocationMove();
                                break;
                            }

                            InitArticle();

                            action.Value = bc.Value;

                            if (!bc.Extra.EndsWith("?")) 
                            {
                                string name = Asms2Database.GetLocationNameByLocationId(int.Parse(bc.Extra));
                                locationMove.AppMessage = name;
                            }
                            else
                                locationMove.AppMessage = bc.Extra;

                            locationMove.Value = bc.Extra;
                            if (!string.IsNullOrEmpty(bc.Extra)) locationMove.Data = null;

                            action.TimeStamp = bc.ScanDate;
                            locationMove.TimeStamp = bc.ScanDate;

                            locationMove.PKIndex = bc.Id;
                            action.PKIndex = bc.Id;
                            break;
                        }


						// Completes a partial location. With location.Value "A1?" and Extra "05",
						// the name "A105" is looked up; a miss sets the invalid-location message
						// and fails the read.
						case "Location2":
						{
							if (bc.IsCancel)
							{ 
								InitLocation();
								break;
							}
								
							InitArticle();
								
							// Ignored when no location was scanned before it. If the earlier
							// location was already complete, the read fails.
							if (location.Value.Length > 0)
							{
								if (location.Value.EndsWith("?")) 
								{
									string location_text = location.Value.Substring(0, location.Value.Length-1) + bc.Extra;

                                    int? idloc = Sydevan.Asms2.Location.FindLocationByName(location_text);

                                    if (idloc == null)
                                    {
                                        ShortMsg = Msg = Languages.GetShortenedString("invalidLocation");

										throw new InvalidOperationException("Location not found");
                                    }
										
                                    this.location.AppMessage = location_text;
                                    
                                    // Runs with the found id and whether an order is present. An
                                    // exception from it also ends up in the catch below.
                                    Sydevan.Asms2.LocationView.CheckAcceptsProducts(idloc.Value, Order.HasValue);

                                    // reemplaza el scan incompleto por el definitivo
                                    location.Data=null;
                                    location.Value = idloc.ToString();
                                }
                                else
                                {
									throw new InvalidOperationException("Invalid location scan");
                                }

								location.TimeStamp = bc.ScanDate;
								location.PKIndex = bc.Id;
							}
								
							break;
						}
							
						
                        case "Order":
                        {
                            SetOrderRef(bc);
                            break;
                        }

                        case "User":
                        {
                            SetUserRef(bc);
                            break;
                        }

                    }
                }

                return true;
			}
			catch
			{
				return false;
			}
                        
        }

        /// <summary>
        /// Splits action.Data on '@'. "12@PC1" gives ProfileID 12 and MachineName "PC1", while null
        /// Data becomes "" and leaves MachineName null. Only a positive ProfileID succeeds;
        /// anything else sets an error message that depends on whether Data was empty.
        /// </summary>
        private bool CheckProfileID()
        {
            string[] array = (action.Data ?? "").Split('@');

            MachineName = array.ElementAtOrDefault(1);
            ProfileID = SF.Int(array.First());

            if (ProfileID > 0)
                return true;
            
            if (string.IsNullOrEmpty(action.Data))
            {
                Msg = "Need valid Profile Id";
                ShortMsg = Sydevan.Asms2.Localization.Languages.GetShortenedString("invalidProfileId");
            }
            else
            {
                Msg = string.Format(Languages.GetLocalizedString("invalidProfileId") + " {0}", action.Data);
                ShortMsg = Sydevan.Asms2.Localization.Languages.GetShortenedString("invalidProfileId") + " : " + action.Data;
            }

            return false;
        }

        /// <summary>
        /// Acts on the state ReadState built. It returns false with Msg and ShortMsg set on
        /// failure, and true both after a successful action and when it only prompts or has nothing
        /// to do.
        /// </summary>
        public bool Exec()
        {
            // A cancelled action also cancels the pending move target.
            if (Action == "") locationMove?.Cancel();

            // An unconfirmed Move is only validated: the target must accept products, taking into
            // account whether an order is set. A rejection cancels the target.
            if (!IsConfirmAction && Action == "Move")
            {
                try
                {
                    LocationView.CheckAcceptsProducts(int.Parse(this.MoveLocID), !string.IsNullOrWhiteSpace(Order?.Value));
                }
                catch (Exception ex)
                {
                    locationMove.Cancel();
                    Msg = ex.Message;
                    ShortMsg = Languages.GetShortenedString("invalidAction");
                    return false;
                }
            }
            else if (IsConfirmAction)
            {
                // Marks the related elements and stores "EXEC" on the article row before any
                // branch runs, even one that later fails.
                this.Executing();
                
                // && binds tighter than ||, so this branch runs for any "Reception" action, or for
                // an add during an active scan-only reception.
                if (Action == "Reception" || ReceptionState > 0 && Action == "+" && ConfigManager.ScanOnlyReception) // Reception workflow
                { 
                    if (!ConfigManager.ScanOnlyReception)
                    {
                        try
                        {
                            int ioid = int.Parse(action.Data);
                            BarcodeState.ExecuteReception(ioid);
                            Msg = "OK";
                            ShortMsg = "OK";
                            return true;
                        }
                        catch (Exception ex)
                        {
                            Msg = ex.Message;
                            ShortMsg = ex.Message;
                            return false;
                        }
                    }
                    else
                    {
                        try
                        {
                            string location_id = location.Value;
                            // When no Location scan arrived, the location id comes from the
                            // Reception action's own data.
                            if (string.IsNullOrWhiteSpace(location_id)) location_id = action.Data;
                            int locationId = int.Parse(location_id);
                            string purchaseRef = purchaseOrder.Value;
                            int productId = int.Parse(article.Value);
                            int quantity  = int.Parse(article.Data);

                            BarcodeState.ExecuteSilentReception(locationId, productId, quantity, purchaseRef);

                            Msg = "OK";
                            ShortMsg = "OK";
                            return true;
                        }
                        catch (Exception ex)
                        {
                            Msg = ex.Message;
                            ShortMsg = ex.Message;
                            return false;
                        }
                    }
                }

                else if (Action == "Print")
                {
                    try
                    {
                        // Print needs either a valid article or data on the action. Lacking both,
                        // it only asks for the article and still returns true.
                        if (string.IsNullOrEmpty(action.Data) && !article.HasValidValue)
                        {
                            Msg = "Article ?";
                            ShortMsg = "Article ?";
                        }
                        else
                        {
                            // A valid article wins. Otherwise action.Data is tried as a barcode
                            // and then parsed as a numeric id, and a failed parse is reported
                            // through the catch.
                            int productId = article.HasValidValue
                                ? article.IntValue
                                : ProductView.GetProductIdByBarcode(action.Data) ?? int.Parse(action.Data);
                            BarcodeState.PrintLabel(productId,1);

                            ShortMsg = Msg = $"Print {productId}";
                        }
                        return true;
                    }
                    catch (Exception ex)
                    {
                        Msg = ex.Message;
                        ShortMsg = ex.Message;
                        return false;
                    }
                }
                
                // New and Edit only validate the profile here and then fall through to return
                // true. Stock and R41 likewise return true without doing anything.
                if (IsActionNew)
                {
                    if (!CheckProfileID()) return false;
                } 
               
                else if (IsActionExecute)
                {
                    try
                    {
                        // Execute needs an order and a numeric location id in action.Data. The
                        // success messages are set before the project call, and the catch
                        // overwrites them if it fails.
                        if (string.IsNullOrWhiteSpace(Order.Value)) {
                            throw new Exception("Order missing");
                        }
                        if (!int.TryParse(action.Data, out int locationId)) {
                            throw new Exception("Location missing");
                        }

                        Msg = Languages.GetLocalizedString("orderComplete", "Order Complete");
                        ShortMsg = Languages.GetShortenedString("orderComplete", "Order Complete");
                        ItemLocationView.ExecuteProject(int.Parse(Order.Value), locationId);
                        return true;
                    }
                    catch (Exception ex) {
                        Msg = ex.Message;
                        ShortMsg = ex.Message;
                        return false;
                    }
                }
                else if (IsActionFinish)
                {
                    try
                    {
                        if (string.IsNullOrWhiteSpace(Order.Value)) {
                            throw new Exception("Order missing");
                        }

                        Msg = Languages.GetLocalizedString("orderComplete", "Order Complete");
                        ShortMsg = Languages.GetShortenedString("orderComplete", "Order Complete");
                        // Finish needs only the order.
                        ItemLocationView.ClearProject(int.Parse(Order.Value));
                        return true;
                    }
                    catch (Exception ex) {
                        Msg = ex.Message;
                        ShortMsg = ex.Message;
                        return false;
                    }
                }
                
                
                else if (IsActionEdit) 
                {
                    if (!CheckProfileID()) return false;
                }
                else if (IsActionStockR41)
                {
                }
                else if (IsActionStock) 
                {
                }
                else if (CheckValidArticleAction()) 
                {
                    try
                    {
                        // A pallet action moves the pallet for the location and triggers the
                        // location's signal with true.
                        if (IsPallet)
                        {
                            Movements.PalletAction(action.Value,location.IntValue,article.IntValue);
                            SignalView.Trigger(Location.IntValue,true);

                            Msg = string.Format(
                                    (IsActionAdd
                                      ? "{0} " + Languages.GetLocalizedString("pallet") + " {1} " + Languages.GetLocalizedString("addedToLocation") + " {2}"
                                      : IsActionRemove 
                                          ? "{0} " + Languages.GetLocalizedString("pallet") + " {1} " + Languages.GetLocalizedString("removedFromLocation") + " {2}"
                                          : ""
                                    ),Qty,Article.AppMessage,Location.AppMessage);

                            ShortMsg = 
                                IsActionAdd
                                      ? Qty + " " + Languages.GetShortenedString("palletsAdded", "Pallets Added")
                                      : IsActionRemove 
                                          ? Qty + " " + Languages.GetShortenedString("palletsRemoved", "Pallets Removed")
                                          : "";

                        }
                        else
                        {
                            string deviceIndex = ReaderID + '@' + ClientID;
                            // One table per reader maps a barcode to the last action and its
                            // expiry time.
                            var scannerTable = BarcodeASMS.m_ScannerIgnoreIfRepeated.GetOrAdd(deviceIndex, _ => new Dictionary<string, Tuple<string, DateTime>>());

                            scannerTable.TryGetValue(article.Barcode, out var lastScan);
                            // The same action on the same barcode before expiry is rejected. With
                            // a 5 minute BarcodeHashTimeout, a second "+" of one barcode within 5
                            // minutes fails, while a "-" is accepted.
                            if (Action == lastScan?.Item1 && lastScan?.Item2 > DateTime.Now)
                            {
                                Msg = Languages.GetLocalizedString("alreadyScanned", "Already Scanned");
                                ShortMsg = Languages.GetShortenedString("alreadyScanned");
                                return false;
                            }



                            // valida que el producto exista...
                            int? id = ProductView.GetProductIdById(article.StringValue("0"));

                            if (!id.HasValue)
                            {
                                Msg = Languages.GetLocalizedString("articleInvalid") + " " + article.IntValue;
                                ShortMsg = Languages.GetShortenedString("invalidArticle");
                                return false;
                            }
                            
                            // A move is registered with the target location id. Every other action
                            // passes its own token and 0 as the target.
                            if (IsActionMove)
                                Movements.RegisterProductLocationMovements("Move",Article.IntValue,Location.IntValue,User.Value,Qty,Order.Value,locationMove.IntValue);
                            else
                                Movements.RegisterProductLocationMovements(action.Value,Article.IntValue,Location.IntValue,User.Value,Qty,Order.Value,0);
                            
                            // Barcodes that IgnoreScanIfRepeated selects get a fresh expiry. For
                            // any other barcode the table is only pruned of expired entries.
                            if (BarcodeASMS.IgnoreScanIfRepeated(article.Barcode))
                                scannerTable[article.Barcode] = Tuple.Create(Action, DateTime.Now.AddMinutes(ConfigManager.BarcodeHashTimeout));
                            else
                            {
                                foreach (var kvp in scannerTable.Where(x => x.Value.Item2 < DateTime.Now).ToList())
                                    scannerTable.Remove(kvp.Key);
                            }

                            SignalView.Trigger(this.Location.IntValue,true);

                            string fmt =
                                (IsActionMove ? "{0} " + Languages.GetLocalizedString("itemsOfProduct") + " {1} " + Languages.GetLocalizedString("removedFromLocation") + " {2} " + Languages.GetLocalizedString("addedToLocation") + " {3}"
                                : IsActionAdd ? "{0} " + Languages.GetLocalizedString("itemsOfProduct") + " {1} " + Languages.GetLocalizedString("addedToLocation") + " {2}"
                                : IsActionRemove ? "{0} " + Languages.GetLocalizedString("itemsOfProduct") + " {1} " + Languages.GetLocalizedString("removedFromLocation") + " {2}"
                                : "");
                            if (!string.IsNullOrEmpty(fmt))
                            {
                                // The fourth argument is used only by the move text; the add and
                                // remove texts have three slots.
                                Msg = string.Format(fmt,Qty,Article.AppMessage,Location.AppMessage,locationMove.AppMessage);
                                ShortMsg = (IsActionMove ? Qty + " " + Languages.GetShortenedString("itemsMoved")
                                            : IsActionAdd ? Qty + " " + Languages.GetShortenedString("itemsAdded")
                                                : IsActionRemove ? Qty + " " + Languages.GetShortenedString("itemsRemoved")
                                                : "");
                            }

                            // The audit entry is chained to the last scanned product entry. Every
                            // action other than add, including a move, is recorded as REMOVE.
                            var auditEntry = new AuditEntry();
                            if (AuditEntry.LAST_SCANNED_PRODUCT_AUDIT_ENTRY != null) auditEntry.ParentId = AuditEntry.LAST_SCANNED_PRODUCT_AUDIT_ENTRY.Id;
                            auditEntry.Author = User.Value;
                            auditEntry.EventSource = AuditEventSource.Software;
                            auditEntry.EntryType = (IsActionAdd ? AuditEntryType.ADD : AuditEntryType.REMOVE);
                            auditEntry.LocationId = Location.IntValue;
                            auditEntry.ProductId = Article.IntValue;
                            if (auditEntry.LocationId > 0) auditEntry.LocationName = CacheFactory.Get<Sydevan.Asms2.Location>(auditEntry.LocationId.Value, false).Name;
                            if (auditEntry.ProductId > 0)
                            {
                                var product = CacheFactory.Get<Sydevan.Asms2.Product>(auditEntry.ProductId.Value, false);
                                auditEntry.ProductName = product.Name;
                                auditEntry.ProductTypeId = product.TypeId;
                                auditEntry.ProductTypeName = product.TypeName;
                            }
                            auditEntry.Quantity = Qty;
                            auditEntry.PayloadAsObject = new { Qty, Order.Value, Action = action.Value };
                            DAL_Audit.InsertAuditEntry(auditEntry);

                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure turns the location signal off (false) before reporting the
                        // exception text.
                        SignalView.Trigger(Location.IntValue, false);
                        Msg = ex.Message;
                        ShortMsg = ex.Message;
                        return false;
                    }
                }
                else 
                {
                    Msg = Languages.GetLocalizedString("invalidAction");
                    ShortMsg = Languages.GetShortenedString("invalidAction");
                    return false;
                }

            }
            else if (NeedsConfirm && CheckValidArticleAction()) 
            {
                int? id = ProductView.GetProductIdById(article.StringValue("0"));

                if (!id.HasValue)
                {
                    Msg = Languages.GetLocalizedString("articleInvalid") + " " + article.IntValue;
                    ShortMsg = Languages.GetShortenedString("invalidArticle");
                    return false;
                }
                else
                {
                    Msg = Languages.GetLocalizedString("quantity") + "?";
                    ShortMsg = Languages.GetLocalizedString("quantity") + "?";
                }
            }
            else if (NeedsConfirm && ReceptionState == (int)any_action.input)
            {
                Msg = Languages.GetLocalizedString("quantity") + "?";
                ShortMsg = Languages.GetLocalizedString("quantity") + "?";
            }

            return true;

        }

        /// <summary>
        /// Aligns the timestamps of user, order, location, move target and purchase order with the
        /// article's timestamp, then stores "EXEC" on the article's scan row through the data
        /// layer.
        /// </summary>
        public void Executing()
        {
            locationMove.UpdateTimeStamp(article.TimeStamp,false);
            location.UpdateTimeStamp(article.TimeStamp,false);
            user.UpdateTimeStamp(article.TimeStamp,false);
            purchaseOrder.UpdateTimeStamp(article.TimeStamp,false);
            order.UpdateTimeStamp(article.TimeStamp,false);

            ((ASMS2DAL)dal).Update_BarcodeValue(article.PKIndex,"EXEC");
        }

        
        /// <summary>
        /// The template goes through Fmt before the message is inserted, so placeholders inside
        /// errmsg are never expanded. Expansion happens only when IsRealScanner is true.
        /// </summary>
        public string FmtErrMsg(string errmsg)
        {
            string fmt = SF.NZ(scanner?.MsgFmt_Err, BarcodeState.BCR_DSP_ERR);

            return Fmt(fmt,IsRealScanner).Replace(BCR_DSP_MSG,errmsg);
        }



        /// <summary>
        /// Here the message is inserted first and Fmt runs afterwards, so control placeholders
        /// inside the message are expanded. A blank format yields just the expanded message.
        /// </summary>
        public static string FormatScannerMessage(string message, string format)
        {
            if (string.IsNullOrWhiteSpace(format)) format = BarcodeState.BCR_DSP_MSG;
            return BarcodeState.Fmt(format.Replace(BCR_DSP_MSG,message),true);
        }
 
		/// <summary>
		/// With bScannerFmt false the template comes back unchanged, placeholders included.
		/// </summary>
		public static string Fmt(string fmt,bool bScannerFmt) 
        {
            string res = fmt;

            if (bScannerFmt)
            {
                res = res.Replace(BCR_DSP_CR,BCR_CR);
                res = res.Replace(BCR_DSP_ESC,BCR_ESC);
                res = res.Replace(BCR_DSP_CLS,BCR_CLS);
                res = res.Replace(BCR_DSP_GREEN,BCR_GREEN);
                // Red expands to the green-off string followed by red, so switching to red also
                // clears green.
                res = res.Replace(BCR_DSP_RED,BCR_GREEN_OFF+BCR_RED);
                res = res.Replace(BCR_DSP_HIGHTONE,BCR_HIGHTONE);
                res = res.Replace(BCR_DSP_LOWTONE,BCR_LOWTONE);
            } 
            return res;
		}

        /// <summary>
        /// A missing scanner configuration counts as a real reader.
        /// </summary>
        public bool IsRealScanner
        {
            get 
            {
                return scanner == null || scanner.IsRealScanner;
            }
        }
    }

}
