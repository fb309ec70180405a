/*
 * Describes where a property's lookup items come from, chosen by the constructor and Name. A
 * "this:" prefix reads an IEnumerable property of the edited object and "parent:" one of its
 * parent; a SourceType reads a static member of that type; any other name queries the entity set
 * of that name in the thread's DynamicDbContext. Database lookups are filtered by Filter, merged
 * with the context's custom items and ordered by Name. GetDisplayText and GetVisibleItemCount
 * build on GetItems, matching on an integer Id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Sydevan.Data.Dynamic;

namespace Sydevan.Data.Metadata
{
    public class LookupItem<TKey>
    {
        public TKey Id { get; set; }
        public String Name { get; set; }
    }

    public class LookupItem : ILookupItem
    {
        public int Id { get; set; }
        public String Name { get; set; }

        public override string ToString() => "(" + this.Id.ToString() + ", " + Name + ")";
    }

    public class LookupAttribute : System.Attribute
    {
        public bool IsCachedQuery => !IsDataSourceBound && !IsParentBound && this.SourceType == null;

        public String? Name { get; private set; }
        public bool AllowMissingValues { get; set; }
        /// <summary>
        /// Prefix checks are case-sensitive and need a non-null Name.
        /// </summary>
        public bool IsDataSourceBound => this.Name.StartsWith("this:");
        public bool IsParentBound => this.Name.StartsWith("parent:");
        public String? Filter { get; private set; } 
        public Type? SourceType { get; private set; }
        public LookupAttribute(Type sourceType, String staticMember)
        {
            this.SourceType = sourceType;
            this.Name = staticMember;
        }
        public LookupAttribute(String tableName, String filter = null)
        {
            this.Name = tableName;
            this.Filter = filter;
        }

        /// <summary>
        /// editValue must hold a boxed Int32, since it is unboxed by cast. Bound lookups pass no
        /// target or parent here, so GetItems returns null and the result is "Display: " followed
        /// by the value.
        /// </summary>
        public String? GetDisplayText(Object editValue)
        {
            if (IsServerMode && !IsDataSourceBound && !IsParentBound)
            {
                return this.GetItems(true).Where(x => x.Id == (Int32)editValue).Select(x => x.Name).FirstOrDefault() ?? "(unknown)";
            }

            var items = this.GetItems(null, null) as IEnumerable<ILookupItem>;
            if (items != null)
            {
                return items.Where(x => x.Id == (Int32)editValue).Select(x => x.Name).FirstOrDefault() ?? "(unknown)";
            }

            return "Display: " + editValue?.ToString();
        }

        /// <summary>
        /// Bound checks come first because "this:" and "parent:" lookups also have no SourceType
        /// and would otherwise count as server mode; a null target or parent gives null.
        /// </summary>
        public IEnumerable GetItems(Object targetObject, Object parentObject)
        {
            if (IsDataSourceBound)
            {
                if (targetObject == null)
                {
                    return null;
                }

                return (IEnumerable)targetObject.GetType().GetProperty(Name.Substring("this:".Length)).GetValue(targetObject);
            }

            if (IsParentBound)
            {
                if (parentObject == null)
                {
                    return null;
                }

                return (IEnumerable)parentObject.GetType().GetProperty(Name.Substring("parent:".Length)).GetValue(parentObject);
            }

            if (IsServerMode)
            {
                return this.GetItems(false).ToList();
            }

            return (IEnumerable)this.SourceType.GetMember(this.Name).Single().GetStaticMemberValue();
        }

        public bool IsServerMode => SourceType == null;
        public bool Combo { get; set; }

        public IQueryable<LookupItem> GetItems(Boolean all)
        {
            var context = DynamicDbContext.GetThreadContext();
            IQueryable query = context.Set(this.Name);
            if (!String.IsNullOrWhiteSpace(Filter))
            {
                // Removes "it." everywhere and trims brackets from the ends, e.g. "[it.Active =
                // 1]" becomes "Active = 1" before it is applied to the set.
                query = query.Where(this.Filter.Replace("it.", "").Trim('[', ']'));
            }

            IQueryable<LookupItem> custom = context.GetCustomLookupItem();

            var dbItems = context.GetLookup(query, all);

            // Custom items come first, then database items, and the whole result is sorted by
            // Name; it stays a query until enumerated.
            var computedItems = custom.Concat(dbItems).OrderBy(x => x.Name);

            return computedItems;
        }

        /// <summary>
        /// A single item with Id 0 named "(custom)".
        /// </summary>
        public static IEnumerable<LookupItem> CustomItem = new LookupItem[] { new LookupItem { Id = 0, Name = "(custom)" } };

        /// <summary>
        /// Database lookups are counted on the query with all set to false; other sources are
        /// enumerated and counted, giving 0 when GetItems returns null.
        /// </summary>
        public Int32 GetVisibleItemCount(Object target, Object parent)
        {
            if (IsServerMode && !IsDataSourceBound && !IsParentBound)
            {
                return this.GetItems(false).Count();
            }

            var items = (IEnumerable)this.GetItems(target, parent);
            if (items == null)
            {
                return 0;
            }

            return items.Cast<Object>().Count();
        }
    }
}
