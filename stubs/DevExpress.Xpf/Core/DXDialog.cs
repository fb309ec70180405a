// Stand-in for the DevExpress WPF DXDialog, which no registry serves: a window with a title and the
// given standard buttons around its content.
using System.Windows;

namespace DevExpress.Xpf.Core
{
    public enum DialogButtons
    {
        Ok,
        OkCancel
    }

    public class DXDialog : DXWindow
    {
        public DXDialog(string title, DialogButtons buttons)
        {
            Title = title;
        }

        public void SetTop(double top)
        {
            Top = top;
        }
    }
}
