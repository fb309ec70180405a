/*
 * Editor settings that let grid columns host QueryEdit. The static constructor registers the
 * QueryEdit and QueryEditorSettings pair with DevExpress, and AssignToEditCore copies this
 * object's data source, column, tree, new-value, ellipsis and button options onto each editor. The
 * settings also keep their own ItemsSource, filled from the data source's Items whenever a source
 * is set.
 */
using Sydevan.Data;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Editors.Helpers;
using DevExpress.Xpf.Grid.LookUp;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;

namespace Sydevan.UI
{
    public class QueryEditorSettings : LookUpEditSettings
    {
        private QueryDataSource m_DataSource;

        static QueryEditorSettings()
        {
            // Runs once before the type is first used, so the pair is registered before any
            // settings instance exists.
            EditorSettingsProvider.Default.RegisterUserEditor(typeof(QueryEdit), typeof(QueryEditorSettings), () => new QueryEdit(), () => new QueryEditorSettings());
        }
        public string TreeParentColumn { get; set; }
        public Func<List<string>> QueryGridColumns { get; set; }
        public Func<string> QueryNewValueMember { get; set; }
        public int QueryVersion { get; private set; }
        public bool HasEllipsis { get; set; }

        public MethodInfo EllipsisMethod { get; set; }
        public Func<bool> QueryHasPopupButtons { get; set; }

        public QueryDataSource DataSource
        {
            get => m_DataSource;
            set
            {
                if (m_DataSource != value)
                {
                    if (m_DataSource != null)
                    {
                        m_DataSource.VersionChanged -= DataSource_VersionChanged;
                    }
                    QueryVersion = 0;
                    m_DataSource = value;
                    // Called even with null, which takes the null branch of the handler and clears
                    // ItemsSource.
                    DataSource_VersionChanged(value);
                    if (IsLoaded && m_DataSource != null)
                    {
                        m_DataSource.VersionChanged += DataSource_VersionChanged;
                    }
                }
            }
        }

        private void DataSource_VersionChanged(QueryDataSource obj)
        {
            // A null source always clears the items; otherwise they are reassigned when the query
            // version differs from QueryVersion.
            if (obj == null || QueryVersion != DataSource.Query.Version)
            {
                // Unlike in QueryEdit, the assignment runs synchronously through
                // Dispatcher.Invoke.
                Dispatcher.Invoke(() =>
                {
                    this.ItemsSource = obj?.Items;
                });
            }
        }

        public QueryEditorSettings()
        {
            NullText = "(none)";
            DisplayMember = "Name";
            ValueMember = "Id";
            AllowSpinOnMouseWheel = false;
            QueryGridColumns = () => new List<string>() { "Name" };
            IsTextEditable = false;
            AllowRejectUnknownValues = false;
            AutoPopulateColumns = false;
            AllowNullInput = true;
        }

        protected override void AssignToEditCore(IBaseEdit edit)
        {
            var queryEdit = (QueryEdit)edit;
            // Assigning only on a difference avoids resetting the editor's popup columns and
            // version for the same source.
            if (queryEdit.DataSource != this.DataSource)
            {
                queryEdit.DataSource = this.DataSource;
            }

            queryEdit.QueryGridColumns = this.QueryGridColumns;
            queryEdit.NullValueButtonPlacement = this.NullValueButtonPlacement;
            queryEdit.DisplayMember = base.DisplayMember;
            queryEdit.ImmediatePopup = false;
            queryEdit.AllowSpinOnMouseWheel = false;
            queryEdit.AllowRecreatePopupContent = false;
            queryEdit.TreeParentColumn = this.TreeParentColumn;
            queryEdit.QueryNewValueMember = this.QueryNewValueMember;
            // The navigation button appears when HasEllipsis is set or when an EllipsisMethod is
            // given.
            queryEdit.HasEllipsis = HasEllipsis || EllipsisMethod != null;
            queryEdit.EllipsisMethod = EllipsisMethod;
            queryEdit.AllowNullInput = AllowNullInput;
            queryEdit.QueryHasPopupBottons = this.QueryHasPopupButtons;
        }

    }
}
