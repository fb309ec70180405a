// Stand-in for the DevExpress WPF MemoEdit and CommandButtonInfo, which no registry serves: a multi-line text
// editor, and an editor button that raises Click like ButtonInfo.
namespace DevExpress.Xpf.Editors
{
    public class MemoEdit : TextEdit
    {
        public MemoEdit()
        {
            AcceptsReturn = true;
        }
    }

    public class CommandButtonInfo : ButtonInfo
    {
    }
}
