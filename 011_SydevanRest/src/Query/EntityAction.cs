/*
 * Builds QueryParameters from a primary key, and on Execute passes the named table's set from the
 * thread's DynamicDbContext to their Find, keeping whatever it returns as Result.
 */
using Sydevan.Data.Dynamic;
using Sydevan.Data.Interfaces;
using System.Linq.Expressions;

namespace Sydevan.Rest.Query
{
    public class EntityAction : IAction
    {
        public string ContentType => null;

        public string TableName { get; private set; }

        public EntityAction(string tableName, string primaryKey)
        {
            this.Parameters = new QueryParameters { PrimaryKey = primaryKey };
            this.TableName = tableName;
        }

        public bool TryNext
        {
            get
            {
                return false; 
            }
        }

        public object Parameters
        {
            get; private set;
        }

        public object Result
        {
            get; private set;
        }

        public void Execute()
        {
            // The cast holds because the constructor is the only setter of Parameters; Result
            // stays null until this runs.
            this.Result = ((QueryParameters)this.Parameters).Find(DynamicDbContext.GetThreadContext().Set(TableName));
        }
    }
}
