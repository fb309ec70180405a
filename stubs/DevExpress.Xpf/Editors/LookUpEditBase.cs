// Stand-in for the DevExpress WPF lookup editor base (LookUpEditBase, ListItemCollection), which no
// registry serves: a popup editor over a list of items; the value is the chosen item's ValueMember (the
// item itself without one) and the text its DisplayMember.
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace DevExpress.Xpf.Editors
{
    public class ListItemCollection : ObservableCollection<object>
    {
        public void AddRange(object[] items)
        {
            foreach (var item in items)
            {
                Add(item);
            }
        }
    }

    public class LookUpEditBase : PopupBaseEdit
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            nameof(ItemsSource), typeof(object), typeof(LookUpEditBase));

        public object ItemsSource
        {
            get { return GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public ListItemCollection Items { get; } = new ListItemCollection();
        public string DisplayMember { get; set; }
        public string ValueMember { get; set; }
        public bool AllowRejectUnknownValues { get; set; }
        public bool AutoComplete { get; set; }
        public bool? IncrementalFiltering { get; set; }

        /// <summary>ItemsSource when it is set, else Items.</summary>
        public IEnumerable ActualItems
        {
            get { return ItemsSource as IEnumerable ?? Items; }
        }

        public object SelectedItem
        {
            get { return ActualItems.Cast<object>().FirstOrDefault(x => Equals(GetItemValue(x), EditValue)); }
            set { EditValue = value == null ? null : GetItemValue(value); }
        }

        public int SelectedIndex
        {
            get { return ActualItems.Cast<object>().ToList().IndexOf(SelectedItem); }
            set { SelectedItem = ActualItems.Cast<object>().ElementAtOrDefault(value); }
        }

        protected object GetItemValue(object item)
        {
            return string.IsNullOrEmpty(ValueMember) ? item : TypeDescriptor.GetProperties(item)[ValueMember]?.GetValue(item);
        }

        /// <summary>The DisplayMember of the item whose value is the edit value.</summary>
        protected override string GetDisplayText(object editValue, bool applyFormatting)
        {
            var item = ActualItems.Cast<object>().FirstOrDefault(x => Equals(GetItemValue(x), editValue));
            if (item != null && !string.IsNullOrEmpty(DisplayMember))
            {
                return TypeDescriptor.GetProperties(item)[DisplayMember]?.GetValue(item)?.ToString() ?? string.Empty;
            }
            return base.GetDisplayText(editValue, applyFormatting);
        }
    }
}
