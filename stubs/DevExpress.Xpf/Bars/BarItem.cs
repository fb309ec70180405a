// Stand-in for the DevExpress WPF bar items (BarItem and its button, check, edit, sub-menu, static and
// separator kinds), which no registry serves: plain content elements that hold their caption, glyph and
// placement and raise ItemClick when clicked.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;

namespace DevExpress.Xpf.Bars
{
    public enum BarItemDisplayMode
    {
        Default,
        Content,
        ContentAndGlyph
    }

    public enum BarItemAlignment
    {
        Default,
        Near,
        Far
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class ItemClickEventArgs : RoutedEventArgs
    {
    }

    public partial class BarItem : FrameworkContentElement
    {
        public object Content { get; set; }
        public ImageSource Glyph { get; set; }
        public BarItemDisplayMode BarItemDisplayMode { get; set; }
        public BarItemAlignment Alignment { get; set; }
        public bool IsVisible { get; set; } = true;

        public event ItemClickEventHandler ItemClick;

        /// <summary>Clicks the item as the user would: nothing happens while it is disabled.</summary>
        public void PerformClick()
        {
            if (IsEnabled)
            {
                OnItemClick();
            }
        }

        protected virtual void OnItemClick()
        {
            ItemClick?.Invoke(this, new ItemClickEventArgs());
        }
    }

    public class BarButtonItem : BarItem
    {
    }

    public class BarCheckItem : BarItem
    {
        public bool? IsChecked { get; set; }

        protected override void OnItemClick()
        {
            IsChecked = IsChecked != true;
            base.OnItemClick();
        }
    }

    public class BarStaticItem : BarItem
    {
    }

    public class BarItemSeparator : BarItem
    {
    }

    public partial class BarSubItem : BarItem
    {
        public ObservableCollection<BarItem> Items { get; } = new ObservableCollection<BarItem>();
    }

    public class BarEditItem : BarItem
    {
        object editValue;

        public BaseEditSettings EditSettings { get; set; }

        public object EditValue
        {
            get { return editValue; }
            set
            {
                var old = editValue;
                editValue = value;
                if (!Equals(old, value))
                {
                    EditValueChanged?.Invoke(this, new EditValueChangedEventArgs(old, value));
                }
            }
        }

        public event EditValueChangedEventHandler EditValueChanged;
    }
}
