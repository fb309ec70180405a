// Stand-in for the DevExpress WPF ComboBoxEdit, which no registry serves: a lookup editor over its Items
// (or ItemsSource) whose text can be typed unless IsTextEditable is false.
namespace DevExpress.Xpf.Editors
{
    public partial class ComboBoxEdit : LookUpEditBase
    {
    }
}
