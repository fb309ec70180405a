// Stand-in for the DevExpress WPF ThemedMessageBox, which no registry serves: shows the plain WPF message box
// (the DevExpress call names the title first).
using System.Windows;

namespace DevExpress.Xpf.Core
{
    public static class ThemedMessageBox
    {
        public static MessageBoxResult Show(string title, string text, MessageBoxButton messageBoxButtons = MessageBoxButton.OK, MessageBoxImage icon = MessageBoxImage.None)
        {
            return MessageBox.Show(text, title, messageBoxButtons, icon);
        }
    }
}
