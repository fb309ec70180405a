// Stand-in for DevExpress.Data's description of a custom criteria function for editors, which no
// registry serves.
using System;

namespace DevExpress.Data.Filtering
{
    public enum FunctionCategory
    {
        DateTime,
        Logical,
        Math,
        Text,
        All
    }

    public interface ICustomFunctionOperatorBrowsable : ICustomFunctionOperator
    {
        FunctionCategory Category { get; }
        string Description { get; }
        int MinOperandCount { get; }
        int MaxOperandCount { get; }
        bool IsValidOperandCount(int count);
        bool IsValidOperandType(int operandIndex, int operandCount, Type type);
    }
}
