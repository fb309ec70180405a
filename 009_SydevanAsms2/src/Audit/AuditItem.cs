/*
 * Records an audit row for each tracked business entity change, and later fills in the primary key
 * of insert rows. BeginAuditChanges walks the change tracker and builds an AuditItem for every
 * added, modified or deleted entity, except configuration settings, sync aliases, DBEdit rows and
 * audit rows themselves. It adds product and location details to each record and attaches it as
 * Added to the same context. EndAuditChanges then revisits those insert rows, writes the key read
 * from the kept entity and marks the rows Modified. Both methods do nothing when
 * Context.EventSource is "SYNC".
 */
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Sydevan.Asms2.Audit
{
    [Table("Audit")]
    public class AuditItem : BusinessEntity
    {
        [DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public virtual int Id { get; set; }

        public AuditItem()
        {
            // EventTime is taken in local time when the object is built, so for records made by
            // BeginAuditChanges it is the time the record was created, before any save.
            this.EventTime = DateTime.Now;
        }

        /// <summary>
        /// Holds the audited entity so that EndAuditChanges can later read its primary keys for
        /// INSERT records, which BeginAuditChanges leaves without a key.
        /// </summary>
        protected BusinessEntity Entity { get; set; }

        public virtual String TableName { get; set; }

        public virtual String EntryType { get; set; }

        public virtual String Author { get; set; }

        public virtual String Payload { get; set; }

        public virtual DateTime EventTime { get; set; }

        public virtual String EventSource { get; set; }

        public virtual String PrimaryKey { get; set; }

        public virtual Int32? ProductId { get; set; }

        public virtual Int32? ProductTypeId { get; set; }

        public virtual Int32? LocationId { get; set; }

        public virtual String LocationName { get; set; }

        public virtual String ProductTypeName { get; set; }

        public virtual String ProductName { get; set; }

        public virtual Int32? Quantity { get; set; }

        public virtual String ErrorMessage { get; set; }

        /// <summary>
        /// Returns true when at least one INSERT audit row got its PrimaryKey here and was marked
        /// Modified, so those rows need another save. It returns false at once for SYNC sources and
        /// when no such row is found.
        /// </summary>
        public static bool EndAuditChanges(System.Data.Entity.DbContext context)
        {
            if (Context.EventSource.Equals("SYNC"))
            {
                return false;
            }

            var dirty = false;
            foreach (var entity in context.ChangeTracker.Entries())
            {
                var audit = entity.Entity as AuditItem;

                // Only INSERT rows with a blank key qualify, so a row already filled on an earlier
                // call is left alone.
                if (audit != null && audit.EntryType == "INSERT" && String.IsNullOrWhiteSpace(audit.PrimaryKey))
                {
                    // The key array is serialized as JSON in the same way BeginAuditChanges writes
                    // keys for UPDATE and DELETE rows.
                    audit.PrimaryKey = ASMS2.BO.DataUtils.GetJson((object[])audit.Entity.GetPrimaryKeys(), true);
                    dirty = true;
                    entity.State = System.Data.Entity.EntityState.Modified;
                }
            }

            return dirty;
        }

        public static void BeginAuditChanges(System.Data.Entity.DbContext context)
        {
            String auditor = Context.EventSource;

            if (auditor.Equals("SYNC"))
            {
                return;
            }
            
            foreach (var entity in context.ChangeTracker.Entries())
            {
                // Entities of these four types are never audited. Excluding AuditItem also keeps
                // the new audit rows from producing audit rows of their own, and Unchanged entries
                // are skipped.
                if (!(entity.Entity is Sydevan.Asms2.Settings.ConfigurationSetting) && 
                    !(entity.Entity is Sydevan.Asms2.Sync.SyncAlias) && 
                    !(entity.Entity is DBEdit) && 
                    !(entity.Entity is AuditItem) && 
                    entity.State != System.Data.Entity.EntityState.Unchanged)
                {
                    // The record is created here but is only added to the context after the state
                    // checks below. A state other than Added, Modified or Deleted reaches
                    // continue, and the record is dropped.
                    var record = Context.Create<AuditItem>();

                    record.Author = ASMS2.Common.ConfigManager.UserName;
                    record.Entity = (BusinessEntity)entity.Entity;
                    record.TableName = ((BusinessEntity)entity.Entity).GetType().GetTableName();

                    var product = entity.Entity as Product;

                    if (product != null)
                    {
                        record.ProductId = product.Id;
                        record.ProductTypeId = product.TypeId;
                        record.ProductName = product.Name;
                        record.ProductTypeName = product.TypeName;
                    }

                    var location = entity.Entity as Location;

                    if (location != null)
                    {
                        record.LocationId = location.Id;
                        record.LocationName = location.Name;
                    }

                    var item = entity.Entity as Sydevan.Asms2.ItemLocation.Item;

                    if (item != null && item.PS10_Product.HasValue)
                    {
                        // An Item without PS10_Product gets no product details.
                        record.ProductId = item.PS10_Product;

                        // The Item holds only a product id, so the type and names come from the
                        // cached Product with that id.
                        var prod = Sydevan.Data.Cache.CacheFactory.Get<Product>(item.PS10_Product.Value, false);
                        
                        record.ProductTypeId = prod.TypeId;
                        record.ProductTypeName = prod.TypeName;
                        record.ProductName = prod.Name;
                    }

                    var itemLocation = entity.Entity as Sydevan.Asms2.ItemLocation.ItemLocation;

                    // Stock rows are enriched through item and product lookups; the location and
                    // item must be present, and an item without PS10_Product gets no product
                    // details.
                    if (itemLocation != null)
                    {
                        record.Quantity = itemLocation.Quantity;
                        // Both Location and ItemId are read with Value, and the names and product
                        // id come from cached Location and Item lookups rather than from the
                        // database.
                        record.LocationId = itemLocation.Location;

                        // to improve the performance of tracking
                        var loc = Sydevan.Data.Cache.CacheFactory.Get<Location>(itemLocation.Location.Value, false);
                        record.LocationName = loc.Name;

                        var itm = Sydevan.Data.Cache.CacheFactory.Get<Sydevan.Asms2.ItemLocation.Item>(itemLocation.ItemId.Value, false);
                        record.ProductId = itm.PS10_Product;

                        if (record.ProductId.HasValue)
                        {
                            // to improve the performance of tracking
                            var itemProduct = Sydevan.Data.Cache.CacheFactory.Get<Product>(record.ProductId.Value, false);

                            record.ProductTypeId = itemProduct.TypeId;
                            record.ProductTypeName = itemProduct.TypeName;
                            record.ProductName = itemProduct.Name;
                        }
                    }

                    // Added rows store the changes as a JSON payload but no key, which
                    // EndAuditChanges fills in. Modified rows store both the changes and the key,
                    // and Deleted rows store only the key.
                    if (entity.State == System.Data.Entity.EntityState.Added)
                    {
                        record.Payload = ASMS2.BO.DataUtils.GetJson(((BusinessEntity)entity.Entity).GetChanges(), true);
                        record.EntryType = "INSERT";
                    }
                    else if (entity.State == System.Data.Entity.EntityState.Modified)
                    {
                        record.Payload = ASMS2.BO.DataUtils.GetJson(((BusinessEntity)entity.Entity).GetChanges(), true);
                        record.EntryType = "UPDATE";
                        record.PrimaryKey = ASMS2.BO.DataUtils.GetJson((object[])((BusinessEntity)entity.Entity).GetPrimaryKeys(), true);
                    }
                    else if (entity.State == System.Data.Entity.EntityState.Deleted)
                    {
                        record.EntryType = "DELETE";
                        record.PrimaryKey = ASMS2.BO.DataUtils.GetJson((object[])((BusinessEntity)entity.Entity).GetPrimaryKeys(), true);
                    }
                    else
                        continue;

                    // Every attached record carries this event source, which is the same value
                    // checked against SYNC above.
                    record.EventSource = auditor;
                    context.Entry(record).State = System.Data.Entity.EntityState.Added;
                }
            }
        }
    }
}
