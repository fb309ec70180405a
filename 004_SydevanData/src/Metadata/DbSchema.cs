/*
 * Keeps the tables and views of one schema, keyed by id with case-insensitive matching, together
 * with the naming rules used for generated code. GetDynamicContextType compiles the schema through
 * DynamicAssembly and caches the resulting type until forced, and CreateContext creates an
 * instance of that type.
 */
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using Sydevan.Data.Dynamic;

namespace Sydevan.Data.Metadata
{
    public class DbSchema
    {
        /// <summary>
        /// Shared by all schemas and incremented under the lock each time any schema generates a
        /// context type.
        /// </summary>
        static public int schemaVersion = 0;

        readonly Dictionary<string, DbTable> m_Tables;
        readonly Dictionary<string, DbView> m_Views;
        public string SourceCode { get; set; }
        /// <summary>
        /// TrimEnd before adding s keeps plurals from doubling: "Order" and "Orders" both give
        /// "Orders".
        /// </summary>
        public Func<string, string> Pluralize = x => x.TrimEnd('s') + "s";
        /// <summary>
        /// "Order Line-2" gives "Order_Line_2", and trailing underscores are dropped, so "Total$"
        /// gives "Total".
        /// </summary>
        public Func<string, string> GetName = x => DbColumn.NonIdentifierChars.Replace(x, "_").TrimEnd('_');

        public DbSchema()
        {
            m_Tables = new Dictionary<string, DbTable>(StringComparer.OrdinalIgnoreCase);
            m_Views = new Dictionary<string, DbView>(StringComparer.OrdinalIgnoreCase);
        }

        public IEnumerable<DbTable> Tables { get { return m_Tables.Values; } }
        public IEnumerable<DbView> Views { get { return m_Views.Values; } }

        /// <summary>
        /// Throws only when the id is missing and orThrow is true; otherwise a missing id returns
        /// null.
        /// </summary>
        public DbTable Get(string id, bool orThrow)
        {
            DbTable t;
            if (!(m_Tables.TryGetValue(id, out t) || !orThrow))
            {
                throw new KeyNotFoundException();
            }
            return t;
        }

        public DbView GetView(string id, bool orThrow)
        {
            DbView t;
            if (!(m_Views.TryGetValue(id, out t) || !orThrow))
            {
                throw new KeyNotFoundException();
            }
            return t;
        }

        public DbTable GetOrAdd(string id)
        {
            DbTable t;
            if (!m_Tables.TryGetValue(id, out t))
            {
                m_Tables.Add(id, t = new DbTable(this, id));
            }
            return t;
        }

        public DbView GetOrAddView(string id)
        {
            DbView t;
            if (!m_Views.TryGetValue(id, out t))
            {
                m_Views.Add(id, t = new DbView(this, id));
            }
            return t;
        }

        Type m_DynamicContextType;

        /// <summary>
        /// Double-checked locking on the context's shared lock object. force clears the cache
        /// first, so the next check regenerates the type and increments schemaVersion.
        /// </summary>
        public Type GetDynamicContextType(bool force = false)
        {
            if (force)
            {
                m_DynamicContextType = null;
            }
            if (m_DynamicContextType == null)
            {
                lock (DynamicDbContext.syncObj)
                {
                    if (m_DynamicContextType == null)
                    {
                        schemaVersion++;
                        return m_DynamicContextType = DynamicAssembly.GenerateAssembly(this);
                    }
                }
            }
            return m_DynamicContextType;
        }
        public DynamicDbContext CreateContext(bool force = false)
        {
            var t = GetDynamicContextType(force);
            // A generated type equal to typeof(Exception) is treated as a failed compile.
            if (t == typeof(System.Exception))
            {
                throw new InvalidOperationException("Could not compile the dynamic context");
            }
            var ctx = Activator.CreateInstance(t) as DynamicDbContext;
            // Replaces the context's Database.Log with a handler that discards every line.
            ctx.Database.Log = x => { };
            return ctx;
        }

        public bool IsDefault { get; set; }
    }
}
