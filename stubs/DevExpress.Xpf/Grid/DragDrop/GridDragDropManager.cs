// Stand-in for the DevExpress WPF grid drag-and-drop behaviour, which no registry serves: a behaviour
// attached to a grid, with the events that ask whether dragged rows may drop and hand them on.
using System.Collections;
using System.Windows;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Grid.DragDrop;

namespace DevExpress.Xpf.Grid.DragDrop
{
    public class GridDragOverEventArgs : RoutedEventArgs
    {
        public GridDragOverEventArgs(IList draggedRows)
        {
            DraggedRows = draggedRows;
        }

        public IList DraggedRows { get; private set; }
        public bool AllowDrop { get; set; }
    }

    public class GridDropEventArgs : RoutedEventArgs
    {
        public GridDropEventArgs(IList draggedRows)
        {
            DraggedRows = draggedRows;
        }

        public IList DraggedRows { get; private set; }
    }
}

namespace DevExpress.Xpf.Grid
{
    public delegate void GridDragOverEventHandler(object sender, GridDragOverEventArgs e);

    public delegate void GridDropEventHandler(object sender, GridDropEventArgs e);

    public class GridDragDropManager : Behavior
    {
        public bool AllowDrag { get; set; }
        public bool AllowDrop { get; set; }

        public event GridDragOverEventHandler DragOver;
        public event GridDropEventHandler Drop;
    }
}
