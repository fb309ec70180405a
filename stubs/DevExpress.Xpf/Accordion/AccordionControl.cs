// Stand-in for the DevExpress WPF AccordionControl, which no registry serves: a list of items with a selected
// item that raises SelectedItemChanged.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Accordion
{
    public class AccordionSelectedItemChangedEventArgs : RoutedEventArgs
    {
    }

    public delegate void AccordionSelectedItemChangedEventHandler(object sender, AccordionSelectedItemChangedEventArgs e);

    public class AccordionControl : ListBox
    {
        public new event AccordionSelectedItemChangedEventHandler SelectedItemChanged;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            SelectedItemChanged?.Invoke(this, new AccordionSelectedItemChangedEventArgs());
        }
    }
}
