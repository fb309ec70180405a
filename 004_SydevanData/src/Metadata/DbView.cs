/*
 * Models a database view whose columns are matched case-insensitively and returned sorted by
 * Order, with names derived through the owning schema's GetName and Pluralize. SetBaseType must
 * run before Name or SetName is read, because Name compares against BaseType.Name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sydevan.Data.Dynamic;

namespace Sydevan.Data.Metadata
{
    public class DbView
    {
        Dictionary<string, DbViewColumn> m_Columns;
        public string Id { get; private set; }
        public DbSchema Owner { get; private set; }

        public DbView(DbSchema owner, string id)
        {
            this.Id = id;
            this.Owner = owner;
            this.m_Columns = new Dictionary<string, DbViewColumn>(StringComparer.InvariantCultureIgnoreCase);
        }

        public IEnumerable<DbViewColumn> Columns { get { return this.m_Columns.Values.OrderBy(x => x.Order); } }

        public DbViewColumn GetOrAdd(string id)
        {
            DbViewColumn c;
            if (!this.m_Columns.TryGetValue(id, out c))
            {
                this.m_Columns.Add(id, c = new DbViewColumn(this, id));
            }
            return c;
        }
        /// <summary>
        /// Same contract as DbSchema.Get: a missing id returns null unless orThrow is true.
        /// </summary>
        public DbViewColumn Get(string id, bool orThrow)
        {
            DbViewColumn c;
            if (!(this.m_Columns.TryGetValue(id, out c) || !orThrow))
            {
                throw new System.Collections.Generic.KeyNotFoundException();
            }
            return c;
        }
        public string Name
        {
            get
            {
                var name = this.Owner.GetName(Id);
                // Adds "Ex" when the derived name equals the base type's name ignoring case, e.g.
                // Id "customer" with base type Customer gives "customerEx".
                if (name.Equals(this.BaseType.Name, StringComparison.InvariantCultureIgnoreCase))
                {
                    name = name + "Ex";
                }
                return name;
            }
        }

        public Type BaseType { get; private set; }

        public void SetBaseType(Type type)
        {
            this.BaseType = type;
        }

        /// <summary>
        /// Pluralizes the plain name and then adds the suffix back, so "CustomerEx" gives
        /// "CustomersEx" rather than "CustomerExs".
        /// </summary>
        public string SetName
        {
            get
            {
                if (this.Name.EndsWith("Ex"))
                {
                    return this.Owner.Pluralize(this.Owner.GetName(Id)) + "Ex";
                }
                else
                {
                    return this.Owner.Pluralize(this.Owner.GetName(Id));
                }
            }
        }

        public bool Has(string id)
        {
            return this.m_Columns.ContainsKey(id);
        }

        /// <summary>
        /// Replaces any earlier list with a snapshot of the sequence rather than appending to it.
        /// </summary>
        public void AddInterfaces(IEnumerable<Type> enumerable)
        {
            this.Interfaces = enumerable.ToList();
        }

        public List<Type> Interfaces { get; private set; }

        /// <summary>
        /// Returns a list led by ", " so it can be appended directly after another item, or an
        /// empty string when Interfaces is null or empty.
        /// </summary>
        public string GetInterfacesText()
        {
            if (this.Interfaces != null && this.Interfaces.Count > 0)
            {
                return ", " + string.Join(", ", this.Interfaces.Select(x => x.GetFullName()));
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
