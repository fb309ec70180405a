/*
 * Defines the stored Scanner record (table Scanners), ScannerEdit as its form model, and
 * ScannerView for lists. ScannerEdit's static constructor registers two triggers once for the
 * type: one fills the form from the stored row when Id is set, and one rebuilds the display Name
 * from ScannerId. It also registers required-field and timeout rules. Save rejects a ScannerId
 * already used by another row, then either updates the existing row or adds a new one within the
 * licensed count. Delete works only on saved scanners. Values move between form and entity through
 * Context.Import, which takes the target first and the source second.
 */
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Metadata;
using ASMS2.Common;
using ASMS2.Licensing;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using DC = System.ComponentModel.DataAnnotations;
using SC = System.ComponentModel.DataAnnotations.Schema;

namespace Sydevan.Asms2.Devices
{
    [Serializable]
    [SC.Table("Scanners")]
    public abstract class Scanner : Asms2PersistentEntity
    {
        public virtual int Id { get; set; }
        public virtual string ScannerId { get; set; }
        public virtual string ClientId { get; set; }
        public virtual string COMSettings { get; set; }
        public virtual int BaudRate { get; set; }
        public virtual string UserAccount { get; set; }
        public virtual bool? Confirm { get; set; }
        public virtual bool? TwoWays { get; set; }
        public virtual TimeSpan? UserTO { get; set; }
        public virtual TimeSpan? OrderTO { get; set; }
        public virtual TimeSpan? LocTO { get; set; }
        public virtual TimeSpan? ArtTO { get; set; }
        public virtual string MsgFmt_OK { get; set; }
        public virtual string MsgFmt_Err { get; set; }
        public virtual string MsgFmt_Custom { get; set; }

    }

    public abstract class ScannerEdit : Asms2PersistentEntity
    {
        static ScannerEdit()
        {
            // For a saved scanner (Id greater than 0), the stored Scanner is imported into the
            // form.
            Context.AddTrigger<ScannerEdit>(x => x.Id > 0, x =>
            {
                var scanner = Context.Find<Scanner>(x.Id);
                Context.Import(x, scanner);
            }, false
            );

            // A string length is never negative, so this condition holds for every ScannerId,
            // including null. For example, ScannerId "7" gives the Name "Scanner_7", and null
            // gives "Scanner_".
            Context.AddTrigger<ScannerEdit>(x => (x.ScannerId ?? "").Length >= 0, x =>
            {
                x.Name = "Scanner_" + x.ScannerId;
            }, false
            );

            // ScannerId must contain a non-blank character. Confirm and TwoWays are nullable so
            // the form can start unset, but a value must be chosen before it is valid.
            Context.AddValidationRule<ScannerEdit>(x => x.ScannerId, x => !string.IsNullOrWhiteSpace(x.ScannerId), "Required value");
            Context.AddValidationRule<ScannerEdit>(x => x.Confirm, x => x.Confirm != null, "Required value");
            Context.AddValidationRule<ScannerEdit>(x => x.TwoWays, x => x.TwoWays != null, "Required value");

            // Each timeout may be left empty. When it is set it must be zero or positive, so a
            // negative TimeSpan fails the rule.
            Context.AddValidationRule<ScannerEdit>(x => x.UserTO, x => x.UserTO == null || x.UserTO.Value >= TimeSpan.Zero, "Timout must be >= 0");
            Context.AddValidationRule<ScannerEdit>(x => x.OrderTO, x => x.OrderTO == null || x.OrderTO.Value >= TimeSpan.Zero, "Timout must be >= 0");
            Context.AddValidationRule<ScannerEdit>(x => x.LocTO, x => x.LocTO == null || x.LocTO.Value >= TimeSpan.Zero, "Timout must be >= 0");
            Context.AddValidationRule<ScannerEdit>(x => x.ArtTO, x => x.ArtTO == null || x.ArtTO.Value >= TimeSpan.Zero, "Timout must be >= 0");
        }
        /// <summary>
        /// New forms default to the current machine name as ClientId and the current user as
        /// UserAccount.
        /// </summary>
        public ScannerEdit() : base()
        {
            ClientId = ConfigManager.MachineName;
            UserAccount = ConfigManager.UserName;
        }


        [ReadOnly(true)]
        [DC.Display(Name = "resx:id")]
        public virtual int Id { get; set; }
        /// <summary>
        /// The type is fixed as "SCN" and has no setter, so the form cannot change it.
        /// </summary>
        [ReadOnly(true)]
        [DC.Display(Name = "resx:deviceType")]
        public virtual string Type { get { return "SCN"; } }

        [DC.Display(Name = "resx:scannerId")]
        public virtual string ScannerId { get; set; }
        [ReadOnly(true)]
        [DC.Display(Name = "resx:name")]
        public virtual string Name { get; set; }
        [DC.Display(Name = "resx:client")]
        public virtual string ClientId { get; set; }
        [DC.Display(Name = "resx:userAccount")]
        public virtual string UserAccount { get; set; }

        [Browsable(false)]
        public IEnumerable<string> ComPorts { get { return System.IO.Ports.SerialPort.GetPortNames(); } }

        /// <summary>
        /// The rates are yielded as strings to match the string BaudRate property that uses this
        /// lookup. "0" is the first option offered.
        /// </summary>
        [Browsable(false)]
        public IEnumerable<string> BaudRates
        {
            get
            {
                yield return "0";
                yield return "1200";
                yield return "2400";
                yield return "4800";
                yield return "9600";
                yield return "19200";
                yield return "38400";
                yield return "57600";
                yield return "115200";
            }
        }

        [DC.Display(Name = "resx:comPort")]
        [Lookup("this:" + nameof(ComPorts), null, AllowMissingValues = true)]
        public virtual string COMSettings { get; set; }

        [DC.Display(Name = "resx:baudRate")]
        [Lookup("this:" + nameof(BaudRates), null, AllowMissingValues = true)]
        public virtual string BaudRate { get; set; }

        [DC.Display(Name = "resx:confirm")]
        public virtual bool? Confirm { get; set; }

        [DC.Display(Name = "resx:twoWays")]
        public virtual bool? TwoWays { get; set; }

        [DC.Display(Name = "resx:userTimeOut")]
        public virtual TimeSpan? UserTO { get; set; }

        [DC.Display(Name = "resx:orderTimeOut")]
        public virtual TimeSpan? OrderTO { get; set; }

        [DC.Display(Name = "resx:locTimeOut")]
        public virtual TimeSpan? LocTO { get; set; }

        [DC.Display(Name = "resx:artTimeOut")]
        public virtual TimeSpan? ArtTO { get; set; }

        [DC.Display(Name = "resx:scannerMsgFmt_OK")]
        public virtual string MsgFmt_OK { get; set; }

        [DC.Display(Name = "resx:scannerMsgFmt_Err")]
        public virtual string MsgFmt_Err { get; set; }

        [DC.Display(Name = "resx:scannerMsgFmt_Custom")]
        public virtual string MsgFmt_Custom { get; set; }
        //Call on save

        public override int Save()
        {

            using (var db = Asms2DbContext.CreateContext())
            {
                Scanner s = null;
                var retVal = 0;
                // Excluding the row's own Id lets an unchanged ScannerId pass on update. A new
                // form has Id 0, so it is compared against every stored scanner. The exception
                // carries the key "scannerIdInUse" as its message.
                if (db.Set<Scanner>().Any(x => x.ScannerId == ScannerId && x.Id != Id))
                {
                    throw new Exception("scannerIdInUse");
                }
                // Update path: the stored row is found by key, marked Modified, and overwritten
                // with the form's values.
                if (Id > 0)
                {
                    s = db.Find<Scanner>(Id);
                    db.Entry(s).State = System.Data.Entity.EntityState.Modified;
                    Context.Import(s, this);

                    retVal = db.SaveChanges();
                }
                else
                {
                    // The licence limit caps the number of scanners. For example, with a limit of
                    // 2 and 2 rows already stored, the "errorMaxAmountOfScannersReached" exception
                    // is thrown before anything is added.
                    if (db.Set<Scanner>().Count() < 
                        ALX_Validator.NofModule("EXT_NOOFScanners"))
                    {
                        s = db.AddNew<Scanner>();
                    }
                    else
                    {
                        throw new Exception("errorMaxAmountOfScannersReached");
                    }

                    // The values are imported only after AddNew succeeds, so a rejected save
                    // leaves the context unchanged.
                    Context.Import(s, this);

                    retVal = db.SaveChanges();
                }

                // Returns the SaveChanges count from whichever branch ran.
                return retVal;
            }
        }

        public override int Delete()
        {
            using (var db = Asms2DbContext.CreateContext())
            {
                Scanner s = null;
                // Only a saved scanner (Id greater than 0) can be deleted. An unsaved form throws
                // instead of touching the database.
                if (Id > 0)
                {
                    s = db.Find<Scanner>(Id);
                    db.Entry(s).State = System.Data.Entity.EntityState.Deleted;

                 }
                else
                {
                    throw new InvalidOperationException("The scanner is not yet saved.");
                }

                return db.SaveChanges();
            }
        }


    }

    /// <summary>
    /// The list view shows identity, connection and mode columns. It leaves out the timeouts and
    /// message formats.
    /// </summary>
    public class ScannerView : EntityView<Scanner, ScannerView>
    {
        public int Id { get; set; }
        public string ScannerId { get; set; }
        public string ClientId { get; set; }
        public string COMSettings { get; set; }
        public int BaudRate { get; set; }
        public string UserAccount { get; set; }
        public bool? Confirm { get; set; }
        public bool? TwoWays { get; set; }
    }
}
