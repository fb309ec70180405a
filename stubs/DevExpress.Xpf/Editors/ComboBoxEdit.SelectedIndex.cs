// Stand-in for the DevExpress WPF ComboBoxEdit (see ComboBoxEdit.cs): the event raised when the selected item changes.
using System.Windows;

namespace DevExpress.Xpf.Editors
{
    public partial class ComboBoxEdit
    {
        public event RoutedEventHandler SelectedIndexChanged;

        protected override void OnEditValueChanged(object oldValue, object newValue)
        {
            base.OnEditValueChanged(oldValue, newValue);
            SelectedIndexChanged?.Invoke(this, new RoutedEventArgs());
        }
    }
}
