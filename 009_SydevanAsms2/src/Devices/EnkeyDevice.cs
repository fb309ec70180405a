/*
 * Defines the stored Enkey board record, which is linked to a general Device row through DeviceId.
 * It also defines EnkeyEdit, the form model that copies values between the form and both rows, and
 * EnkeyView, a list view that reads the Device fields through paths. EnkeyEdit's static
 * constructor registers validation, visibility and a load trigger once for the type. Save creates
 * or updates the Enkey/Device pair in one context and commits it with a single SaveChanges. Both
 * Delete overrides go through the static EnkeyDevice.Delete, which removes the two rows together.
 */
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using DC = System.ComponentModel.DataAnnotations;
using SC = System.ComponentModel.DataAnnotations.Schema;
using Sydevan.Data.Metadata;
using System.IO.Ports;
using System.ComponentModel;
using Sydevan.Asms2.Localization;
using ASMS2.Common;
using ASMS2.Licensing;
using System.Data.Entity;

namespace Sydevan.Asms2.Devices
{
    [Serializable]
    [SC.Table("Enkey")]
    public abstract class EnkeyDevice : Asms2PersistentEntity
    {
        public virtual int Id { get; set; }
        public virtual bool SydevanIO { get; set; }
        public virtual int DeviceId { get; set; }
        public virtual string ComPort { get; set; }
        public virtual string IPAddress { get; set; }
        public virtual int? IPPort { get; set; }
        public virtual int BaudRate { get; set; }
        public virtual int Address { get; set; }

        public static void Delete(int id)
        {
            using (var db = Asms2DbContext.CreateContext())
            {
                // First throws if no Enkey row has this id. The Device row is then found through
                // the board's DeviceId, so it must be read after the board.
                var dev = db.Set<EnkeyDevice>().First(x => x.Id == id);
                db.Entry(dev).State = EntityState.Deleted;
                // Both rows are marked Deleted before the single SaveChanges, so they are written
                // in the same call and the Device row does not outlive its board.
                db.Entry(db.Set<Device>().First(x => x.Id == dev.DeviceId)).State = EntityState.Deleted;
                db.SaveChanges();
            }
        }

        public override int Delete()
        {
            // Returns 1 whatever the number of rows SaveChanges reported, even though two rows are
            // marked for deletion.
            Delete(this.Id);

            return 1;
        }
    }

    public abstract class EnkeyEdit : Asms2PersistentEntity
    {
        // static constructor
        static EnkeyEdit()
        {
            // Address must be 0 to 99. The constructor's default of 99 sits at the top of that
            // range. BaudRate accepts zero.
            Context.AddValidationRule<EnkeyEdit>(x => x.Address, x => x.Address >= 0 && x.Address < 100, "range(0, 99)");
            Context.AddValidationRule<EnkeyEdit>(x => x.BaudRate, x => x.BaudRate >= 0, "Please enter a positive integer");

            // The IP fields are shown only when SydevanIO is set; otherwise the board is
            // configured by COM port and baud rate.
            Context.AddVisibilityRule<EnkeyEdit>(x => x.IPAddress, x => x.SydevanIO);
            Context.AddVisibilityRule<EnkeyEdit>(x => x.IPPort, x => x.SydevanIO);

            // When DeviceId is set (greater than 0), the form is filled from that Device and from
            // the first EnkeyDevice that references it. First throws if no board references the
            // device.
            Context.AddTrigger<EnkeyEdit>(x => x.DeviceId > 0, x => 
            {
                var device = Context.Find<Device>(x.DeviceId);
                var enkey = device.GetReferences<EnkeyDevice>(null).First();

                // Id is copied so that a later Save takes the update branch instead of creating a
                // new pair.
                x.Id = enkey.Id;
                x.Name = device.Name;
                x.IPAddress = enkey.IPAddress;
                x.IPPort = enkey.IPPort;
                x.SydevanIO = enkey.SydevanIO;
                x.Type = device.Type;
                x.UserAccount = device.UserAccount;
                x.ComPort = enkey.ComPort;
                x.Client = device.Client;
                x.BaudRate = enkey.BaudRate;
                x.Address = enkey.Address;
            }, false
            );

        }

        /// <summary>
        /// New forms start as type "ENK", with the current machine and user, address 99 and 57600
        /// baud.
        /// </summary>
        public EnkeyEdit() : base()
        {
            this.Type = "ENK";
            this.Client = ConfigManager.MachineName;
            this.UserAccount = ConfigManager.UserName;
            this.Address = 99;
            this.BaudRate = 57600;
        }

        [Browsable(false)]
        public virtual int DeviceId { get; set; }

        [ReadOnly(true)]
        [DC.Display(Name = "resx:id")]
        public virtual int Id { get; set; }

        [ReadOnly(true)]
        [DC.Display(Name = "resx:deviceType")]
        public virtual string Type { get; set; }
        public virtual bool SydevanIO { get; set; }

        [DC.Display(Name = "resx:name")]
        public virtual string Name { get; set; }
        [DC.Display(Name = "resx:client")]
        public virtual string Client { get; set; }
        [DC.Display(Name = "resx:userAccount")]
        public virtual string UserAccount { get; set; }

        /// <summary>
        /// Serial port names are read every time the getter runs, so the ComPort lookup lists the
        /// ports present on this machine at that moment.
        /// </summary>
        [Browsable(false)]
        public IEnumerable<string> ComPorts { get { return SerialPort.GetPortNames(); } }
        [DC.Display(Name = "resx:comPort")]
        [Lookup("this:" + nameof(ComPorts), null, AllowMissingValues = true)]
        public virtual string ComPort { get; set; }
        public virtual string IPAddress { get; set; }
        public virtual int? IPPort { get; set; }

        [DC.Display(Name = "resx:baudRate")]
        public virtual int BaudRate { get; set; }
        [DC.Display(Name = "resx:address")]
        public virtual int Address { get; set; }

        //Call on save

        public override int Save()
        {

            using (var db = Asms2DbContext.CreateContext())
            {
                EnkeyDevice enkey;
                Device device;

                // Id 0 means the form has not been saved yet, so new Enkey and Device rows are
                // created.
                if (Id == 0)
                {
                    // The licence limit caps the number of stored boards. For example, with a
                    // limit of 3 and 3 rows already stored, the count is not below the limit, so
                    // the localized error is thrown and nothing is added.
                    if (db.Set<EnkeyDevice>().Count() <
                        ALX_Validator.NofModule("EXT_NOOFENKEY"))
                    {
                        enkey = db.AddNew<EnkeyDevice>();
                        // Links the new Device to the new board. The assignment inside the call
                        // also keeps the Device in the device variable, for the field copy further
                        // down.
                        enkey.SetReference(device = db.AddNew<Device>());
                    }
                    else
                    {
                        throw new Exception(Languages.GetLocalizedString("errorMaxAmountOfEnkeysReached", ""));
                    }
                }
                else
                {
                    // SetIncludeAll loads the board together with its references, so the Device
                    // can be taken from the DeviceId reference without a second query.
                    enkey = db.SetIncludeAll<EnkeyDevice>().Where(x => x.Id == this.Id).FirstOrDefault();
                    device = (Device)enkey.GetEntityReference("DeviceId");
                    db.Entry(enkey).State = EntityState.Modified;
                }

                // Name, type, user and client go to the Device row, and the connection settings go
                // to the Enkey row. Id and DeviceId are not copied from the form.
                device.Name = this.Name;
                device.Type = this.Type;
                device.UserAccount = this.UserAccount;
                device.Client = this.Client;

                enkey.IPAddress = this.IPAddress;
                enkey.IPPort = this.IPPort;
                enkey.ComPort = this.ComPort;
                enkey.BaudRate = this.BaudRate;
                enkey.SydevanIO = this.SydevanIO;
                enkey.Address = this.Address;

                // Returns the number of rows EF wrote for the pair.
                return db.SaveChanges();
            }
            
        }

        public override int Delete()
        {
            // Uses the same static delete as the entity, so the Device row is removed along with
            // the board.
            EnkeyDevice.Delete(this.Id);
            return 1;
        }
    }

    /// <summary>
    /// The Path attributes read Client, UserAccount, Type and Name from the Device row referenced
    /// by DeviceId. This lets SignalEdit list boards by device name.
    /// </summary>
    public class EnkeyView : EntityView<EnkeyDevice, EnkeyView>
    {
        [Browsable(false)]
        public int DeviceId { get; set; }
        public int Id { get; set; }
        [Path("DeviceId.Client")]
        public string Client { get; set; }
        [Path("DeviceId.UserAccount")]
        public string UserAccount { get; set; }
        [Path("DeviceId.Type")]
        public string Type { get; set; }
        [Path("DeviceId.Name")]
        public string Name { get; set; }
        public bool SydevanIO { get; set; }

        public string ComPort { get; set; }
        public string IPAddress { get; set; }

        public int BaudRate { get; set; }
        public int Address { get; set; }
    }
}
