// Stand-in for the DevExpress WPF ComboBoxEdit, which no registry serves: a plain WPF combo box whose
// text can be typed unless IsTextEditable is false.
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors
{
    public partial class ComboBoxEdit : ComboBox
    {
        public ComboBoxEdit()
        {
            IsEditable = true;
        }

        public bool IsTextEditable
        {
            get { return IsEditable; }
            set { IsEditable = value; }
        }
    }
}
