// Stand-in for the DevExpress WPF grid drag-and-drop behaviour, which no registry serves: a behaviour
// attached to a grid that asks DragOver whether the dragged rows may drop and raises Drop with them.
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

        /// <summary>Drops the rows if dropping is allowed and DragOver lets them; tells whether they dropped.</summary>
        public bool DropRows(IList rows)
        {
            if (!AllowDrop)
            {
                return false;
            }
            var over = new GridDragOverEventArgs(rows) { AllowDrop = true };
            DragOver?.Invoke(this, over);
            if (!over.AllowDrop)
            {
                return false;
            }
            Drop?.Invoke(this, new GridDropEventArgs(rows));
            return true;
        }
    }
}
