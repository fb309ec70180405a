/*
 * Holds one table's metadata within a DbSchema owner. Columns are created on demand by GetOrAdd in
 * a dictionary that ignores case, and Columns lists them by Order. Name and SetName derive type
 * and set names from the owner's GetName and Pluralize, adding "Ex" when the name equals
 * BaseType's name, so SetBaseType must run before either is read.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Sydevan.Data.Dynamic;

namespace Sydevan.Data.Metadata
{
    public class DbTable
    {
        private Dictionary<String, DbColumn> m_Columns;

        public String Id { get; private set; }
        public DbSchema Owner { get; private set; }
        public DbTable(DbSchema owner, String id)
        {
            this.Id = id;
            this.Owner = owner;
            this.m_Columns = new Dictionary<String, DbColumn>(StringComparer.InvariantCultureIgnoreCase);
        }

        public IEnumerable<DbColumn> Columns => this.m_Columns.Values.OrderBy(x => x.Order);

        public IEnumerable<DbColumn> PrimaryKey => this.Columns.Where(x => x.IsPrimaryKey);

        /// <summary>
        /// Ids match in any case, so "ID" and "Id" share one DbColumn.
        /// </summary>
        public DbColumn GetOrAdd(String id)
        {
            if (!this.m_Columns.TryGetValue(id, out var result))
            {
                this.m_Columns.Add(id, result = new DbColumn(this, id));
            }
            return result;
        }

        /// <summary>
        /// With orThrow false, a missing id returns null instead of throwing.
        /// </summary>
        public DbColumn Get(String id, bool orThrow)
        {
            if (!this.m_Columns.TryGetValue(id, out var result) && orThrow)
            {
                throw new KeyNotFoundException();
            }
            return result;
        }

        public String Name
        {
            get
            {
                var result = Owner.GetName(this.Id);
                // E.g. GetName giving "Customer" with a base type named Customer yields
                // "CustomerEx"; SetName then gives the pluralized name plus "Ex".
                if (result.Equals(this.BaseType.Name, StringComparison.InvariantCultureIgnoreCase))
                {
                    result = result + "Ex";
                }
                return result;
            }
        }

        public Type BaseType { get; private set; }
        public void SetBaseType(Type type)
        {
            this.BaseType = type;
        }
        public String SetName
        {
            get
            {
                if (this.Name.EndsWith("Ex"))
                {
                    return Owner.Pluralize(Owner.GetName(this.Id)) + "Ex";
                }

                return Owner.Pluralize(Owner.GetName(this.Id));
            }
        }
        public Boolean Has(String id)
        {
            return this.m_Columns.ContainsKey(id);
        }

        public void AddInterfaces(IEnumerable<Type> enumerable)
        {
            this.Interfaces = enumerable.ToList();
        }
        public List<Type> Interfaces { get; private set; }

        /// <summary>
        /// Returns text to append after a base type list, e.g. ", IA, IB", or an empty string when
        /// no interfaces were added.
        /// </summary>
        public string GetInterfacesText()
        {
            if (this.Interfaces != null && this.Interfaces.Count > 0)
            {
                return ", " + string.Join(", ", this.Interfaces.Select(x => x.GetFullName()));
            }

            return string.Empty;
        }
    }
}
