/*
 * Persisted row in the SyncAlias table that pairs a key and hash from another system with an Asms2
 * key, name and hash for one entity type and sync profile. It also records the outcome of the last
 * sync.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Sydevan.Asms2.Sync
{
    [Table("SyncAlias")]
    public class SyncAlias : Asms2PersistentEntity
    {
        public SyncAlias()
        {
            // New aliases are stamped with local time at construction, so LastSync is set even if
            // nothing assigns it.
            LastSync = DateTime.Now;
        }

        [Key]
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public virtual int Id { get; set; }

        public virtual string EntityType { get; set; }

        public virtual string OtherKey { get; set; }

        public virtual Guid OtherHash { get; set; }

        public virtual string Asms2Key { get; set; }

        public virtual string Asms2Name { get; set; }

        /// <summary>
        /// Unlike OtherHash, this hash may be absent.
        /// </summary>
        public virtual Guid? Asms2Hash { get; set; }

        public virtual bool CreatedByAsms2 { get; set; }

        public virtual DateTime LastSync { get; set; }

        public virtual bool Success { get; set; }

        public virtual string Message { get; set; }

        [Browsable(false)]
        public virtual int SyncProfileId { get; set; }
    }
}
