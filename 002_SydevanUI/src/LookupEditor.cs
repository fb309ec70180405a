/*
 * Lookup editor that stores an integer Id and shows a Name. The text for a bound value comes from
 * the LookupAttribute on the bound source property. On the first popup opening, the grid is
 * fetched, stripped of headers, group panel and indicator, given a Name column if it has none, and
 * kept in a field. Each later opening rebinds its rows to DataContext. Accepting the popup copies
 * the focused row's Id into EditValue.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.LookUp;
using Sydevan.Data.Business;
using Sydevan.Data;
using Sydevan.Data.Metadata;

namespace Sydevan.UI
{
    public class LookupEditor : LookUpEdit
    {
        private GridControl grid;
        public LookupEditor()
        {
            ValueMember = "Id";
            DisplayMember = "Name";
            AllowRecreatePopupContent = false;
            AllowRejectUnknownValues = false;

            // Starting items only; the popup grid takes its rows from DataContext instead.
            ItemsSource = LookupAttribute.CustomItem;
        }

        protected override string GetDisplayText(object editValue, bool applyFormatting)
        {
            // Non-int values, including null, give NullText. For example, editValue 5 with a
            // resolved source asks that property's LookupAttribute for the text of 5.
            var v = editValue as int?;
            var be = GetBindingExpression(LookUpEdit.EditValueProperty);
            if (v.HasValue && be != null)
            {
                if (be.ResolvedSource() != null)
                    return be.ResolvedSource().GetRules().GetProperty(be.ResolvedSourcePropertyName()).GetCustomAttr<LookupAttribute>().GetDisplayText(v);
                else
                    return "DisplayText: {" + editValue + "}";                
            }
            else
                return NullText;
        }
        protected override void AcceptPopupValue()
        {            
            if (grid != null)
                EditValue = grid.GetFocusedRowCellValue("Id");
            base.AcceptPopupValue();            
        }        
        protected override void OnPopupOpened()
        {
            if (grid == null)
            {
                grid = this.GetGridControl();
                var view = grid.View as TableView;
                view.ShowColumnHeaders = false;
                view.AutoWidth = true;
                grid.View = view;
                
                view.ShowGroupPanel = false;
                view.ShowIndicator = false;                
                view.VerticalScrollbarVisibility = ScrollBarVisibility.Auto;
                if (grid.Columns.Count == 0)
                    grid.Columns.Add(new GridColumn() { FieldName = "Name", AllowEditing = DevExpress.Utils.DefaultBoolean.False, ReadOnly = true });                
            }
            grid.ItemsSource = DataContext;
        }
    }
}
