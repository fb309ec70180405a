/*
 * Wraps a DevExpress GridControl as a reusable user control, and content arriving through the
 * DataContext becomes the grid's ItemsSource. Row add, delete, edit and duplicate buttons delegate
 * to UiHelper unless a host subscribes to EditClick or DuplicateClick. Selection and cell changes
 * are forwarded as events plus a SelectedObject change notification. Column layouts are saved per
 * element type as XML files under the user's application-data folder. They are restored whenever
 * the items source changes after the grid has loaded, or on load itself.
 */
using Sydevan.CAM.CommonExport.Interfaces;
using DevExpress.Xpf.Grid;
using Serilog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace UI.customControls
{
    public partial class CustomGrid : UserControl, INotifyPropertyChanged
    {
        public static readonly DependencyProperty inputGridContentProperty =
            DependencyProperty.Register("GridContent", typeof(object), typeof(CustomGrid), new PropertyMetadata(null));

        public static readonly DependencyProperty ShowExtendProperty =
           DependencyProperty.Register("ShowExtendedEdit", typeof(bool), typeof(CustomGrid), new PropertyMetadata(false));

        public static readonly DependencyProperty ButtonTextProperty =
           DependencyProperty.Register("ButtonText", typeof(string), typeof(CustomGrid), new PropertyMetadata("Add new row"));

        public bool ShowExtendedEdit
        {
            get { return (bool)GetValue(ShowExtendProperty); }
            set { SetValue(ShowExtendProperty, value); }
        }

        public string ButtonText
        {
            // A null stored value falls back to the default caption.
            get { return ((string)GetValue(ButtonTextProperty))?.ToString() ?? "Add new row"; }
            set { SetValue(ButtonTextProperty, value); }
        }

        /// <summary>
        /// Taken from the parent element's DataContext when this control's DataContext changes, and
        /// passed to the default edit handler.
        /// </summary>
        public object Dependent { get; set; }

        public event RoutedEventHandler EditClick;
        public event RoutedEventHandler DuplicateClick;

        public object GridContent
        {
            get { return GetValue(inputGridContentProperty); }
            set
            {
                // Clearing ItemsSource before reassigning makes the grid rebind even when the same
                // instance is set again. Bindings that target the dependency property directly go
                // through SetValue and do not run this setter.
                SetValue(inputGridContentProperty, value);
                GC_Grid.ItemsSource = null;
                GC_Grid.ItemsSource = value;
                OnPropertyChanged();
            }
        }

        public event RoutedEventHandler SelectionChanged;
        public event RoutedEventHandler ValueChanged;
        public object SelectedObject
        {
            get
            {
                return GC_Grid.SelectedItem;
            }
        }

        public CustomGrid()
        {
            InitializeComponent();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private void AddNewRow_Click(object sender, RoutedEventArgs e) => UiHelper.AddNewRow_Click(sender, e);
        private void DeleteRowInView(object sender, RoutedEventArgs e) => UiHelper.DeleteRowInView(sender, e);

        /// <summary>
        /// A subscriber to EditClick replaces the default UiHelper edit entirely.
        /// </summary>
        private void Edit_row_click(object sender, RoutedEventArgs e)
        {
            if (EditClick != null)
            {
                EditClick(sender, e);
            }
            else
            {
                UiHelper.Edit_row_click(sender, e, Dependent);
            }
        }

        private void Duplicate_row_click(object sender, RoutedEventArgs e)
        {
            if (DuplicateClick != null)
            {
                DuplicateClick(sender, e);
            }
            else
            {
                // The focused row is redrawn after the default duplicate handler runs.
                UiHelper.Duplicate_row_click(sender, e);
                GC_Grid.RefreshRow(TV_content.FocusedRowHandle);
            }
        }

        private void CellValueChanging(object sender, CellValueChangedEventArgs e)
        {
            // Posting the editor commits a Condition cell value while it is still being edited,
            // instead of waiting for the editor to close.
            if (e.Column.FieldName == "Condition")
            {
                e.Source.PostEditor();
            }
        }

        public void GetHelp_Down(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                UiHelper.RunHelp(GC_Grid);
            }
        }

        private void TV_content_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The layout is written to a memory stream, rewound, then copied into the file, which
        /// File.Create overwrites if it exists. Without a file name nothing is saved; errors are
        /// logged and not rethrown.
        /// </summary>
        private void SaveLayoutClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var fileName = getFileName();
                if (string.IsNullOrEmpty(fileName))
                {
                    return;
                }
                var path = Path.Combine(getLayoutFolder(), fileName);
                Directory.CreateDirectory(getLayoutFolder());
                using (var fileStream = File.Create(path))
                {
                    using (Stream stream = new MemoryStream())
                    {
                        GC_Grid.SaveLayoutToStream(stream);
                        stream.Seek(0, SeekOrigin.Begin);
                        stream.CopyTo(fileStream);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error when saving the layout to a file");
            }
        }

        string getLayoutFolder()
        {
            return (Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SYDEVAN", "CAM", "layouts", "Grid"));
        }
        /// <summary>
        /// The name comes from the first generic argument of the ItemsSource type, or else of its
        /// base type; for example, an ItemsSource of List&lt;Tool&gt; gives Tool.xml. Only sources
        /// assignable to IEnumerable&lt;object&gt; qualify, so collections of value types yield
        /// null.
        /// </summary>
        string? getFileName()
        {
            if (GC_Grid.ItemsSource is IEnumerable<object>)
            {
                var name = (GC_Grid.ItemsSource?.GetType().GetGenericArguments()?.FirstOrDefault()?.Name
                    ?? GC_Grid.ItemsSource?.GetType()?.BaseType?.GetGenericArguments()?.FirstOrDefault()?.Name);
                if (string.IsNullOrEmpty(name))
                {
                    return null;
                }
                return name + ".xml";
            }

            return null;
        }

        private void GC_Grid_ItemsSourceChanged(object sender, ItemsSourceChangedEventArgs e)
        {
            // Nothing happens before the grid is loaded; GC_Grid_Loaded repeats the call once it
            // is. Sources without a usable name get best-fit columns instead, and a missing file
            // leaves the current layout.
            if (GC_Grid.IsLoaded)
            {
                var fileName = getFileName();
                if (string.IsNullOrEmpty(fileName))
                {
                    TV_content.BestFitColumns();
                    return;
                }
                var path = Path.Combine(getLayoutFolder(), fileName);
                if (File.Exists(path))
                {
                    GC_Grid.RestoreLayoutFromXml(path);
                }
            }
        }

        private void GC_Grid_Loaded(object sender, RoutedEventArgs e)
        {
            // Null arguments are fine because the handler never reads them.
            GC_Grid_ItemsSourceChanged(null, null);
        }

        private void window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A null DataContext leaves the previous content and Dependent in place.
            if (DataContext != null)
            {
                GridContent = DataContext;
                if (Parent is FrameworkElement Base)
                {
                    Dependent = Base.DataContext;
                }
            }
        }

        private void GC_Grid_SelectedItemChanged(object sender, SelectedItemChangedEventArgs e)
        {
            SelectionChanged?.Invoke(sender, e);
            // SelectedObject is read live from the grid, so its change has to be announced by
            // hand.
            OnPropertyChanged(nameof(SelectedObject));
        }

        private void GC_Grid_ValueChanged(object sender, CellValueChangedEventArgs e)
        {
            ValueChanged?.Invoke(sender, e);
            OnPropertyChanged(nameof(SelectedObject));
        }
    }
}
