/*
 * Builds audit records and writes them through the shared Asms2Database.Default context. Each
 * convenience overload fills an AuditEntry with author, type, source, an optional payload and
 * product or location ids, then hands it to the core InsertAuditEntry. The core method fills
 * defaults, adds the entry to Default and saves. Because Default's SaveChanges detaches saved
 * audit entries, Relate attaches a child again before setting its ParentId. Validation failures
 * are rethrown as a plain Exception; any other insert failure is logged and yields null.
 */
using System;
using System.Linq.Expressions;
using ASMS2.BO;
using ASMS2.BO.EF;
using ASMS2.Common;


namespace ASMS2.DAL
{
    public class DAL_Audit
    {
        /// <summary>
        /// With two ints after the source, this overload wins over the location one, because int to
        /// int beats int to object. For example, (u, t, s, 3, 4) gives ProductTypeId 3 and
        /// ProductId 4. ProductTypeId is always set here, so the core method never looks it up.
        /// </summary>
        public static AuditEntry InsertAuditEntry(
            string User,
            AuditEntryType EntryType,
            AuditEventSource Source,
            int ProductTypeId,
            int ProductId,
            object Payload = null)
        {
            var entry = new AuditEntry();

            entry.Author = User;
            entry.EntryType = EntryType;
            // A null payload leaves Payload unset; a string is stored verbatim, and any other
            // object goes through DataUtils.GetJson.
            if (Payload != null)
            {
                if (Payload is string)
                {
                    entry.Payload = (string)Payload;
                }
                else
                {
                    entry.Payload = DataUtils.GetJson(Payload, true, true);
                }
            }
            
            entry.ProductTypeId = ProductTypeId;
            entry.ProductId = ProductId;
            entry.EventSource = Source;

            return InsertAuditEntry(entry);
        }
        public static AuditEntry InsertAuditEntry(
            string User,
            AuditEntryType EntryType,
            AuditEventSource Source,
            object Payload=null
        )
        {
            var entry = new AuditEntry();

            entry.Author = User;
            entry.EntryType = EntryType;
            if (Payload != null)
            {
                if (Payload is string)
                {
                    entry.Payload = (string)Payload;
                }
                else
                {
                    entry.Payload = DataUtils.GetJson(Payload, true, true);
                }
            }
            
            entry.EventSource = Source;

            return InsertAuditEntry(entry);
        }
        /// <summary>
        /// A single int after the source binds here as LocationId, not as the Payload of the
        /// shorter overload, because an exact int match beats boxing to object.
        /// </summary>
        public static AuditEntry InsertAuditEntry(
            string User,
            AuditEntryType EntryType,
            AuditEventSource Source,
            int LocationId,
            object Payload = null)
        {
            var entry = new AuditEntry();

            entry.Author = User;
            entry.EntryType = EntryType;
            if (Payload != null)
            {
                if (Payload is string)
                {
                    entry.Payload = (string)Payload;
                }
                else
                {
                    entry.Payload = DataUtils.GetJson(Payload, true, true);
                }
            }
            entry.EventSource = Source;
            entry.LocationId = LocationId;

            return InsertAuditEntry(entry);
        }


        public static AuditEntry InsertAuditEntry(AuditEntry Entry)
        {
            // Set once the entry is in the shared context, so a failed save detaches it there.
            var added = false;
            try
            {
                if (Entry == null)
                {
                    throw new ArgumentNullException(nameof(Entry));
                }

                // Author falls back first to ASMS2DAL.User, then to "N/A" when that is blank too.
                if (string.IsNullOrWhiteSpace(Entry.Author))
                {
                    Entry.Author = ASMS2DAL.User;
                    if (string.IsNullOrWhiteSpace(Entry.Author))
                    {
                        Entry.Author = "N/A";
                    }

                }

                if (Entry.ProductId.HasValue)
                {
                    // The type is looked up only for a product without one, through a separate
                    // short-lived context; it stays null if view_product has no such product.
                    if (!Entry.ProductTypeId.HasValue)
                    {
                        Entry.ProductTypeId = Asms2Database.GetProductTypeIdByProductId(Entry.ProductId.Value);

                    }
                }
                // Any EventTime set by the caller is overwritten with local time.
                Entry.EventTime = DateTime.Now;
                if (Entry.EventSourceAsString == null)
                {
                    Entry.EventSource = AuditEventSource.Undefined;
                }

                // Default's SaveChanges override detaches the entry after the save, so the
                // returned object is no longer tracked.
                Asms2Database.Default.AuditEntries.Add(Entry);
                added = true;
                Asms2Database.Default.SaveChanges();

                return Entry;
            }
            catch (System.Data.Entity.Validation.DbEntityValidationException dbEx)
            {
                Logger.Error(dbEx.GetExceptions());

                foreach (var validationErrors in dbEx.EntityValidationErrors)
                {
                    Logger.Error(String.Format("Entity of type \"{0}\" in state \"{1}\" has the following validation errors:", validationErrors.Entry.Entity.GetType().Name, validationErrors.Entry.State));
                    foreach (var validationError in validationErrors.ValidationErrors)
                    {
                        Logger.Error(String.Format("- Property: \"{0}\", Error: \"{1}\"", validationError.PropertyName, validationError.ErrorMessage));
                    }
                }
                // Without the detach, the entry would stay Added in the shared context, and every
                // later SaveChanges on Default would try to insert it again.
                if (added) Asms2Database.Default.Entry(Entry).State = System.Data.Entity.EntityState.Detached;
                throw new Exception(dbEx.GetExceptions());
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex);
                if (added) Asms2Database.Default.Entry(Entry).State = System.Data.Entity.EntityState.Detached;

                return null;
            }
        }

        /// <summary>
        /// Saved entries are no longer tracked, so the child is attached to Asms2Database.Default,
        /// the context that is saved.
        /// </summary>
        public static void Relate(AuditEntry Parent, AuditEntry Child)
        {
            try
            {
                // Attaching marks the child Unchanged, so setting ParentId afterwards is what
                // change detection finds at save time and writes as an update. Set before the
                // attach, the new value would be taken as unchanged and not saved.
                if (Asms2Database.Default.Entry(Child).State == System.Data.Entity.EntityState.Detached)
                    Asms2Database.Default.AuditEntries.Attach(Child);
                Child.ParentId = (int)Parent.Id;
                Asms2Database.Default.SaveChanges();
            }
            catch (System.Data.Entity.Validation.DbEntityValidationException dbEx)
            {
                Logger.Error(dbEx.GetExceptions());

                throw new Exception(dbEx.GetExceptions());
            }
            catch (System.Exception ex)
            {

                throw ex;
            }

        }
    }
}
