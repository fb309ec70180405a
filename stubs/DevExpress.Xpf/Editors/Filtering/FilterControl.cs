// Stand-in for the DevExpress WPF filter editor (FilterControl, FilterColumn), which no registry serves: a
// control that offers the given columns and holds the criteria being edited.
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using DevExpress.Data.Filtering;

namespace DevExpress.Xpf.Editors.Filtering
{
    public class FilterColumn
    {
        public string ColumnCaption { get; set; }
        public string FieldName { get; set; }
        public Type ColumnType { get; set; }
    }

    public class FilterControl : Control
    {
        public IEnumerable<FilterColumn> FilterColumns { get; set; }
        public CriteriaOperator FilterCriteria { get; set; }

        /// <summary>The criteria as edited so far.</summary>
        public CriteriaOperator ActualFilterCriteria
        {
            get { return FilterCriteria; }
        }
    }
}
