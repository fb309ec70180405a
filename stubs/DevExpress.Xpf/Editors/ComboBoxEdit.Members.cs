// Stand-in for the DevExpress WPF ComboBoxEdit's lookup members, which no registry serves: the display and
// value members name the item properties shown and selected.
namespace DevExpress.Xpf.Editors
{
    public partial class ComboBoxEdit
    {
        public string DisplayMember
        {
            get { return DisplayMemberPath; }
            set { DisplayMemberPath = value; }
        }

        public string ValueMember
        {
            get { return SelectedValuePath; }
            set { SelectedValuePath = value; }
        }

        public bool ImmediatePopup { get; set; }
    }
}
