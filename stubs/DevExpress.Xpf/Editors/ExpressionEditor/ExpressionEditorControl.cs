// Stand-in for the DevExpress WPF expression editor (ExpressionEditorControl), which no registry serves: a
// text editor for an expression over the given column's fields; Expression is its text.
using System.Windows.Controls;
using DevExpress.Data;

namespace DevExpress.Xpf.Editors.ExpressionEditor
{
    public partial class ExpressionEditorControl : ContentControl
    {
        readonly TextEdit text = new TextEdit();

        public ExpressionEditorControl()
        {
            Content = text;
        }

        public ExpressionEditorControl(IDataColumnInfo column) : this()
        {
            text.EditValue = column.UnboundExpression;
        }

        public string Expression
        {
            get { return text.EditValue as string ?? text.Text; }
        }
    }
}
