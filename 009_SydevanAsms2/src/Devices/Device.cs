/*
 * Abstract base for devices stored in the Device table, holding an integer key plus name, client,
 * user account and a Type string; DeviceUnionView puts that Type in front of the key to form a
 * string Id.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Sydevan.Asms2.Devices
{
    [Serializable]
    [Table("Device")]
    public abstract class Device : Asms2PersistentEntity
    {
        static Device()
        {
        }

        [Display(Name = "resx:id")]
        public virtual int Id { get; set; }

        [Display(Name = "resx:name")]
        public virtual string Name { get; set; }

        [Display(Name = "resx:client")]
        public virtual string Client { get; set; }

        [Display(Name = "resx:userAccount")]
        public virtual string UserAccount { get; set; }

        [Display(Name = "resx:type")]
        public virtual string Type { get; set; }

        protected Device()
        {
        }
    }
}
