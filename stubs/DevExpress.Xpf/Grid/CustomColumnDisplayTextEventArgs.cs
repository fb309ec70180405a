// Stand-in for the DevExpress WPF grid (see GridControl.cs): the event that lets a handler replace the text a cell
// shows for its value.
using System.Windows;

namespace DevExpress.Xpf.Grid
{
    public class CustomColumnDisplayTextEventArgs : RoutedEventArgs
    {
        public CustomColumnDisplayTextEventArgs(ColumnBase column, object value, string displayText)
        {
            Column = column;
            Value = value;
            DisplayText = displayText;
        }

        public ColumnBase Column { get; }
        public object Value { get; }
        public string DisplayText { get; set; }
    }

    public delegate void CustomColumnDisplayTextEventHandler(object sender, CustomColumnDisplayTextEventArgs e);
}
