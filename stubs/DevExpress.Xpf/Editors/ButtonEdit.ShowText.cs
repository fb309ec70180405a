// Stand-in for the DevExpress WPF ButtonEdit (see ButtonEdit.cs): whether the text box part is shown beside the buttons.
namespace DevExpress.Xpf.Editors
{
    public partial class ButtonEdit
    {
        public bool ShowText { get; set; } = true;
    }
}
