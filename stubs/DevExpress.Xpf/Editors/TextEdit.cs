// Stand-in for the DevExpress WPF TextEdit, which no registry serves: a plain WPF text box.
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors
{
    public partial class TextEdit : BaseEdit
    {
    }
}
