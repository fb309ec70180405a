/*
 * Lets the user point the application at a SQL Server instance and then either pick an existing
 * database or name a new one. Connect lists the databases in master.sys.databases on a background
 * task, using Windows or SQL authentication, and fills the Databases list. The two confirm buttons
 * check the input, store the authentication mode, instance and database name through
 * ConfigManager, set UsingExisting and close the window. UsingExisting stays null unless one of
 * those buttons succeeds, so callers can tell a cancelled dialog from a choice of an existing
 * database (true) or a new one (false).
 */
using ASMS2.Common;
using DevExpress.Xpf.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Sydevan.Asms2
{
    /// <summary>
    /// Interaction logic for DbSelector.xaml
    /// </summary>
    public partial class DbSelector : DXWindow
    {
        public bool? UsingExisting { get; set; }

        /// <summary>
        /// Returns the combo box text, so it gives the template name shown in the box.
        /// </summary>
        public string DefaultTemplate { get { return defaultTemplate.Text; } }
        public DbSelector()
        {
            UsingExisting = null;
            InitializeComponent();

            defaultTemplate.IsEnabled = true;
            defaultTemplate.Items.Add("Default");
            defaultTemplate.Items.Add("DefaultBarbaric");
            defaultTemplate.Items.Add("DefaultBargstedt");
            defaultTemplate.Items.Add("DefaultMaystore");
            defaultTemplate.Items.Add("DefaultGrundner");
            defaultTemplate.Items.Add("DefaultOffcut");
            defaultTemplate.SelectedIndex = 0;

            // Handlers are attached before IsChecked is set below, so that initial check can go
            // through the handler and disable the credential boxes.
            chbWindowsAuthentication.EditValueChanged += ChbWindowsAuthentication_EditValueChanged;
            btnNewDb.Click += BtnNewDb_Click;
            btnSelectDb.Click += BtnSelectDb_Click;
            btnConnect.Click += BtnConnect_Click;
            chbWindowsAuthentication.IsChecked = true;
            // An empty context menu replaces the default one on the password box.
            txtPassword.ContextMenu = new System.Windows.Controls.ContextMenu();

        }

        /// <summary>
        /// Credentials only matter for SQL authentication, so both boxes are enabled exactly when
        /// the checkbox is cleared.
        /// </summary>
        private void ChbWindowsAuthentication_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
        {
            if (chbWindowsAuthentication.IsChecked.Value)
            {
                txtPassword.IsEnabled = false;
                txtUserName.IsEnabled = false;
            }
            else
            {
                txtPassword.IsEnabled = true;
                txtUserName.IsEnabled = true;
            }
        }

        /// <summary>
        /// Shows the waiter and clears old results, then runs the blocking query off the UI thread.
        /// Names are gathered into a local list and copied into Databases only after the await,
        /// back on the UI thread. A failed query shows its message and leaves the list empty or
        /// partly filled.
        /// </summary>
        private async void BtnConnect_Click(object sender, RoutedEventArgs e)
        {
            waiter.DeferedVisibility = true;
            Databases.Items.Clear();
            try
            {
                // The server name is read here, on the UI thread, because the task below must not
                // touch controls.
                string serverName = Servers.Text;
                List<string> dbs = new List<string>();
                if (chbWindowsAuthentication.IsChecked.Value)
                {
                    await Task.Run(() =>
                        {
                            try
                            {
                                // Windows authentication
                                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder
                                {
                                    DataSource = serverName ?? string.Empty,
                                    IntegratedSecurity = true
                                };
                                using (SqlConnection con = new SqlConnection(builder.ConnectionString))
                                using (SqlDataAdapter dataAdapter = new SqlDataAdapter("SELECT Name FROM master.sys.databases", con))
                                {
                                    DataSet ds = new DataSet();
                                    dataAdapter.Fill(ds);
                                    foreach (DataRow row in ds.Tables[0].Rows)
                                    {
                                        dbs.Add(row["Name"].ToString());
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // The message box must be shown on the UI thread, so it is
                                // marshalled through the dispatcher.
                                Application.Current.Dispatcher.Invoke(() =>
                                {
                                    DXMessageBox.Show(ex.Message);
                                });
                            }
                        });
                }
                else
                {
                    // Credentials are read from the controls here, on the UI thread, before the
                    // task starts.
                    string username = txtUserName.Text;
                    string password = txtPassword.Text;

                    await Task.Run(() =>
                    {
                        try
                        {
                            // SQL authentication
                            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder
                            {
                                DataSource = serverName ?? string.Empty,
                                UserID = username ?? string.Empty,
                                Password = password ?? string.Empty
                            };
                            using (SqlConnection con = new SqlConnection(builder.ConnectionString))
                            using (SqlDataAdapter dataAdapter = new SqlDataAdapter("SELECT Name FROM master.sys.databases", con))
                            {
                                DataSet ds = new DataSet();
                                dataAdapter.Fill(ds);
                                foreach (DataRow row in ds.Tables[0].Rows)
                                {
                                    dbs.Add(row["Name"].ToString());
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                DXMessageBox.Show(ex.Message);
                            });
                        }
                    });
                }

                // Runs on the UI thread after the task ends, so adding items to the control is
                // allowed here.
                foreach (var db in dbs)
                {
                    Databases.Items.Add(db);
                }
            }
            catch (Exception)
            {
            }

            // Reached even after an error, because the outer catch swallows exceptions, so the
            // waiter is always hidden.
            waiter.DeferedVisibility = false;
        }

        private void BtnSelectDb_Click(object sender, RoutedEventArgs e)
        {
            // An instance name that is empty or only whitespace is rejected, and a database must
            // be picked from the list filled by Connect.
            if (!string.IsNullOrWhiteSpace(Servers.Text) && Databases.SelectedItem != null)
            {
                // Authentication settings are stored before the instance and database name, and
                // both happen before UsingExisting is set and the window closes.
                SaveGenericSettings();

                UsingExisting = true;
                ConfigManager.SaveUserSetting("SQLInstanceName", Servers.Text);
                ConfigManager.SaveUserSetting("DBName", Databases.SelectedItem.ToString());
                this.Close();
            }
            else
            {
                DXMessageBox.Show("Please select an SQL Instance and a Database from the list");
            }
        }

        private void SaveGenericSettings()
        {
            // A null IsChecked counts as SQL authentication here. In the Windows case the stored
            // username and password are left as they were.
            if (chbWindowsAuthentication.IsChecked.GetValueOrDefault())
            {
                ConfigManager.SaveUserSetting("UseWindowsAuthentication", "True");
            }
            else
            {
                ConfigManager.SaveUserSetting("UseWindowsAuthentication", "False");
                ConfigManager.SaveUserSetting("Username", txtUserName.Text);
                ConfigManager.SaveUserSetting("Password", txtPassword.Text);
            }
        }

        private void BtnNewDb_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the server name, the new database name is only checked for being empty, so a
            // name made only of spaces is accepted.
            if (!string.IsNullOrWhiteSpace(Servers.Text) && !string.IsNullOrEmpty(txtNewDb.Text))
            {
                SaveGenericSettings();

                UsingExisting = false;
                ConfigManager.SaveUserSetting("SQLInstanceName", Servers.Text);
                ConfigManager.SaveUserSetting("DBName", txtNewDb.Text);
                this.Close();
            }
            else
            {
                DXMessageBox.Show("Please select an SQL Instance and fill in a name for the new Database");
            }
        }

        /// <summary>
        /// Ctrl+V replaces the whole password with the clipboard text instead of inserting it at
        /// the caret. Marking the event handled stops the box's own paste handling.
        /// </summary>
        private void Password_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.V // 'V'
          && (Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.LeftCtrl)))
            {
                txtPassword.Password = Clipboard.GetText();
                e.Handled = true;
            }
        }
    }
}
