/*
 * Modal formula editor over an object's properties, built on the DevExpress expression editor. The
 * constructor fills an editor context with columns from a shared, cached provider, an optional
 * extra column and the user-defined constants, then shows the starting expression. Finish commits
 * the editor and returns its text in CurrentFormula. Any other way of closing leaves Cancelled
 * true. The static providers and their caches are shared by every instance, so ClearCaches affects
 * all later editors.
 */
using Sydevan.CAM.Common.Entities.Custom;
using Sydevan.CAM.Expressions.Engines.Devexpress;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.ExpressionEditor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace UI.windows
{
    public partial class ExpressionEditor : ThemedWindow
    {
        /// <summary>
        /// Both providers are built once per process from the main window's resource manager. The
        /// column provider takes the description provider, so these initializers must keep this
        /// textual order or it would receive null.
        /// </summary>
        private static readonly PropertyDescriptionProvider _descriptionProvider = new(MainWindow.res_man);
        private static readonly ColumnInfoProvider _columnInfoProvider = new(_descriptionProvider);
        public static ColumnInfoProvider ColumnProvider
        {
            get
            {
                return _columnInfoProvider;
            }
        }

        public static List<DevExpress.Data.Controls.ExpressionEditor.ColumnInfo> GetColumnInfos(object obj, int level = 1, string prefix = null)
        {
            return _columnInfoProvider.GetColumnInfos(obj, level, prefix);
        }
        /// <summary>
        /// Clears the description cache as well as the column cache, so neither keeps stale
        /// entries.
        /// </summary>
        public static void ClearCaches()
        {
            _descriptionProvider.ClearCache();
            _columnInfoProvider.ClearCache();
        }

        public string CurrentFormula { get; set; } = null;
        /// <summary>
        /// Defaults to true so that closing the window any way other than Finish reads as
        /// cancelled.
        /// </summary>
        public bool Cancelled { get; set; } = true;

        /// <summary>
        /// Prepares an expression editor.
        /// </summary>
        /// <param name="extraColumn">If there is an extra property that the object; designated by its type needs to support, then it can be passed using a column info.</param>
        public ExpressionEditor(object obj, string currentExpression = null, DevExpress.Data.Controls.ExpressionEditor.ColumnInfo extraColumn = null, int level = 1)
        {
            InitializeComponent();
            var instance = DevexpressEngine.DefaultInstance;


            ExpressionEditorContext context = ExpressionEditorContextHelper.GetContext(false, true, false, null);

            SetupEditorColumns(context, obj, extraColumn, level);

            editor.Context = context;
            editor.EditValue = currentExpression;

            CurrentFormula = currentExpression;
        }

        private void SetupEditorColumns(ExpressionEditorContext context, object obj, DevExpress.Data.Controls.ExpressionEditor.ColumnInfo extraColumn, int level)
        {
            List<DevExpress.Data.Controls.ExpressionEditor.ColumnInfo> list = _columnInfoProvider.GetColumnInfos(obj, level);
            // Object columns are added first, then the extra column, then the constants, in that
            // order in the context's column list.
            if (list != null && list.Any())
            {
                context.Columns.AddRange(list);
            }

            if (extraColumn != null)
            {
                context.Columns.Add(extraColumn);
            }

            AddUserDefinedConstants(context);
        }

        private void AddUserDefinedConstants(ExpressionEditorContext context)
        {
            if (CustomSettings.Settings.ConstantDefinition?.Any() ?? false)
            {
                // Constants with empty names are skipped. Each description is the comment, a line
                // break and then the value.
                IEnumerable<DevExpress.Data.Controls.ExpressionEditor.ColumnInfo> constColumnInfo = CustomSettings.
                    Settings.ConstantDefinition.Where(x => !string.IsNullOrEmpty(x.Name))
                    .Select(x => new DevExpress.Data.Controls.ExpressionEditor.ColumnInfo()
                {
                    Category = "User defined",
                    Description = $"{x.Comment}\n\r{x.Value}",
                    Type = x.Type,
                    Name = x.Name
                });

                context.Columns.AddRange(constColumnInfo);
            }
        }

        private void Finish_Click(object sender, RoutedEventArgs e)
        {
            // The editor's save command runs before EditValue is read.
            editor.SaveCommand.Execute(null);
            CurrentFormula = editor.EditValue;
            Cancelled = false;
            Close();
        }

        private void cancel_click(object sender, RoutedEventArgs e)
        {
            // Cancel clears the formula, so callers get null rather than the starting expression.
            CurrentFormula = null;
            Cancelled = true;
            Close();
        }
    }
}
