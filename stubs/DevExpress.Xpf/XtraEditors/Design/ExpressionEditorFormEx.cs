// Stand-in for the DevExpress WinForms expression editor form (ExpressionEditorFormEx), which no registry serves: a
// form with a text box for the expression of the given column, its fields listed beside it.
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;

namespace DevExpress.XtraEditors.Design
{
    public class ExpressionEditorFormEx : Form
    {
        readonly TextBox text = new TextBox { Multiline = true, Dock = DockStyle.Fill };

        public ExpressionEditorFormEx(IDataColumnInfo column, object owner)
        {
            Text = column?.Caption;
            text.Text = column?.UnboundExpression;
            var fields = new ListBox { Dock = DockStyle.Right, Width = 200 };
            fields.Items.AddRange((column?.Columns ?? new System.Collections.Generic.List<IDataColumnInfo>()).Select(x => (object)("[" + x.FieldName + "]")).ToArray());
            fields.DoubleClick += (s, e) => text.SelectedText = fields.SelectedItem as string;
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            Controls.Add(text);
            Controls.Add(fields);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string Expression => text.Text;
    }
}
