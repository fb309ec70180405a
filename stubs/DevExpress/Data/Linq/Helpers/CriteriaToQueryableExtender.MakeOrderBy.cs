// Stand-in for DevExpress.Data's queryable helpers (not served by any registry): sorts a query by
// parsed criteria as Queryable.OrderBy/ThenBy, through CriteriaToEFExpressionConverter.
using DevExpress.Data.Filtering;
using System.Linq;
using System.Linq.Expressions;

namespace DevExpress.Data.Linq.Helpers
{
    public static partial class CriteriaToQueryableExtender
    {
        /// <summary>OrderBy the first descriptor, ThenBy the others, each ascending or descending.</summary>
        public static IQueryable MakeOrderBy(this IQueryable query, CriteriaToEFExpressionConverter converter, params ServerModeOrderDescriptor[] order)
        {
            var first = true;
            foreach (var descriptor in order)
            {
                var parameter = Expression.Parameter(query.ElementType, "it");
                var lambda = Expression.Lambda(converter.Convert(parameter, descriptor.SortExpression), parameter);
                var method = (first ? "OrderBy" : "ThenBy") + (descriptor.IsDesc ? "Descending" : "");
                query = query.Provider.CreateQuery(Expression.Call(typeof(Queryable), method, new[] { query.ElementType, lambda.Body.Type }, query.Expression, Expression.Quote(lambda)));
                first = false;
            }
            return query;
        }
    }
}
