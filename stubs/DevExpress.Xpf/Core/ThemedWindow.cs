// Stand-in for the DevExpress WPF ThemedWindow, which no registry serves: a plain WPF window.
using System.Windows;

namespace DevExpress.Xpf.Core
{
    public class ThemedWindow : Window
    {
    }
}
