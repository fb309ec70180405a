/*
 * Hosts a DevExpress grid inside a user control with three bindable properties: the grid content,
 * an extended-edit checkbox and the add-button label. Each registered property's change callback
 * writes into a CLR property, which stores the value, pushes it into a named XAML element and
 * raises PropertyChanged. Add, delete and edit clicks go to UiHelper, but edit goes to an
 * EditClick subscriber instead when one exists. Pressing F1 looks up a help tag, first from the
 * grid's items source and then from DataContext, and opens that topic.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Sydevan.CAM.Utilities.Attributes;
using Serilog;
using Sydevan.CAM.Licensing;
#nullable enable

namespace UI.customControls
{
    /// <summary>
    /// Interaction logic for CustomTreeview.xaml
    /// </summary>
    public partial class CustomTreeview : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        public CustomTreeview()
        {
            // Bindings in the markup created by InitializeComponent resolve against this control's
            // own properties, unless a caller replaces DataContext later.
            this.DataContext = this;
            InitializeComponent();
        }

        /// <summary>
        /// These registered properties are keyed by name; the CLR properties below store their
        /// values in private fields, and a value set on a registered property (a binding) is copied
        /// into its CLR property.
        /// </summary>
        public static readonly DependencyProperty inputGridContentProperty = DependencyProperty.Register("GridContent", typeof(Object), typeof(CustomTreeview), new PropertyMetadata("", (d, e) => ((CustomTreeview)d).GridContent = e.NewValue));
        /// <summary>
        /// Any new value that is not a boolean becomes false, so the string "true", for example,
        /// leaves the checkbox unchecked.
        /// </summary>
        public static readonly DependencyProperty ShowExtendProperty = DependencyProperty.Register("ShowExtendedEdit", typeof(Object), typeof(CustomTreeview), new PropertyMetadata("", (d, e) => ((CustomTreeview)d).ShowExtendedEdit = e.NewValue is bool b && b));
        public static readonly DependencyProperty ButtonTextProperty = DependencyProperty.Register("ButtonText", typeof(Object), typeof(CustomTreeview), new PropertyMetadata("", (d, e) => ((CustomTreeview)d).ButtonText = e.NewValue?.ToString()!));
        /// <summary>
        /// These are second names for the GridContent and ShowExtendedEdit registrations, and each
        /// field holds the same DependencyProperty object as the field it is assigned from.
        /// </summary>
        public static readonly DependencyProperty GridContentProperty = inputGridContentProperty;
        public static readonly DependencyProperty ShowExtendedEditProperty = ShowExtendProperty;

        public bool ShowExtendedEdit
        {
            get => _ShowExtendedEdit;
            set
            {
                CB_ShowExtendedEdit.IsChecked = value;
                _ShowExtendedEdit = value;
                OnPropertyChanged();
            }
        }
        private bool _ShowExtendedEdit { get; set; }

        private string _ButtonText { get; set; } = "Add new row";
        public string ButtonText
        {
            get => _ButtonText;
            set
            {
                _ButtonText = value;
                B_New_Button.Content = value;
                OnPropertyChanged();
            }
        }

        private object? _GridContent { get; set; }
        public object? GridContent
        {
            get => _GridContent;
            set
            {
                _GridContent = value;
                // Reset itemsource otherwise it does not reload grid client area (when creating new entries)
                GC_GridTV.ItemsSource = null;
                // Clearing first makes the grid rebuild even when the same collection instance is
                // assigned again.
                GC_GridTV.ItemsSource = value;
                OnPropertyChanged();
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null!)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }

        #region Button Events

        /// <summary>Add an new entry to a treeview</summary>
        private void AddNewRow_Click(object sender, RoutedEventArgs e)
        {
            UiHelper.AddNewRow_Click(sender, e);
        }

        /// <summary>Delete the selected entry of a treeview</summary>
        private void DeleteRowInView(object sender, RoutedEventArgs e)
        {
            UiHelper.DeleteRowInView(sender, e);
        }


        public event RoutedEventHandler? EditClick;

        /// <summary>
        /// Edit record in UC Grid
        /// </summary>
        private void Edit_row_click(object sender, RoutedEventArgs e)
        {
            // An EditClick subscriber fully replaces the UiHelper default, so the two never both
            // run for one click.
            if (EditClick != null)
                EditClick(sender, e);
            else
                UiHelper.Edit_row_click(sender, e, null);
        }
        #endregion


        #region DataGrid Events

        /// <summary>get rid of the validation popup on Condition</summary>
        private void CellValueChanging(object sender, DevExpress.Xpf.Grid.CellValueChangedEventArgs e)
        {
            // Only the Condition column commits its editor value at once, and other columns keep
            // normal editing.
            if (e.Column.FieldName == "Condition")
            {
                e.Source.PostEditor();
            }
        }
        public void GetHelp_Down(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                // The grid's items source is tried first, and an empty or missing tag there falls
                // back to DataContext; if both lack a tag, topicLocal stays null.
                string? topicLocal = GetTopic((sender as DevExpress.Xpf.Grid.GridControl)?.ItemsSource) ?? GetTopic(DataContext);
                Log.Information("Get Key " + topicLocal);
                try
                {
                    Registry.ShowHelp(topicLocal);
                    // The key is marked handled only when ShowHelp returns normally. An
                    // ArgumentNullException shows an error box built from a resource string and
                    // the exception message, and leaves the key unhandled, while any other
                    // exception propagates unchanged.
                    e.Handled = true;
                }
                catch (ArgumentNullException ex)
                {
                    DevExpress.Xpf.Core.ThemedMessageBox.Show(UI.Properties.Resources.UI_Dialog_MessageBox_EmailError, ex.Message,
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        private string? GetTopic(object? obj)
        {
            string? topic = XwikiTagAttribute.GetTag(obj);
            // Both null and empty tags map to null, so the ?? fallback in GetHelp_Down also
            // applies to empty tags.
            return topic is null || topic == String.Empty ? null : topic;
        }
        #endregion

    }
}
