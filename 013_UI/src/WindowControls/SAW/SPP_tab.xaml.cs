/*
 * Hosts the list of saw production posts and one detail editor, and carries out the toolbar
 * actions for them. Posts are read as .sppj files from the configured template folder into a
 * static observable collection that every instance of the tab shares. Selecting a post creates the
 * SawProductionPostBuilder the first time and afterwards only rebinds it. An empty selection or an
 * empty folder removes the builder and shows the empty-state panel through ResetView.
 * SawProductionPostAction routes the toolbar requests to the private helpers, and posts with
 * unsaved changes block shutdown.
 */
using Sydevan.CAM.Converter;
using DevExpress.Xpf.Grid;
using Serilog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using UI.Services;
using UI.windows;

namespace UI.WindowControls.SAW
{
    /// <summary>
    /// Saw production post tab wrapper.
    /// </summary>
    public partial class SawProductionPostTab : UserControl
    {
        /// <summary>
        /// Static, so all tab instances share the same list of posts.
        /// </summary>
        public static ObservableCollection<infoFiles.Saw.InfoSawProductionPost> InfoSawProductionPosts { get; set; } =
            new ObservableCollection<infoFiles.Saw.InfoSawProductionPost>();

        /// <summary>
        /// Exists only while a post is selected; ResetView discards it, and the next selection
        /// builds a new one.
        /// </summary>
        private SawProductionPostBuilder builder;

        public SawProductionPostTab()
        {
            InitializeComponent();
            this.OC_ProductionPosts.grid.SelectedItemChanged += Grid_SelectedItemChanged;
        }

        private void Grid_SelectedItemChanged(object sender, SelectedItemChangedEventArgs e)
        {
            if (IsLoaded)
            {
                infoFiles.Saw.InfoSawProductionPost current = GetCurrent();
                // A null selection, for example after the list is cleared, resets the view to the
                // empty state.
                if (current != null)
                {
                    if (builder == null)
                    {
                        builder = new SawProductionPostBuilder(current);
                        this.G_Builder.Children.Add(this.builder);
                        this.EmptyStatePanel.Visibility = Visibility.Collapsed;
                    }
                    else
                        builder.SetCurrent(current);
                }
                else
                    ResetView();
            }
        }


        internal void NewSawProductionPost(infoFiles.NewFileRequestSaw request)
        {
            addNewProductionPost(request.Type);
        }

        internal void SawProductionPostAction(ActionButtons action, object[] data = null)
        {
            switch (action)
            {
                case ActionButtons.Save:
                    var current = GetCurrent();
                    if (current != null)
                    {
                        current.Save();
                        // Reload without the license popup so a save does not repeat the warning;
                        // the saved post stays selected because it is matched by path.
                        loadProductionPosts((current as infoFiles.Saw.InfoSawProductionPost).Name, showPopUp: false);
                    }
                    break;

                // In this tab, saving every post is triggered by SaveAllAs.
                case ActionButtons.SaveAllAs:
                    saveAll();
                    break;

                case ActionButtons.Delete:
                    var currentTemplate = GetCurrent() as infoFiles.Saw.InfoSawProductionPost;
                    if (currentTemplate == null)
                        return;
                    var confirm = LocalizationService.ShowConfirm(
                        "Message_ConfirmDeletePost",
                        "Title_AreYouSure",
                        currentTemplate.Name);
                    // Deletion needs an explicit Yes in the confirmation.
                    if (confirm == MessageBoxResult.Yes)
                        deleteProductionPost();
                    break;

                case ActionButtons.New:
                    if (data != null && data.Length == 2)
                        addNewProductionPost(data[1] as string);
                    else
                        addNewProductionPost();
                    break;

                case ActionButtons.Load:
                    if ((InfoSawProductionPosts?.Any()).GetValueOrDefault() == false)
                        loadProductionPosts();
                    break;

                case ActionButtons.CanShutdown:
                    // canShutdown is false while any post has unsaved changes, and the close is
                    // then cancelled through the passed CancelEventArgs.
                    if (!canShutdown())
                    {
                        if (data == null || data.Length != 1 || !(data[0] is System.ComponentModel.CancelEventArgs))
                            break;
                        (data[0] as System.ComponentModel.CancelEventArgs).Cancel = true;
                    }

                    break;

                case ActionButtons.Refresh:
                    // An optional single item in data is the name to select and must be a string;
                    // popups are shown on this reload.
                    loadProductionPosts((data != null && data.Count() == 1) ? (string)data[0] : null, showPopUp: true);
                    break;
            }
        }

        private infoFiles.Saw.InfoSawProductionPost GetCurrent()
        {
            return OC_ProductionPosts?.SelectedItem as infoFiles.Saw.InfoSawProductionPost;
        }

        private void addNewProductionPost(string type = null)
        {
            // The post limit is one total over all types, not a per-type limit. Without a registry
            // the limit is 0, so no post can be added. Example: a limit of 2 with 2 posts listed
            // shows the warning.
            int licenceMaxAmount = MainWindow.Registry?.GetAmountProductionPostSaw() ?? 0;
            if (licenceMaxAmount <= (InfoSawProductionPosts == null ? 0 : InfoSawProductionPosts.Count))
            {
                LocalizationService.ShowWarning(
                   "Message_MissingLicense_MaxReached",
                   "Title_MissingLicense",
                   licenceMaxAmount, "saw posts", "saw post");
                return;
            }

            // The new post starts from the default post for the type and is saved only after the
            // dialog reports valid input; a successful save reloads the list from disk.
            var newPost = new infoFiles.Saw.InfoSawProductionPost().With(Export.GetDefaultSawPost(type));

            AddNewExportEntity w = new AddNewExportEntity(newPost);
            w.ShowDialog();
            if (w.IsValid)
            {
                if (newPost.Save())
                    loadProductionPosts(newPost.Name);
                else
                    LocalizationService.ShowError(
                    "Error_InvalidFileName",
                    "Title_BadFileName");
            }
        }

        /// <summary>
        /// Rebuilds the list from the *.sppj files in the template folder. If the folder is
        /// missing, the method returns before Clear, so the current list and view stay as they
        /// were.
        /// </summary>
        private void loadProductionPosts(string toSelect = null, bool showPopUp = true)
        {
            var selectedItem = GetCurrent();
            string templateDir = Sydevan.CAM.Common.Entities.Custom.CustomSettings.Settings.TemplateFolder;
            if (!System.IO.Directory.Exists(templateDir))
                return;
            string[] templates = System.IO.Directory.GetFiles(templateDir, "*.sppj");
            InfoSawProductionPosts.Clear();
            // When the folder holds no matching files, the list stays empty and the view resets to
            // the empty state.
            if (templates != null && templates.Any<string>())
            {
                int licenseMaxAmount = MainWindow.Registry?.GetAmountProductionPostSaw() ?? 0;

                foreach (string templatePath in templates)
                {
                    InfoSawProductionPosts.Add(new infoFiles.Saw.InfoSawProductionPost(templatePath));
                    // Every file is listed. Once the count passes the licensed amount, each
                    // further file raises the warning when showPopUp is true. Example: a limit of
                    // 2 and 4 files give 4 posts and 2 warnings.
                    if (InfoSawProductionPosts.Count > licenseMaxAmount)
                    {
                        if (showPopUp)
                            LocalizationService.ShowWarning(
                                 "Message_MissingLicense_MaxReached",
                                 "Title_MissingLicense",
                                 licenseMaxAmount, "saw posts", "saw post");
                    }
                }
                // Selection priority: first the post selected before the reload, matched by path,
                // then toSelect by name, then the first post. As a result, toSelect applies only
                // when nothing was selected beforehand.
                if (selectedItem != null)
                    OC_ProductionPosts.SelectedItem = InfoSawProductionPosts?.FirstOrDefault(x => x.Path?.Equals(selectedItem.Path) ?? false);
                else if (!String.IsNullOrEmpty(toSelect))
                    OC_ProductionPosts.SelectedItem = InfoSawProductionPosts?.FirstOrDefault(x => x.Name.Equals(toSelect));
                else
                    OC_ProductionPosts.SelectedItem = InfoSawProductionPosts?.FirstOrDefault();
            }
            else
                ResetView();
        }

        private bool canShutdown()
        {
            return !(InfoSawProductionPosts?.Any(x => x.IsDirty) ?? false);
        }

        /// <summary>
        /// Saves posts in list order. An exception from one Save stops the rest, is logged, and
        /// makes the method return false.
        /// </summary>
        bool saveAll()
        {
            try
            {
                InfoSawProductionPosts?.ToList()?.ForEach(x => x.Save());
                return true;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error in saw machine saveAll");
                return false;
            }
        }

        /// <summary>
        /// Works on the current selection; removing the post from the shared list also removes it
        /// from the grid.
        /// </summary>
        void deleteProductionPost()
        {
            var selected = GetCurrent();
            if (selected != null)
            {
                selected.Delete();
                InfoSawProductionPosts.Remove(selected);
            }

        }

        private void OpenHelp(object sender, RoutedEventArgs e)
        {
            UiHelper.GetHelp_Down(null, null);
        }

        private void CreateTemplate(object sender, RoutedEventArgs e)
        {
            SawProductionPostAction(ActionButtons.New);
        }

        private void OpenDir(object sender, RoutedEventArgs e)
        {
            MainWindow.ParentWindow.OpenNewTemplateFolder(null, null);
        }

        /// <summary>
        /// Drops the builder so the next selection constructs a fresh one, and shows the
        /// empty-state panel in its place.
        /// </summary>
        private void ResetView()
        {
            if (builder != null)
            {
                this.G_Builder.Children.Remove(this.builder);
                this.builder = null;
            }
            this.EmptyStatePanel.Visibility = Visibility.Visible;
        }
    }
}
