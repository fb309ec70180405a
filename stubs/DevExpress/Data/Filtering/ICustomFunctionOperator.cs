// Stand-in for DevExpress.Data's custom criteria function contract (not served by any registry):
// a function registered with CriteriaOperator.RegisterCustomFunction can be called by name in criteria.
using System;

namespace DevExpress.Data.Filtering
{
    public interface ICustomFunctionOperator
    {
        string Name { get; }

        object Evaluate(params object[] operands);

        Type ResultType(params Type[] operands);
    }
}
