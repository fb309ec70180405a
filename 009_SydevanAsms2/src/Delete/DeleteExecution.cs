/*
 * Runs a delete profile: GetResult loads the ImportExportProfile chosen by ExportProfileId, runs
 * the sync profiles it lists, builds a query for the entity type named in the profile, applies its
 * filter expression and calls Delete on each entity found. The entity type string is resolved in
 * one of three ways: a lookup-table item type, a positive property-set id decided by that set's
 * type, or otherwise a type name, where some view types are mapped to their source sets. Each
 * entity is deleted independently, and successes and failures are counted in the returned
 * DeleteResult.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Sydevan.Asms2.ImportExport;
using Sydevan.Asms2.Optimizer;
using Sydevan.Asms2.Production;
using Sydevan.Asms2.Reservations;
using Sydevan.Asms2.Sync;
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Metadata;

namespace Sydevan.Asms2.Delete
{
    public abstract class DeleteExecution : BusinessEntity
    {
        /// <summary>
        /// Records the configured user name at creation.
        /// </summary>
        public DeleteExecution()
        {
            User = ASMS2.Common.ConfigManager.UserName;
        }

        /// <summary>
        /// Lists enabled profiles with Type "d" as id/name lookup items sorted by name; ToList runs
        /// the query before the context is disposed.
        /// </summary>
        public static IEnumerable DeleteProfiles
        {
            get
            {
                using (var c = Asms2DbContext.CreateContext())
                    return c.Set<ImportExportProfile>()
                    .Where(x => x.Type == "d" && !x.IsDisabled)
                    .Select(x => new LookupItem { Id = x.Id, Name = x.Name })
                    .OrderBy(x => x.Name)
                    .ToList();
            }
        }

        static DeleteExecution()
        {

            // A profile must be selected (id above 0) before the execution validates.
            Context.AddValidationRule<DeleteExecution>(x => x.ExportProfileId, x => (x.ExportProfileId ?? 0) > 0, "Required field");

        }

        public string User { get; private set; }

        [Display(Name = "Delete Profile")]
        [Lookup(typeof(DeleteExecution), nameof(DeleteProfiles))]
        public virtual int? ExportProfileId { get; set; }

        /// <summary>
        /// Requires ExportProfileId to have a value; .Value throws otherwise.
        /// </summary>
        public DeleteResult GetResult()
        {
            var result = Context.Create<DeleteResult>();

            //  Load Configuration

            var conf = Asms2DbContext.CreateContext().Find<ImportExportProfile>(ExportProfileId.Value);

            if (!string.IsNullOrWhiteSpace(conf.RunSyncIds))
            {
                // Every run of digits in RunSyncIds is a sync id, so "3, 7;12" runs syncs 3, 7 and
                // 12 in that order.
                for (var t = Regex.Match(conf.RunSyncIds, @"\d+"); t.Success; t = t.NextMatch())
                {
                    var syncId = int.Parse(t.Value);
                    try
                    {
                        SyncProfile.SyncNow(syncId, null, true);
                        Thread.Sleep(1);
                    }
                    catch (Exception te)
                    {
                        // A failing sync is logged and the remaining syncs and the delete still
                        // run.
                        ASMS2.Common.Logger.Error(te);
                    }
                }
            }

            //  Load Entities

            IQueryable q = null;

            // Lookup-table item types carry the table id in the type string; only items of that
            // table are queried.
            if (conf.EntityType.StartsWith(typeof(LookupTableItem).FullName))
            {
                var id = Metadata.ParseDataTypeId(conf.EntityType);
                q = Asms2DbContext.GetThreadContext().Set<LookupTableItem>()
                    .Where(x => x.LookupTableId == id)
                    .Rewrite();
            }
            else
            {
                // A positive id names a property set, whose Type or entity type picks the set to
                // query.
                var id = Metadata.ParseDataTypeId(conf.EntityType);
                if (id > 0)
                {
                    var pst = Asms2DbContext.GetThreadContext().Find<PropertySetTable>(id);
                    if (pst.Type == PropertySetTable.EntityTypes.PROPERTYSET)
                    {
                        q = Asms2DbContext.GetThreadContext().Set(pst.Name);
                    }
                    else if (pst.Type == PropertySetTable.EntityTypes.PRODUCT)
                    {
                        q = Asms2DbContext.GetThreadContext().Set<Product>()
                        .Where(x => x.TypeId == id)
                        .Rewrite();
                    }
                    else if (pst.Type == PropertySetTable.EntityTypes.LOCATION)
                    {
                        q = Asms2DbContext.GetThreadContext().Set<Location>()
                        .Where(x => x.TypeId == id)
                        .Rewrite();
                    }
                    else if (DataTypes.Accepts(typeof(ProductionOrder), pst.GetEntityType()))
                    {
                        q = Asms2DbContext.GetThreadContext().Set(pst.GetEntityType()).AsNoTracking();
                    }
                    else if (DataTypes.Accepts(typeof(Component), pst.GetEntityType()))
                    {
                        // Components are limited to those whose IdComponentType equals the
                        // property-set id, using a dynamic string predicate.
                        q = Asms2DbContext.GetThreadContext().Set(pst.GetEntityType()).AsNoTracking()
                        .Where($"IdComponentType={id}");
                    }
                    else if (DataTypes.Accepts(typeof(SalesOrder), pst.GetEntityType()))
                    {
                        q = Asms2DbContext.GetThreadContext().Set(pst.GetEntityType()).AsNoTracking();
                    }
                    else
                        throw new InvalidOperationException("Invalid export entity type: " + conf.EntityType);
                }
                else
                {

                    // With no positive id the string is read as a type name; the listed view types
                    // query their source set, and any other type is queried directly without
                    // tracking.
                    var type = Metadata.ParseDataType(conf.EntityType);

                    if (DataTypes.Accepts(typeof(ProductionOrderComponent), type))
                    {
                        q = Asms2DbContext.GetThreadContext().Set<ComponentXProductionOrder>().CreateProjection<ProductionOrderComponent>();
                    }
                    else if (DataTypes.Accepts(typeof(LayoutView), type))
                    {
                        q = Asms2DbContext.GetThreadContext().Set<Layout>().CreateProjection<LayoutView>();
                    }
                    else if (DataTypes.Accepts(typeof(ComponentItemView), type))
                    {
                        q = Asms2DbContext.GetThreadContext().Set<ComponentItem>().CreateProjection<ComponentItemView>();
                    }
                    else if (DataTypes.Accepts(typeof(DefaultSheetsView), type))
                    {
                        q = Asms2DbContext.GetThreadContext().Set<Product>().CreateProjection<DefaultSheetsView>();
                    }
                    else if (DataTypes.Accepts(typeof(SheetsView), type))
                    {
                        q = Asms2DbContext.GetThreadContext().Set<Product>();
                    }
                    else if (DataTypes.Accepts(typeof(ProductReservation), type))
                    {
                        q = Asms2DbContext.GetThreadContext().CustomView<ProductReservation>();
                    }
                    else
                    {
                        q = Asms2DbContext.GetThreadContext().Set(type).AsNoTracking();
                    }
                }
            }

            //  Apply filter
            if (!string.IsNullOrWhiteSpace(conf.Filter))
                q = q.Where(conf.Filter);

            //  Projections
            q = q.Rewrite();

            //  Execute
            foreach (BusinessEntity o in q)
            {
                // Each entity is deleted on its own: an exception is counted in Errors and the
                // loop moves on, so one failure does not stop the rest.
                try
                {
                    o.Delete();
                    result.Deleted++;
                }
                catch (Exception)
                {
                    result.Errors++;
                }
            }

            // Deleted plus Errors equals the number of entities the query returned.
            return result;

        }
    }
}
