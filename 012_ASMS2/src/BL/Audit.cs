/*
 * Records audit entries through the data layer, either queued for background insertion or inserted
 * directly. Wrapper overloads build system-sourced entries for general, product or location events
 * and pass them to AddAsync. AddAsync and Add both fill in a missing author before inserting.
 * AddAsync hands the insert to a shared ActionBlock, while Add runs it on the caller's thread and
 * returns the result.
 */
using System;
using ASMS2.BO.EF;
using ASMS2.Common;
using ASMS2.DAL;
using static ASMS2.DAL.DAL_Audit;
using static ASMS2.DAL.ASMS2DAL;

namespace ASMS2.BL
{
    public class Audit
    {
        /// <summary>
        /// With default options an ActionBlock runs one delegate at a time in posting order, so
        /// queued inserts run one by one.
        /// </summary>
        static readonly ActionBlock<Action> auditActions = new ActionBlock<Action>(x =>
        {
            // Catching here logs a failed insert without faulting the block, so later queued
            // entries still run.
            try { x.Invoke(); }
            catch (Exception e) { Logger.Error(e); }
        });

        static void PostAction(Action action)
        {
            auditActions.Post(action);
        }

        #region Product Audits

        /// <summary>
        /// Asynchronous, just dump logs into data, no wait for sequences of info from DAL.
        /// </summary>
        /// <param name="EntryType"></param>
        /// <param name="Payload"></param>
        internal static void AddAsync(AuditEntryType EntryType, Object Payload)
        {
            AddAsync(new AuditEntry()
            {
                EntryType = EntryType,
                PayloadAsObject = Payload,
                EventSource = AuditEventSource.System
            });
        }
        /// <summary>
        /// Product type and product ids may be null; Payload defaults to null when omitted.
        /// </summary>
        internal static void AddProdAsync(AuditEntryType EntryType, int? ProductTypeId, int? ProductId, Object Payload = null)
        {
            AddAsync(new AuditEntry()
            {
                EntryType = EntryType,
                ProductTypeId = ProductTypeId,
                ProductId = ProductId,
                PayloadAsObject = Payload,
                EventSource = AuditEventSource.System
            });
        }

        /// <summary>
        /// Asynchronously adds an audit entry for an action upon a location.
        /// </summary>
        /// <param name="EntryType"></param>
        /// <param name="LocationId"></param>
        /// <param name="Payload"></param>
        internal static void AddLocAsync(AuditEntryType EntryType, 
                                        int? LocationId, Object Payload = null)

        {
            AddAsync(new AuditEntry()
            {
                EntryType = EntryType,
                LocationId = LocationId,
                PayloadAsObject = Payload,
                EventSource = AuditEventSource.System
            });
        }

        /// <summary>
        /// Asynchronously add an Audit Entry. No call is made to BL.
        /// </summary>
        /// <param name="Entry"></param>
        public static void AddAsync(AuditEntry Entry)
        {
            try
            {
                if (Entry != null)
                {
                    // The author falls back from the caller's value, to the data layer's current
                    // user, to "N/A". It is resolved before posting, so it reflects the user at
                    // call time rather than when the queue runs.
                    if (string.IsNullOrWhiteSpace(Entry.Author))
                    {
                        Entry.Author = DAL.ASMS2DAL.User;
                        if (string.IsNullOrWhiteSpace(Entry.Author))
                        {
                            Entry.Author = "N/A";
                        }
                    }
                    // The caller returns at once. Insert errors are only logged by the block and
                    // never reach this catch.
                    PostAction(() => DAL.DAL_Audit.InsertAuditEntry(Entry));
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
                throw;
            }

        }

        /// <summary>
        /// Returns the entry from InsertAuditEntry, or null when Entry is null. Failures are logged
        /// and rethrown.
        /// </summary>
        internal static AuditEntry Add(AuditEntry Entry)
        {
            try
            {
                if (Entry != null)
                {
                    if (string.IsNullOrWhiteSpace(Entry.Author))
                    {
                        Entry.Author = DAL.ASMS2DAL.User;
                        if (string.IsNullOrWhiteSpace(Entry.Author))
                        {
                            Entry.Author = "N/A";
                        }
                    }
                    return DAL.DAL_Audit.InsertAuditEntry(Entry);
                }
                return null;
            }
            catch (Exception e)
            {
                Logger.Error(e);
                throw;
            }

        }

        #endregion
    }
}
