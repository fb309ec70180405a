// Stand-in for DevExpress.Data.Linq's server-mode source over an IQueryable, which no registry serves:
// asks its owner for the queryable and lists its rows; Refresh asks again.
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;

namespace DevExpress.Data.Linq
{
    public class GetQueryableEventArgs : EventArgs
    {
        public bool AreSourceRowsThreadSafe { get; set; }
        public string KeyExpression { get; set; }
        public IQueryable QueryableSource { get; set; }
    }

    public class EntityInstantFeedbackSource : IListSource
    {
        readonly Action<GetQueryableEventArgs> getQueryable;
        IList rows;

        public EntityInstantFeedbackSource(Action<GetQueryableEventArgs> getQueryable)
        {
            this.getQueryable = getQueryable;
        }

        public bool ContainsListCollection => false;

        public IList GetList()
        {
            if (rows == null)
            {
                var e = new GetQueryableEventArgs();
                getQueryable(e);
                rows = e.QueryableSource == null ? new ArrayList() : e.QueryableSource.Cast<object>().ToList();
            }
            return rows;
        }

        public void Refresh()
        {
            rows = null;
        }
    }
}
