// Stand-in for the DevExpress WPF ButtonChrome (DevExpress.Xpf.Core.Native), which no registry serves: the border
// that draws a button.
using System.Windows.Controls;

namespace DevExpress.Xpf.Core.Native
{
    public class ButtonChrome : Border
    {
    }
}
