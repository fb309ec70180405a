// Stand-in for DevExpress.Data's ServerModeOrderDescriptor (not served by any registry): one sort
// key of a server-mode query, a criteria and its direction.
using DevExpress.Data.Filtering;

namespace DevExpress.Data
{
    public class ServerModeOrderDescriptor
    {
        public ServerModeOrderDescriptor(CriteriaOperator sortExpression, bool isDesc)
        {
            SortExpression = sortExpression;
            IsDesc = isDesc;
        }

        public CriteriaOperator SortExpression { get; private set; }

        public bool IsDesc { get; private set; }
    }
}
