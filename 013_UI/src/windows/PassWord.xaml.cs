using DevExpress.Xpf.Core;
using System.Windows;
using System.Windows.Input;
using UI.RoleBased;

namespace UI.windows
{
    /// <summary>
    /// Asks for the password of a higher user level (MainWindow.ChangeUserLevel). The role passwords are not
    /// part of these files, so no password grants a higher level here: OK and Log out both leave the Basic
    /// role.
    /// </summary>
    public partial class PassWord : ThemedWindow
    {
        public User.Role Role { get; private set; } = User.Role.Basic;

        public PassWord()
        {
            InitializeComponent();
            PB_password.Focus();
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            Role = User.Role.Basic;
            Close();
        }

        private void LogOut_Click(object sender, RoutedEventArgs e)
        {
            Role = User.Role.Basic;
            Close();
        }

        private void PB_password_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
                Ok_Click(sender, e);
        }
    }
}
