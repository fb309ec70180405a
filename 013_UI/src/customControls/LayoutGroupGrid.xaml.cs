/*
 * A collapsible layout group whose header click toggles the inner LG_Group open or closed.
 * Pressing F1 on an element bound to a CategoryVM opens the help topic tagged on that piece's
 * Content. Data context changes are only logged.
 */
using System;
using System.Windows;
using System.Windows.Input;

using Sydevan.CAM.Licensing;
using Sydevan.CAM.Utilities.Attributes;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.LayoutControl;
using Serilog;
using UI.Properties;

namespace UI.customControls;
/// <summary>
/// Interaction logic for LayoutGroupGrid.xaml
/// </summary>
public partial class LayoutGroupGrid : LayoutGroup
{
    public LayoutGroupGrid()
    {
        InitializeComponent();
    }

    private void expandLayoutGroupClick(object sender, MouseButtonEventArgs e)
    {
        LG_Group.IsCollapsed = !LG_Group.IsCollapsed;
    }

    /// <summary>
    /// Only F1 is acted on. When the piece's Content carries no tag, the key press is left
    /// unhandled so it can keep routing.
    /// </summary>
    private void GetHelp_Down(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.F1)
        {
            var key = GetTopic(((sender as FrameworkElement)?.DataContext as CategoryVM)?.Content);
            if (string.IsNullOrEmpty(key)) return;
            Log.Information($"Get Key {key}");
            try
            {
                Registry.ShowHelp(key);
                // The event is marked handled only once ShowHelp has returned without throwing.
                e.Handled = true;
            }
            catch (ArgumentNullException argumentNullException)
            {
                // An ArgumentNullException from the help call is shown as an error box with its
                // message instead of escaping the handler.
                ThemedMessageBox.Show(UI.Properties.Resources.UI_Dialog_MessageBox_EmailError, argumentNullException.Message,
                                      icon: MessageBoxImage.Error);
            }
            catch (Exception)
            {
                throw;
            }
        }
    }

    /// <summary>
    /// Turns an empty tag into null, so callers test a single "no topic" value.
    /// </summary>
    private string GetTopic(object? obj)
    {
        var str = XwikiTagAttribute.GetTag(obj);
        return string.IsNullOrEmpty(str) ? null : str;
    }

    private void LG_Group_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Diagnostic only: records whether DataContext is null and the CategoryVM title, if it has
        // one.
        Log.Information($"Binding is null; {DataContext == null} and title is {(DataContext as CategoryVM)?.Title}");
    }
}
