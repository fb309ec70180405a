/*
 * Runs a query produced by a factory and returns its results as a list. When the factory yields an
 * IQueryable and column names are supplied, the query is narrowed to a projection of the entity's
 * plain settable columns plus the named ones. Each projected row is then copied back into a new
 * instance of the entity type. The query is ordered by an Id property when one exists, and a
 * non-queryable result is returned by casting it to IList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Sydevan.Data;
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using DevExpress.Data;
using DevExpress.Data.Linq;
using DevExpress.Data.Linq.Helpers;
using DevExpress.Data.Filtering;
using System.ComponentModel.DataAnnotations.Schema;

namespace Sydevan.Asms2
{
    public class PagedQuery
    {
        /// <summary>
        /// Invoked on every GetList call, so each call runs the query again.
        /// </summary>
        private Func<IEnumerable> m_Factory;
        /// <summary>
        /// Names of element-type properties to add to the projection. Null or empty turns
        /// projection off, and names with no matching public property are dropped.
        /// </summary>
        private List<string> m_IncludeColumns;
        /// <summary>
        /// Stays null until a projection is built. While it is null, GetList materializes the query
        /// directly instead of copying rows into entities. As a field, it keeps its value across
        /// calls.
        /// </summary>
        private Type m_EntityType;

        public PagedQuery(Func<IEnumerable> factory, List<string> includeColumns)
        {
            m_Factory = factory;
            m_IncludeColumns = includeColumns;
        }


        public IList GetList()
        {
            try
            {
                var query = m_Factory();
                IEnumerator enumerator = null;

                var nameMapping = new Dictionary<PropertyInfo, PropertyInfo>();

                if (query is IQueryable)
                {
                    var nativeQuery = (IQueryable)query;

                    var converter = new CriteriaToEFExpressionConverter();

                    // Element types whose name starts with DynamicType_ are never projected and
                    // run with their own shape.
                    if (m_IncludeColumns != null && m_IncludeColumns.Any() && !nativeQuery.ElementType.Name.StartsWith("DynamicType_"))
                    {
                        // Keeps columns that have a setter, are not marked NotMapped or
                        // InverseProperty, and are not references to another BusinessEntity. An
                        // entity-typed reference is included only when its name is in the include
                        // list.
                        var selectedProperties = nativeQuery.ElementType
                            .GetProperties()
                            .Where(x => x.GetSetMethod() != null
                                        && x.GetCustomAttr<NotMappedAttribute>() == null
                                        && x.GetCustomAttr<InversePropertyAttribute>() == null
                                        && !x.PropertyType.IsSubclassOf(typeof(BusinessEntity)))
                            .ToList();
                        selectedProperties.AddRange(m_IncludeColumns.Select(x => nativeQuery.ElementType.GetProperty(x)).Where(x => x != null && !selectedProperties.Contains(x)).Distinct().ToList());

                        m_EntityType = nativeQuery.ElementType;
                        var projection = nativeQuery.Select(selectedProperties.ToDictionary(x => x.Name, x => x.Name), null);
                        // Pairs each projection property with the entity property of the same
                        // name, so each row's values can be copied back.
                        nameMapping = selectedProperties.ToDictionary(x => projection.ElementType.GetProperty(x.Name), x => x);
                        nativeQuery = projection;
                    }

                    // The lookup ignores case, so a property named ID or id also triggers ordering
                    // on Id.
                    if (nativeQuery.ElementType.GetProperty("Id",
                        BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase) != null)
                    {
                        nativeQuery = nativeQuery.MakeOrderBy(converter, new[] { new ServerModeOrderDescriptor(CriteriaOperator.Parse("Id"), false) });
                    }

                    if (this.m_EntityType == null)
                        return nativeQuery.ToList(nativeQuery.ElementType);
                    enumerator = nativeQuery.GetEnumerator();
                }
                else
                {
                    return (IList)query;
                }

                try
                {
                    m_EntityType = Context.GetConstrainedType(m_EntityType);
                    var result = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(m_EntityType), 65535);

                    while (enumerator.MoveNext())
                    {
                        var item = enumerator.Current;

                        if (nameMapping.Count > 0)
                        {
                            // Only the selected columns are filled, and every other property keeps
                            // its default.
                            var entity = (BusinessEntity)Activator.CreateInstance(m_EntityType);
                            foreach (var mapping in nameMapping)
                            {
                                // Included columns skip the setter filter, so some targets may
                                // have no setter.
                                if (mapping.Value.GetSetMethod() != null)
                                {
                                    mapping.Value.SetValue(entity, mapping.Key.GetValue(item, null), null);
                                }
                            }

                            item = entity;
                        }
                        result.Add(item);
                    }

                    return result;
                }
                catch (Exception ex)
                {

                    throw ex;
                }
                finally
                {
                    (enumerator as IDisposable)?.Dispose();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
        
        public void Complete()
        {
        }
        
    }
}
