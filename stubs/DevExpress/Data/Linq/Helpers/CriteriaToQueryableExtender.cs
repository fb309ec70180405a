// Stand-in for DevExpress.Data's queryable helpers (not served by any registry): append parsed
// criteria to a query as Queryable.Where or Queryable.Select, through CriteriaToEFExpressionConverter.
using DevExpress.Data.Filtering;
using System.Linq;
using System.Linq.Expressions;

namespace DevExpress.Data.Linq.Helpers
{
    public static partial class CriteriaToQueryableExtender
    {
        /// <summary>Where(criteria) on the query's own provider; null criteria leave it as it is.</summary>
        public static IQueryable AppendWhere(this IQueryable query, CriteriaToEFExpressionConverter converter, CriteriaOperator criteria)
        {
            if (ReferenceEquals(criteria, null))
            {
                return query;
            }
            var parameter = Expression.Parameter(query.ElementType, "it");
            var lambda = Expression.Lambda(converter.ConvertToPredicate(parameter, criteria), parameter);
            return query.Provider.CreateQuery(Expression.Call(typeof(Queryable), "Where", new[] { query.ElementType }, query.Expression, Expression.Quote(lambda)));
        }

        /// <summary>Select(criteria): the query of the criteria's values, one per element.</summary>
        public static IQueryable MakeSelect(this IQueryable query, CriteriaToEFExpressionConverter converter, CriteriaOperator criteria)
        {
            var parameter = Expression.Parameter(query.ElementType, "it");
            var lambda = Expression.Lambda(converter.Convert(parameter, criteria), parameter);
            return query.Provider.CreateQuery(Expression.Call(typeof(Queryable), "Select", new[] { query.ElementType, lambda.Body.Type }, query.Expression, Expression.Quote(lambda)));
        }
    }
}
