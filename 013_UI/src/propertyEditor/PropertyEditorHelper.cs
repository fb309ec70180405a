using System.Windows;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.PropertyGrid;
using DevExpress.Xpf.Grid;

namespace UI.propertyEditor
{
    /// <summary>
    /// Resolves the object a clicked editor is editing. The editor can be hosted in either a
    /// property grid or a data grid.
    /// </summary>
    internal static class PropertyEditorHelper
    {
        /// <summary>
        /// Returns null for any other DataContext type, and callers then do nothing.
        /// </summary>
        internal static object GetRowInfo(object sender)
        {
            // информация о объекте на котором вызван дропдаун
            // может быть объектом параметра в таблице или непосредственно параметром, 
            // нужно это учесть
            object dtContext = ((dynamic)sender)?.DataContext;
            if (dtContext == null)
                return null;

            object dataObj = null;
            if (dtContext is DevExpress.Xpf.PropertyGrid.RowData data)
            {
                // In a property grid the edited object is the root row's value, not the row
                // itself.
                dataObj = ((EditableDataObject)data.Root).Value;
            }
            else if (dtContext is EditGridCellData cellData)
            {
                // In a data grid the row object holds the setting.
                dataObj = cellData.Row;
            }

            return dataObj;
        }
    }
}
