// Stand-in for the DevExpress WPF grid lookup editor (LookUpEdit, LookUpEditSettings and its popup
// styles), which no registry serves: a popup editor whose popup holds a grid over ItemsSource; the value
// is the chosen row's ValueMember and the text its DisplayMember.
using System.Collections;
using System.ComponentModel;
using System.Linq;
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

    public class LookUpEdit : PopupBaseEdit
    {
        public IEnumerable ItemsSource { get; set; }
        public string DisplayMember { get; set; }
        public string ValueMember { get; set; }
        public bool AutoPopulateColumns { get; set; } = true;
        public bool AllowRejectUnknownValues { get; set; }
        public bool AutoComplete { get; set; }
        public bool? IncrementalFiltering { get; set; }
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
                EditValue = string.IsNullOrEmpty(ValueMember) ? row : TypeDescriptor.GetProperties(row)[ValueMember]?.GetValue(row);
            }
        }

        /// <summary>The DisplayMember of the item whose ValueMember holds the value.</summary>
        protected override string GetDisplayText(object editValue, bool applyFormatting)
        {
            var item = ItemsSource?.Cast<object>().FirstOrDefault(x => Equals(string.IsNullOrEmpty(ValueMember) ? x : TypeDescriptor.GetProperties(x)[ValueMember]?.GetValue(x), editValue));
            if (item != null && !string.IsNullOrEmpty(DisplayMember))
            {
                return TypeDescriptor.GetProperties(item)[DisplayMember]?.GetValue(item)?.ToString() ?? string.Empty;
            }
            return base.GetDisplayText(editValue, applyFormatting);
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
