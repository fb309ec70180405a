// Stand-in for the DevExpress WPF PasswordBoxEdit, which no registry serves: a plain WPF password box
// whose Text is its password.
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors
{
    public class PasswordBoxEdit : ContentControl
    {
        readonly PasswordBox box = new PasswordBox();

        public PasswordBoxEdit()
        {
            Content = box;
        }

        public string Password
        {
            get { return box.Password; }
            set { box.Password = value; }
        }

        public string Text
        {
            get { return box.Password; }
            set { box.Password = value; }
        }
    }
}
