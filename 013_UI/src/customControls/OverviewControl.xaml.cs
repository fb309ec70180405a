/*
 * A user control that lists IInfoFile items in a grid and acts on the grid's selection: opening
 * its folder, saving it, or deleting it after confirmation. SelectedItem passes straight through
 * to grid.SelectedItem and reads as null when the selection is not an IInfoFile.
 */
using System.Windows;

using UI.infoFiles;
using UI.Properties;
using DevExpress.Xpf.Grid;
using DevExpress.XtraEditors;

namespace UI.customControls;

/// <summary>
/// Interaction logic for OverviewControl.xaml
/// </summary>
public partial class OverviewControl : System.Windows.Controls.UserControl
{
    public IInfoFile SelectedItem
    {
        get => grid.SelectedItem as IInfoFile;
        set => grid.SelectedItem = value;
    }

    public OverviewControl()
    {
        InitializeComponent();
    }


    private void OpenDirClick(object sender, RoutedEventArgs e)
    {
        if (SelectedItem == null) return;
        UiHelper.OpenFileInDir(SelectedItem.Path);
    }

    private void Save(object sender, RoutedEventArgs e)
    {
        SelectedItem?.Save();
    }

    /// <summary>
    /// The message and title come from localization, falling back to English defaults. The message
    /// is formatted with the item's Name as {0}. The row is removed from the view only when the
    /// user presses OK and Delete() returns true; Cancel or a false result leaves the grid
    /// unchanged.
    /// </summary>
    internal void Delete(object sender, RoutedEventArgs e)
    {
        if (SelectedItem == null) return;
        string message;
        message = MainWindow.Localization.TryGetString("UI_customControls_OverviewControl_message",
                                                       out string msg)
                      ? msg
                      : "Delete file {0}?";
        string title;
        title = MainWindow.Localization.TryGetString("UI_customControls_OverviewControl_title",
                                                     out string titleText)
                    ? titleText
                    : "Delete file?";
        if (XtraMessageBox.Show(string.Format(message, SelectedItem.Name), title,
                                System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Warning)
            == System.Windows.Forms.DialogResult.OK)
        {
            if (SelectedItem?.Delete() ?? false)
            {
                // Removes the focused row, which assumes the focused row is the selected item that
                // was just deleted.
                view.DeleteRow(view.FocusedRowHandle);
            }
        }
    }
}
