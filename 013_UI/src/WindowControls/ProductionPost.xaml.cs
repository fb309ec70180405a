/*
 * Lists production posts in a grid and hosts an editor for the selected one, swapping it as the
 * selection changes. ProductionPostAction routes the save, delete, new, load, refresh and
 * shutdown-check requests to the matching private method. Load limits the shared post list to the
 * licensed count, offers label migration and restores a selection. Selecting a row either hands
 * the post to the current builder or replaces the builder with one for that post type. The builder
 * field is shared state: save and delete act on it, and it is null whenever the empty-state panel
 * is visible.
 */
using Sydevan.CAM.CommonExport.Entities.ProductionPosts;
using Sydevan.CAM.CommonExport.Entities.TrueShape;
using Serilog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using UI.customControls;
using UI.infoFiles;
using UI.infoFiles.LabelMigration;
using UI.propertyEditor;
using UI.Services;
using UI.windows;
using UI.windows.LabelMigration;
using UI.WindowControls.CNC.ProductionPost;

namespace UI.WindowControls
{
    /// <summary>
    /// Interaction logic for ProductionPost.xaml
    /// </summary>
    public partial class ProductionPostTab : UserControl
    {
        /// <summary>
        /// Editor hosted in G_Builder for the selected post; null when no post is shown, which
        /// makes Save a no-op.
        /// </summary>
        private ICncPpBuilder builder;

        public InfoGeneralProductionPost SelectedProductionPost => this.OC_ProductionPosts.SelectedItem as InfoGeneralProductionPost;

        public ProductionPostTab()
        {
            InitializeComponent();
            // Placeholder source so the grid has a collection before the first Load action binds
            // it to the shared post list.
            this.OC_ProductionPosts.DataContext = new ObservableCollection<InfoGeneralProductionPost>();
            this.OC_ProductionPosts.grid.SelectedItemChanged += Grid_SelectedItemChanged;
        }

        internal void New(UI.infoFiles.NewFileRequestCnc req)
        {
            // Nesting is the inverse of the PTP flag; unlike the New action, this path can pass
            // the true shape flag and so create a true shape post.
            addNewProductionPost(!req.IsPtp, req.IsWops, req.IsDowel, req.IsImplementation, req.IsTrueShape);
        }

        /// <summary>
        /// Makes the grid bind to the shared list only once, on the first Load action.
        /// </summary>
        private bool isInitialized = false;

        internal void ProductionPostAction(ActionButtons action, object[] parameters = null)
        {
            switch (action)
            {
                case ActionButtons.Save:
                    builder?.GetCurrent()?.Save();
                    break;
                case ActionButtons.Delete:
                    // The selection is checked through the grid, but deleteProductionPost then
                    // deletes the post held by the builder.
                    var toDelete = this.GetCurrent();

                    if (toDelete == null)
                    {
                        LocalizationService.ShowWarning("Message_NoPostSelected", "Dialog_Title_Warning");

                        break;
                    }

                    if (LocalizationService.ShowConfirm("Message_ConfirmDeletePost", "Title_AreYouSure", toDelete.Name) == MessageBoxResult.Yes)
                    {
                        deleteProductionPost();
                    }

                    break;
                case ActionButtons.New:
                    // Parameters are read by position as nullable bools; a null array gives all
                    // nulls, which addNewProductionPost turns into false. The true shape flag is
                    // never passed here, so this path only creates non true shape posts.
                    addNewProductionPost(parameters?[0] as bool?, parameters?[1] as bool?, parameters?[2] as bool?, parameters?[3] as bool?);
                    break;
                case ActionButtons.Load:
                    if (!this.isInitialized)
                    {
                        this.OC_ProductionPosts.DataContext = InfoGeneralProductionPost.GetAll();
                        this.isInitialized = true;
                    }

                    // Posts are reloaded only while no editor is showing, so returning to the tab
                    // keeps the post being edited.
                    if (builder?.GetCurrent() == null)
                    {
                        Load();
                    }

                    break;
                case ActionButtons.Refresh:
                    // A single parameter is taken as the name of the post to select, and the list
                    // is always refreshed from disk.
                    Load(parameters?.Length == 1 ? (string)parameters[0] : null, true);
                    break;
                case ActionButtons.CanShutdown:
                    if (!this.CanShutdown())
                    {
                        // Setting Cancel on the passed event args is how a refused shutdown
                        // reaches the caller.
                        if (parameters?.Length == 1 && parameters[0] is CancelEventArgs)
                        {
                            (parameters[0] as CancelEventArgs).Cancel = true;
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Loads the production posts from the template folder
        /// </summary>
        private void Load(string toSelect = null, bool refresh = false)
        {
            // With no template folder, nothing is loaded and the current selection is left as is.
            if (!Directory.Exists(Sydevan.CAM.Common.Entities.Custom.CustomSettings.Settings.TemplateFolder))
            {
                return;
            }

            if (refresh)
            {
                InfoGeneralProductionPost.Refresh();
            }

            // The licensed post count; without a registry it is zero and the method returns before
            // selecting anything.
            int amount = MainWindow.Registry?.GetAmountProductionPost() ?? 0;

            if (amount == 0)
            {
                return;
            }

            for (int i = 0; i < InfoGeneralProductionPost.AllProductionPosts.Count; i++)
            {
                var posts = InfoGeneralProductionPost.AllProductionPosts[i];

                // Post-decrement keeps the first amount entries, e.g. with amount 2 and three
                // posts, indexes 0 and 1 stay and index 2 is removed.
                if (amount-- > 0)
                {
                    Log.Debug($"Adding {posts.Name} to UI");
                }
                else
                {
                    // Removal changes the shared list itself, so the limit also applies to GetAll
                    // callers; i-- keeps the loop on the element that moved into the freed slot.
                    InfoGeneralProductionPost.AllProductionPosts.RemoveAt(i);
                    i--;

                    // One warning is shown for each removed post.
                    LocalizationService.ShowWarning(
                            "Message_MissingLicense_MaxReached",
                            "Title_MissingLicense",
                            amount,
                            "production posts", "production post");
                    continue;
                }
            }

            if (InfoGeneralProductionPost.AllProductionPosts?.Any() == true)
            {
                // The migration dialog opens only when some non true shape post still has label
                // settings enabled.
                if (InfoGeneralProductionPost.AllProductionPosts.OfType<InfoProductionPost>()?.Any(post => post.ProductionStrategy.Settings.LabelSettings?.Enable ?? false) ?? false)
                {
                    MigrateLabelSettings migrationDialog = new MigrateLabelSettings();
                    migrationDialog.ShowDialog();

                    if (migrationDialog?.Mappings?.Any() == true)
                    {
                        foreach (LabelMigrationMapping mapping in migrationDialog.Mappings)
                        {
                            // With no target machine, labels are turned off on the post; otherwise
                            // they move to the machine's label support, and the machine leaves the
                            // list of machines without labels and is saved.
                            if (mapping.Machine == null)
                            {
                                mapping.FromProductionPost.ProductionStrategy.Settings.LabelSettings.Enable = false;
                            }
                            else
                            {
                                Sydevan.CAM.CommonExport.Entities.LabelMigrator.Migrate(mapping.FromProductionPost.ProductionStrategy, mapping.Machine.machine as Sydevan.CAM.CommonExport.Interfaces.IMachSupportsLabels);
                                ComboBoxDropDown.machinesWithoutLabels.Remove(mapping.Machine);
                                mapping.Machine.Save();
                            }

                            // The post is saved in both cases so its changed label settings
                            // persist.
                            mapping.FromProductionPost.Save();
                        }

                        // After the saves, the machine tab and this tab are refreshed, and Refresh
                        // calls Load again with a reload from disk.
                        MainWindow.ParentWindow.WC_Machine.MachineAction(ActionButtons.Refresh);
                        ProductionPostAction(ActionButtons.Refresh);
                    }
                }

                InfoGeneralProductionPost temp = this.OC_ProductionPosts.SelectedItem as InfoGeneralProductionPost;

                if (temp != null)
                {
                    // The previous selection is matched by Path rather than by reference, so the
                    // same file is selected again in the reloaded list.
                    this.OC_ProductionPosts.SelectedItem = InfoGeneralProductionPost.AllProductionPosts?.FirstOrDefault(x => x.Path?.Equals(temp.Path) ?? false);
                }
                else
                {
                    if (!string.IsNullOrEmpty(toSelect))
                    {
                        this.OC_ProductionPosts.SelectedItem = InfoGeneralProductionPost.AllProductionPosts?.FirstOrDefault(x => x.Name.Equals(toSelect));
                    }
                    else if (InfoGeneralProductionPost.AllProductionPosts?.Any() == true)
                    {
                        // Without a previous selection or name, the post marked default is
                        // preferred, then the first post.
                        var p = InfoGeneralProductionPost.AllProductionPosts?.FirstOrDefault(x => x.IsDefault);
                        this.OC_ProductionPosts.SelectedItem = p ?? InfoGeneralProductionPost.AllProductionPosts?.FirstOrDefault();
                    }
                }
            }
        }

        /// <summary>
        /// Create a new production post with default values to the selected post type
        /// </summary>
        /// <param name="isNesting">Flag to know if it is nesting or not, default = false</param>
        /// <param name="isWops">Flag to know if the post is a wops post or not, default = false</param>
        /// <param name="isDowel">Flag to know if the post is a dowel post or not, default = false</param>
        /// <param name="isManipulation">Flag to know if the post is an implementation post or not, default = false</param>
        /// <param name="isTrueShape">Flag to know if the post is a true shape post or not, default = false</param>
        private void addNewProductionPost(bool? isNesting = false, bool? isWops = false, bool? isDowel = false, bool? isManipulation = false, bool isTrueShape = false)
        {
            int amount = MainWindow.Registry?.GetAmountProductionPost() ?? 0;
            // Blocks creation once the list holds the licensed count, e.g. amount 5 with 5 posts
            // shows the warning; a missing registry gives 0 and always blocks.
            if (amount <= (InfoGeneralProductionPost.GetAll()?.Count ?? 0))
            {
                LocalizationService.ShowWarning(
                        "Message_MissingLicense_MaxReached",
                        "Title_MissingLicense",
                        amount,
                        "production posts", "production post");

                return;
            }

            InfoGeneralProductionPost temp = null;

            if (!isTrueShape)
            {
                // Non true shape posts copy the four flags into PreCalcSettings and start with the
                // name prefix NEST_ or PTP_, chosen by the nesting flag.
                ProductionPost p = new ProductionPost(isNesting.GetValueOrDefault());

                temp = new InfoProductionPost().With(p);
                ((InfoProductionPost)temp).ProductionStrategy.Settings.PreCalcSettings.IsNesting = isNesting.GetValueOrDefault();
                ((InfoProductionPost)temp).ProductionStrategy.Settings.PreCalcSettings.IsWops = isWops.GetValueOrDefault();
                ((InfoProductionPost)temp).ProductionStrategy.Settings.PreCalcSettings.IsDowel = isDowel.GetValueOrDefault();
                ((InfoProductionPost)temp).ProductionStrategy.Settings.PreCalcSettings.IsImplementation = isManipulation.GetValueOrDefault();
                ((InfoProductionPost)temp).ProductionStrategy.Settings.generalSettings.Name = (isNesting.GetValueOrDefault() ? "NEST_" : "PTP_");
            }
            else
            {
                // True shape posts start with the name prefix TRUESHAPE_ and ignore the other
                // flags.
                var p = new ProductionPostTrueShape { Settings = { GeneralSettings = { Name = "TRUESHAPE_" } } };
                temp = new InfoProductionPostTrueShape(p);
            }

            AddNewExportEntity addDialog = new AddNewExportEntity(temp);
            addDialog.ShowDialog();

            // Nothing is initialised or saved when the dialog is not confirmed as valid.
            if (addDialog.IsValid)
            {
                temp?.Init();

                if (temp.Save())
                {
                    // Adding to the shared list and selecting the post fires
                    // Grid_SelectedItemChanged, which builds the editor for it.
                    InfoGeneralProductionPost.GetAll().Add(temp);
                    this.OC_ProductionPosts.SelectedItem = temp;
                }
                else
                {
                    // A failed save leaves the post out of the list.
                    LocalizationService.ShowError("Error_InvalidFileName", "Title_BadFileName");
                }
            }
        }

        /// <summary>
        /// Get and return the selected production post
        /// </summary>
        /// <returns>InfoGeneralProductionPost object</returns>
        internal InfoGeneralProductionPost GetCurrent()
        {
            // Reads the grid selection directly, independent of which post the builder holds.
            return this.OC_ProductionPosts.SelectedItem as InfoGeneralProductionPost;
        }

        /// <summary>
        /// Delete the selected production post
        /// </summary>
        private void deleteProductionPost()
        {
            // Acts on the builder's post, not the grid selection.
            builder.GetCurrent()?.Delete();
        }

        /// <summary>
        /// Checks if the post can exit.
        /// </summary>
        /// <returns>true if the post can exit</returns>
        private bool CanShutdown()
        {
            //Checks if the post is dirty
            InfoGeneralProductionPost temp = this.GetCurrent();

            // Only a selected post with unsaved changes can block shutdown.
            if (temp != null && temp.IsDirty)
            {
                // Yes saves and allows the exit when the save succeeds, No discards the changes and
                // allows it, and Cancel blocks the exit.
                switch (LocalizationService.ShowConfirmWithCancel("Message_ForgotToSave", "Title_ForgotToSave", "production post"))
                {
                    case MessageBoxResult.Yes:
                        if (!temp.Save())
                        {
                            LocalizationService.ShowError("Error_InvalidFileName", "Title_BadFileName");
                            // A failed save keeps the application open so the changes are not
                            // lost.
                            return false;
                        }

                        return true;
                    case MessageBoxResult.No:
                        return true;
                    case MessageBoxResult.Cancel:
                        return false;
                }
            }

            // if post was not dirty OR post should be saved, return true
            return true;
        }

        /// <summary>
        /// Adds an event on the select item to be set.
        /// Sets all the modules to the correct settings properties.
        /// </summary>
        private void Grid_SelectedItemChanged(object sender, DevExpress.Xpf.Grid.SelectedItemChangedEventArgs e)
        {
            InfoGeneralProductionPost selectedPost = this.OC_ProductionPosts.SelectedItem as InfoGeneralProductionPost;

            if (selectedPost == null)
            {
                this.ResetView();
                return;
            }

            // A builder that accepts the new post through TrySet is kept; otherwise it is removed
            // and one for the post type is created and added to G_Builder.
            if (builder?.TrySet(selectedPost) != true)
            {
                this.ResetView();

                if (selectedPost is InfoProductionPost convPost)
                {
                    builder = new CncPPBuilder(convPost);
                }
                else if (selectedPost is InfoProductionPostTrueShape convPostTs)
                {
                    builder = new CncPpTsBuilder(convPostTs);
                }
                else
                {
                    // Post types other than the two handled kinds raise an exception instead of
                    // showing an editor.
                    throw new NotImplementedException($"Production post of type {selectedPost?.GetType().Name} is not supported");
                }

                this.G_Builder.Children.Add(builder as UIElement);
            }

            // Reached only with a builder in place, so the empty-state panel is hidden.
            this.EmptyStatePanel.Visibility = Visibility.Collapsed;
        }

        private void ResetView()
        {
            // The builder is taken out of the visual tree before the field is cleared so no stale
            // editor stays on screen.
            this.G_Builder.Children.Remove(builder as UIElement);
            builder = null;
            this.EmptyStatePanel.Visibility = Visibility.Visible;
        }

        private void OpenHelp(object sender, RoutedEventArgs e)
        {
            UiHelper.GetHelp_Down(null, null);
        }

        private void CreateTemplate(object sender, RoutedEventArgs e)
        {
            // No parameters are passed, so the new post is a non-nesting PTP post.
            this.ProductionPostAction(ActionButtons.New);
        }

        private void OpenDir(object sender, RoutedEventArgs e)
        {
            // Opens the template folder through the main window, the same folder Load reads from.
            MainWindow.ParentWindow.OpenNewTemplateFolder(null, null);
        }
    }
}
