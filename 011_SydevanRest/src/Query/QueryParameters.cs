/*
 * Builds LINQ expression trees at runtime for a query whose element type is known only as the
 * IQueryable's ElementType. Find filters by the single [Key] property, after parsing the
 * PrimaryKey text into that property's type. Apply chains ApplySort, then Skip, then Take, so
 * paging acts on the sorted order. Each step looks up the generic Queryable method by reflection,
 * closes it over the element type and invokes it with the built lambda.
 */
using Sydevan.Data;
using Sydevan.Data.Dynamic;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Sydevan.Rest.Query
{
    public class QueryParameters
    {
        public int? Take { get; set; }
        public int? Skip { get; set; }
        public string OrderBy { get; set; }
        public string PrimaryKey { get; set; }

        public object Find(IQueryable query)
        {
            var type = query.ElementType;
            // Single throws unless exactly one property carries KeyAttribute, so a type with a
            // composite key or no key fails here.
            var key = type.GetProperties().Single(x => x.GetCustomAttr<KeyAttribute>() != null);
            var pkValue = DataTypes.Parse(key.PropertyType, PrimaryKey);
            var method = typeof(Queryable).GetMethods().Where(x => x.Name == nameof(Queryable.Where)).First();
            var generic = method.MakeGenericMethod(type);
            var param = Expression.Parameter(type);
            var equals = Expression.Equal(Expression.Property(param, key), Expression.Constant(pkValue));

            var lambda = Expression.Lambda(equals, param);            
            var result = (IEnumerable)generic.Invoke(null, new object[] { query, lambda });
            // Returns null when no row matches the key.
            return result.Cast<object>().FirstOrDefault();
        }

        public IQueryable ApplySort(IQueryable query)
        {
            var type = query.ElementType;           
            var anySorted = false;
            // Each comma-separated entry becomes one sort key: the first uses OrderBy and later
            // ones use ThenBy, so "Name, Age desc" sorts by Name and then by Age descending.
            foreach (var element in OrderBy.Split(','))
            {
                var param = Expression.Parameter(type);
                Expression expr = param;
                Type itemType = expr.Type;
                var descending = false;
                // Dotted segments walk nested properties, so "Address.City" becomes
                // x.Address.City. A direction suffix is stripped from whichever segment carries
                // it, and the last suffix seen decides the direction.
                foreach (var part in element.Trim().Split('.'))
                {
                    var propertyName = part;
                    if (part.EndsWith(" desc", StringComparison.InvariantCultureIgnoreCase))
                    {
                        descending = true;
                        propertyName = part.Substring(0, part.Length - " desc".Length);
                    }
                    if (part.EndsWith(" asc", StringComparison.InvariantCultureIgnoreCase))
                    {
                        descending = false;
                        propertyName = part.Substring(0, part.Length - " asc".Length);
                    }
                    var prop = expr.Type.GetCachedProperty(propertyName, true);
                    expr = Expression.Property(expr, prop);
                    // The type of the final property becomes the TKey type argument of the sort
                    // method.
                    itemType = expr.Type;
                }
                var lambda = Expression.Lambda(expr, param);
                var methodName = anySorted ? nameof(Queryable.ThenBy) : nameof(Queryable.OrderBy);
                if (descending)
                {
                    methodName += "Descending";
                }
                var method = typeof(Queryable).GetMethods().Where(x => x.Name == methodName).First();
                var generic = method.MakeGenericMethod(new Type[] { type, itemType });
                query = (IQueryable)generic.Invoke(null, new object[] { query, lambda });
                anySorted = true;
            }
            return query;
        }

        public IQueryable Apply(IQueryable query)
        {
            var type = query.ElementType;
            // A null, empty or blank OrderBy skips sorting, which also keeps ApplySort from
            // splitting a null string.
            if (!string.IsNullOrWhiteSpace(OrderBy))
            {
                query = ApplySort(query);
            }
            if (Skip.HasValue)
            {
                var method = typeof(Queryable).GetMethod(nameof(Queryable.Skip)).MakeGenericMethod(type);
                query = (IQueryable)method.Invoke(null, new object[] { query, Skip });
            }
            if (Take.HasValue)
            {
                // Matching on an int count picks this overload among the methods named Take.
                var method = typeof(Queryable).GetMethods().First(x => x.Name == nameof(Queryable.Take) && x.GetParameters()[1].ParameterType == typeof(int)).MakeGenericMethod(type);
                query = (IQueryable)method.Invoke(null, new object[] { query, Take });
            }
            return query;
        }
    }
}
