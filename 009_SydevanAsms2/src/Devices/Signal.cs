/*
 * Defines the stored Signal record (table Signals), which ties an address on an Enkey board to a
 * signal type, an active duration and a condition. SignalEdit is the form model. Its static
 * constructor registers validation and two triggers: one derives the direction from the address,
 * and one loads a saved signal into the form. Lookup properties supply the board list (queried
 * through EnkeyView), the fixed address list and the fixed signal types. Save and Delete open
 * their own context, and both copy values through Context.Import or mark the row Deleted.
 */
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using ASMS2.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using Sydevan.Data.Metadata;
using System.Reflection;
using Sydevan.Asms2.ItemLocation;
using Newtonsoft.Json;
using DC = System.ComponentModel.DataAnnotations;
using SC = System.ComponentModel.DataAnnotations.Schema;

namespace Sydevan.Asms2.Devices
{
    [Serializable]
    [SC.Table("Signals")]
    public abstract class Signal : Asms2PersistentEntity
    {
        public virtual int Id { get; set; }

        public virtual string Name { get; set; }

        public virtual int EnkeyId { get; set; }

        public virtual string DeviceAddress { get; set; }

        public virtual string SignalType { get; set; }

        public virtual string InOut { get; set; }

        public virtual string Comment { get; set; }

        public virtual int TimeActive { get; set; }

        public virtual string Condition { get; set; }
    }

    public abstract class SignalEdit : Asms2PersistentEntity
    {
        static SignalEdit()
        {
            Context.AddValidationRule<SignalEdit>(x => x.Condition, x => !string.IsNullOrWhiteSpace(x.Condition), "required");
            // TimeActive must be 1 to 9. The constructor's default of 2 lies inside that range.
            Context.AddValidationRule<SignalEdit>(x => x.TimeActive, x => x.TimeActive > 0 && x.TimeActive < 10, "range(1, 9)");
            Context.AddValidationRule<SignalEdit>(x => x.EnkeyId, x => x.EnkeyId > 0, "required");
            // SignalType is required, but this rule has no message text.
            Context.AddValidationRule<SignalEdit>(x => x.SignalType, x => !string.IsNullOrWhiteSpace(x.SignalType), null);
            Context.AddValidationRule<SignalEdit>(x => x.Name, x => !string.IsNullOrWhiteSpace(x.Name), "required");
            Context.AddValidationRule<SignalEdit>(x => x.DeviceAddress, x => !string.IsNullOrWhiteSpace(x.DeviceAddress), "required");

            // InOut is DeviceAddress with its last character removed. For example, "IN3" becomes
            // "IN" and "OUT8" becomes "OUT". This matches every listed address, because each one
            // ends in a single digit. The trigger does not run for an empty or whitespace address.
            Context.AddTrigger<SignalEdit>(x => !string.IsNullOrWhiteSpace(x.DeviceAddress), x =>
            {
                x.InOut = x.DeviceAddress.Substring(0, x.DeviceAddress.Length - 1);
            }, false
            );

            // For a saved signal, the stored row is imported into the form, with the target first
            // and the source second.
            Context.AddTrigger<SignalEdit>(x => x.Id > 0, x =>
            {
                var entity = Context.Find<Signal>(x.Id);
                Context.Import(x, entity);
            }, false
            );
        }

        public SignalEdit()
            : base()
        {
            // New signals default to a duration of 2 and the condition "True".
            TimeActive = 2;
            Condition = "True";
        }

        [ReadOnly(true)]
        [DC.Display(Name = "resx:id")]
        public virtual int Id { get; set; }

        [DC.Display(Name = "resx:name")]
        public virtual string Name { get; set; }

        [Browsable(false)]
        public System.Collections.IEnumerable DeviceAdresses
        {
            get
            {
                // The key and value are the same string. The list offers seven inputs (IN1 to IN7)
                // and eight outputs (OUT1 to OUT8).
                return new[]
                {
                    new { key = "IN1", value = "IN1" },
                    new { key = "IN2", value = "IN2" },
                    new { key = "IN3", value = "IN3" },
                    new { key = "IN4", value = "IN4" },
                    new { key = "IN5", value = "IN5" },
                    new { key = "IN6", value = "IN6" },
                    new { key = "IN7", value = "IN7" },
                    new { key = "OUT1", value = "OUT1" },
                    new { key = "OUT2", value = "OUT2" },
                    new { key = "OUT3", value = "OUT3" },
                    new { key = "OUT4", value = "OUT4" },
                    new { key = "OUT5", value = "OUT5" },
                    new { key = "OUT6", value = "OUT6" },
                    new { key = "OUT7", value = "OUT7" },
                    new { key = "OUT8", value = "OUT8" },
                };
            }
        }

        [Browsable(false)]
        [JsonIgnore]
        public IEnumerable<LookupItem> EnkeyDevices
        {
            get
            {
                // Runs a query on every get and materializes it with ToList. Name comes from the
                // Device row through EnkeyView's path, and Id is the Enkey row's Id stored in
                // EnkeyId.
                return Context.CreateQuery<EnkeyDevice, EnkeyView>().Select(x => new LookupItem { Id = x.Id, Name = x.Name }).ToList();
            }
        }

        [DC.Display(Name = "resx:enkeyDevice")]
        [Lookup("this:" + nameof(EnkeyDevices), null)]
        public virtual int EnkeyId { get; set; }

        [DC.Display(Name = "resx:deviceAddress")]
        [Lookup("this:" + nameof(DeviceAdresses), null)]
        public virtual string DeviceAddress { get; set; }


        [Browsable(false)]
        [JsonIgnore]
        public System.Collections.IEnumerable SignalTypes
        {
            get
            {
                // Only two signal types can be picked, and each key equals its value.
                return new[]
                {
                    new { key = "SCAN_SUCCESS", value = "SCAN_SUCCESS" },
                    new { key = "SCAN_FAIL", value = "SCAN_FAIL" },
                };
            }
        }

        [Lookup("this:" + nameof(SignalTypes), null)]
        [DC.Display(Name = "resx:signalType")]
        public virtual string SignalType { get; set; }

        [ReadOnly(true)]
        [DC.Display(Name = "resx:direction")]
        public virtual string InOut { get; set; }


        [PropertyMetadata(Editor = PropertyEditor.Multiline)]
        [DC.Display(Name = "resx:comment")]
        public virtual string Comment { get; set; }

        [DC.Display(Name = "resx:duration")]
        public virtual int TimeActive { get; set; }

        /// <summary>
        /// Returns the visible properties of ItemLocationView's registered rules, which the
        /// condition editor can use as context.
        /// </summary>
        public IEnumerable<PropertyInfo> GetContextProperties(PropertyInfo editingProperty)
        {
            return Context.GetRules<ItemLocationView>().GetVisibleProperties();

        }

        [PropertyMetadata(Editor = PropertyEditor.CSCodeEditor)]
        public virtual string Condition { get; set; }

        public override int Save()
        {

            using (var db = Asms2DbContext.CreateContext())
            {
                int retVal = 0;
                Signal signal = null;

                // Id greater than 0 updates the stored row in place. Otherwise a new Signal is
                // added and filled from the form. Neither branch counts rows against a licence
                // limit.
                if (Id > 0)
                {
                    signal = db.Find<Signal>(Id);
                    db.Entry(signal).State = System.Data.Entity.EntityState.Modified;
                    Context.Import(signal, this);
                    retVal = db.SaveChanges();
                }
                else
                {
                    signal = db.AddNew<Signal>();
                    Context.Import(signal, this);
                    retVal = db.SaveChanges();
                }

                // Returns the number of rows SaveChanges wrote.
                return retVal;
            }
        }

        public override int Delete()
        {
            using (var db = Asms2DbContext.CreateContext())
            {
                Signal signal = null;
                // Only a saved signal can be deleted. Id 0 throws before any database change.
                if (Id > 0)
                {
                    signal = db.Find<Signal>(Id);
                    db.Entry(signal).State = System.Data.Entity.EntityState.Deleted;
                }
                else
                {
                    throw new InvalidOperationException("The Signal is not yet saved.");
                }

                return db.SaveChanges();
            }
        }
    }
}
