/*
 * Looks up the set named by TableName on the current thread's dynamic database context and applies
 * the sorting and paging held in Parameters to it.
 */
using Sydevan.Data.Dynamic;
using Sydevan.Data.Interfaces;
using System.Linq.Expressions;

namespace Sydevan.Rest.Query
{
    public class TableQuery : IAction
    {
        public string ContentType => null;
        public string TableName { get; private set; }
        public bool TryNext => false;

        public TableQuery(string tableName)
        {
            Parameters = new QueryParameters();
            TableName = tableName;
        }

        public object Parameters { get; private set; }
        public object Result { get; private set; }        

        public void Execute()
        {           
            var ctx = DynamicDbContext.GetThreadContext();
            var queryParameters = (QueryParameters)Parameters;
            var query = ctx.Set(TableName);
            // Result holds the composed IQueryable rather than loaded rows, so the query runs only
            // when Result is enumerated.
            Result = queryParameters.Apply(query);
        }
    }
}
