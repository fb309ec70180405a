// Stand-in for the DevExpress WPF expression editor's context (ExpressionEditorContext and its helper), which no
// registry serves: the fields, and the kinds of functions and operators, that the editor offers.
using System.Collections.Generic;
using DevExpress.Data.Controls.ExpressionEditor;

namespace DevExpress.Xpf.ExpressionEditor
{
    public class ExpressionEditorContext
    {
        public List<ColumnInfo> Columns { get; } = new List<ColumnInfo>();
        public bool ShowAggregateFunctions { get; set; }
        public bool ShowStandardFunctions { get; set; }
        public bool ShowOperators { get; set; }
        public object Owner { get; set; }
    }

    public static class ExpressionEditorContextHelper
    {
        public static ExpressionEditorContext GetContext(bool showAggregateFunctions, bool showStandardFunctions, bool showOperators, object owner)
        {
            return new ExpressionEditorContext
            {
                ShowAggregateFunctions = showAggregateFunctions,
                ShowStandardFunctions = showStandardFunctions,
                ShowOperators = showOperators,
                Owner = owner,
            };
        }
    }
}
