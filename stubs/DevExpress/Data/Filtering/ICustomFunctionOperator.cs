// Stand-in for DevExpress.Data's custom criteria function interface, which no registry serves: a
// function that the criteria language can call by Name.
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
