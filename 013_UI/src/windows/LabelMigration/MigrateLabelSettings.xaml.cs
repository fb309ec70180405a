/*
 * Shows a warning, then lists each production post whose label settings are enabled as a row for
 * the user to map to a machine. If no post qualifies, the window closes itself at once. Closing is
 * gated by a flag, so only CloseWindow, called from the constructor or from Accept, can close the
 * window.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

using System.Windows;

using UI.infoFiles.LabelMigration;
using UI.Services;

using static UI.MainWindow;

namespace UI.windows.LabelMigration;

/// <summary>
/// Interaction logic for MigrateLabelSettings.xaml
/// </summary>
public partial class MigrateLabelSettings : Window
{
    /// <summary>
    /// One row per qualifying post. Only FromProductionPost is set here, so a null Machine means
    /// the row is still unassigned.
    /// </summary>
    internal ObservableCollection<LabelMigrationMapping> Mappings { get; set; } = [];
    public MigrateLabelSettings()
    {
        _ = MainWindow.Localization.TryGetString("UI_windows_LabelMigration_MigrateLabelSettings_title", out var title);
        _ = MainWindow.Localization.TryGetString("UI_windows_LabelMigration_MigrateLabelSettings_message", out var windowMessage);

        // The warning appears before InitializeComponent, so the user sees it before the window's
        // content exists.
        LocalizationService.ShowWarning(windowMessage, title);

        InitializeComponent();

        InfoGeneralProductionPost.GetAll()
            ?.OfType<InfoProductionPost>()
            .Where(x => x.ProductionStrategy.Settings.LabelSettings?.Enable is true)
            .ToList()
            .ForEach(x => this.Mappings.Add(new() { FromProductionPost = x }));

        // With no enabled posts there is nothing to migrate, so the grid is never bound and the
        // window closes.
        if (this.Mappings?.Any() is true)
            this.GC_posts.ItemsSource = this.Mappings;
        else
            this.CloseWindow();
    }

    private void Accept_Click(object sender, RoutedEventArgs e)
    {
        // Unassigned rows only prompt for confirmation. For example, three null machines show "3 "
        // followed by the localized message, and Cancel keeps the window open.
        if (this.Mappings?.Any(x => x.Machine is null) is true)
        {
            string title;
            string windowMessage;

            // Only the title falls back to fixed text when its key is missing.
            title = MainWindow.Localization.TryGetString("UI_windows_LabelMigration_MigrateLabelSettings_Accept_title", out string? transTitle) ? transTitle : "Migrate label settings";
            _ = MainWindow.Localization.TryGetString("UI_windows_LabelMigration_MigrateLabelSettings_Accept_message", out windowMessage);

            var result = LocalizationService.ShowOkCancel($"{this.Mappings.Where(x => x.Machine is null).Count()} {windowMessage}", title);
            if (result is MessageBoxResult.Cancel)
                return;
        }

        this.CloseWindow();
    }

    private bool _allowClose = false;
    /// <summary>
    /// Every close request, including the title-bar button, is cancelled until _allowClose is set.
    /// </summary>
    private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
    {
        if (!_allowClose)
        {
            e.Cancel = true;
            return;
        }
    }

    /// <summary>
    /// The flag is set first so that OnClosing lets this Close go through.
    /// </summary>
    private void CloseWindow()
    {
        this._allowClose = true;
        this.Close();
    }
}
