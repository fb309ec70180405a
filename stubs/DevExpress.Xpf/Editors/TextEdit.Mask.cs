// Stand-in for the DevExpress WPF TextEdit's input mask, which no registry serves: the mask and its kind
// are kept for the caller; no input is masked.
namespace DevExpress.Xpf.Editors
{
    public partial class TextEdit
    {
        public string Mask { get; set; }
        public MaskType MaskType { get; set; }
        public bool MaskShowPlaceHolders { get; set; } = true;
    }
}
