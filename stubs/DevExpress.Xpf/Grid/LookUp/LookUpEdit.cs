// Stand-in for the DevExpress WPF grid lookup editor (LookUpEdit, LookUpEditSettings and its popup
// styles), which no registry serves: a lookup editor whose popup holds a grid; the grid's current row is
// the item chosen.
using System.Windows;
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;

namespace DevExpress.Xpf.Grid.LookUp
{
    public class BaseEditStyleSettings
    {
    }

    public class SearchLookUpEditStyleSettings : BaseEditStyleSettings
    {
    }

    public class MultiSelectLookUpEditStyleSettings : BaseEditStyleSettings
    {
    }

    public class LookUpEdit : LookUpEditBase
    {
        public bool AutoPopulateColumns { get; set; } = true;
        public CriteriaOperator FilterCriteria { get; set; }
        public BaseEditStyleSettings StyleSettings { get; set; }

        /// <summary>The grid in the popup, once the popup content exists.</summary>
        public GridControl GetGridControl()
        {
            return (GridControl)LayoutHelper.FindElement(Popup.PopupContent as FrameworkElement, x => x is GridControl);
        }

        /// <summary>The value of the row chosen in the popup grid becomes the edit value.</summary>
        protected override void AcceptPopupValue()
        {
            var row = GetGridControl()?.CurrentItem;
            if (row != null)
            {
                SelectedItem = row;
            }
        }
    }

    public class LookUpEditSettings : LookUpEditSettingsBase
    {
        public bool AutoPopulateColumns { get; set; } = true;

        protected override void AssignToEditCore(IBaseEdit edit)
        {
            base.AssignToEditCore(edit);
            if (edit is LookUpEdit editor)
            {
                editor.ItemsSource = ItemsSource;
                editor.DisplayMember = DisplayMember;
                editor.ValueMember = ValueMember;
                editor.ImmediatePopup = ImmediatePopup;
                editor.AllowRejectUnknownValues = AllowRejectUnknownValues;
                editor.AutoPopulateColumns = AutoPopulateColumns;
            }
        }
    }
}
