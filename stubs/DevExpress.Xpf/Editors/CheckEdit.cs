// Stand-in for the DevExpress WPF CheckEdit, which no registry serves: a plain WPF check box that
// raises EditValueChanged when it is checked or unchecked.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors
{
    public class CheckEdit : CheckBox
    {
        public event EditValueChangedEventHandler EditValueChanged;

        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            EditValueChanged?.Invoke(this, new EditValueChangedEventArgs(false, true));
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            EditValueChanged?.Invoke(this, new EditValueChangedEventArgs(true, false));
        }
    }
}
