/*
 * Opens a modal dialog for editing the string held by a DevExpress ButtonEdit and, on OK, writes
 * the edited text back into that edit. Edit first works out a column list for the expression
 * editor. It takes it from the edit's Tag, or failing that from methods found by reflection on the
 * binding source. It then hosts the editors in DocumentPanels inside one DocumentGroup and
 * pre-activates a panel from the current text. The panel that is active when the dialog closes
 * with OK decides which editor supplies the new value. Otherwise EditValue is left as it was and
 * Edit returns false.
 */
using Sydevan.Asms2.Localization;
using Sydevan.Data;
using Sydevan.Data.Metadata;
using Sydevan.UI.Expressions;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.ExpressionEditor;
using DevExpress.Xpf.Editors.Filtering;
using ICSharpCode.AvalonEdit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Sydevan.UI.Modal
{
    /// <summary>
    /// The constructor is private, so dialogs are only built and shown through Edit.
    /// </summary>
    public class AdvancedExpressionEditor : Dialog
    {
        /// <summary>
        /// Every branch of the column lookup in Edit assigns this field. Both the Loaded handler
        /// and the OK path read it, so a new branch must set it too.
        /// </summary>
        ExpressionEditorControl dxeditor;
        /// <summary>
        /// The root of the dock layout; panels are added to it in Edit, and their order of addition
        /// is their tab order.
        /// </summary>
        DocumentGroup documentGroup;

        AdvancedExpressionEditor() : base()
        {
            SizeToContent = SizeToContent.Width;
        }

        /// <summary>
        /// Returns true only when the user confirmed and a new value was written to edit.EditValue.
        /// </summary>
        public static bool Edit(ButtonEdit edit, bool allowJS = true, bool allowFiter = false)
        {
            allowJS = false;
            allowFiter = false;

            // The text is captured once before any editor exists; it seeds filter parsing and the
            // JavaScript detection used to pre-select a panel.
            var txt = edit.EditValue as string;
            var editor = new AdvancedExpressionEditor();

            // The group is assigned to the field inside the initializer so later code can add
            // panels to the same instance that sits in the layout tree.
            editor.grid.Children.Add(new DockLayoutManager()
            {
                LayoutRoot = new LayoutGroup
                {
                    Items =
                    {
                        (editor.documentGroup = new DocumentGroup())
                    }
                }
            });

            var panelStandard = new DocumentPanel()
            {
                AllowActivate = true,
                AllowClose = false,
                AllowFloat = false,
                Caption = "Standard"
            };

            var panelJavaScript = new DocumentPanel()
            {
                AllowActivate = true,
                AllowClose = false,
                AllowFloat = false,
                Caption = "JavaScript"
            };

            DocumentPanel panelFilter = null;

            if (allowFiter)
                panelFilter = new DocumentPanel()
                {
                    AllowActivate = true,
                    AllowClose = false,
                    AllowFloat = false,
                    Caption = "Filter"
                };

            // An IDataColumnInfo Tag is taken as-is. It still falls into the binding lookup below,
            // which replaces it when the source has a matching method.
            IDataColumnInfo filterColumns = edit.Tag as IDataColumnInfo;

            if (edit.Tag is IEnumerable<string>)
                filterColumns = DataPropertyInfo.GetProperties((IEnumerable<string>)edit.Tag);
            else if (edit.Tag is Dictionary<string, Type>)
                filterColumns = DataPropertyInfo.GetProperties((Dictionary<string, Type>)edit.Tag);
            else if (edit.Tag is Type)
                throw new NotImplementedException();
            else
            {
                // Uses the bound property's PropertyMetadataAttribute.GetDefinedPropertiesMethod,
                // or GetDefinedProperties by default, as a method name on the resolved source.
                // With path Order.Formula the source is the Order object and the property is
                // Formula.
                var be = edit.GetBindingExpression(BaseEdit.EditValueProperty);

                if (be != null)
                {
                    var source = be.ResolvedSource();

                    if (be.ResolvedSource() != null)
                    {
                        var propDef = source.GetType().GetProperty(be.ResolvedSourcePropertyName()).GetCustomAttr<PropertyMetadataAttribute>();

                        var methodInfo = source.GetType().GetMethod(propDef?.GetDefinedPropertiesMethod ?? "GetDefinedProperties");

                        // Only a parameterless method is invoked, because it is called with an
                        // empty argument array.
                        if (methodInfo != null && methodInfo.GetParameters().Length == 0)
                        {
                            filterColumns = DataPropertyInfo.GetProperties((IEnumerable<string>)methodInfo.Invoke(be.ResolvedSource(), new object[] { }));
                        }
                    }
                }
            }

            // Second fallback: a source exposing GetContextProperties is given the bound
            // PropertyInfo and returns PropertyInfos, which become the columns.
            if(filterColumns != null)
            {
                panelStandard.Content = editor.dxeditor = new ExpressionEditorControl(filterColumns)
                {
                    VerticalAlignment = VerticalAlignment.Stretch,
                };
            } 
            else
            {
                var be = edit.GetBindingExpression(BaseEdit.EditValueProperty);
                if(be != null && be.ResolvedSource() != null && be.ResolvedSource().GetType().GetMethod("GetContextProperties") != null)
                {
                    var p = be.ResolvedSource().GetType().GetProperty(be.ResolvedSourcePropertyName());

                    filterColumns = DataPropertyInfo.GetProperties((IEnumerable<System.Reflection.PropertyInfo>)be.ResolvedSource().GetType().GetMethod("GetContextProperties").Invoke(be.ResolvedSource(), new object[] { p }));

                    panelStandard.Content = editor.dxeditor = new ExpressionEditorControl(filterColumns)
                    {
                        VerticalAlignment = VerticalAlignment.Stretch,
                    };
                }
                else
                {
                    // With no column source found, the standard editor starts without any columns.
                    panelStandard.Content = editor.dxeditor = new ExpressionEditorControl()
                    {
                        VerticalAlignment = VerticalAlignment.Stretch,
                    };
                }
            }

            editor.documentGroup.Items.Add(panelStandard);

            // The JavaScript panel uses an AvalonEdit TextEditor, with highlighting looked up by
            // the name JavaScript, seeded with the current value.
            panelJavaScript.Content = new TextEditor()
            {
                SyntaxHighlighting = new ICSharpCode.AvalonEdit.Highlighting.HighlightingDefinitionTypeConverter().ConvertFromString("JavaScript") as ICSharpCode.AvalonEdit.Highlighting.IHighlightingDefinition,
                Text = edit.EditValue as string
            };

            FilterControl filterControl = null;

            if (allowFiter)
            {
                // Text that does not parse as criteria leaves filter null, so the FilterControl
                // starts empty instead of failing.
                CriteriaOperator filter = null;
                try
                {
                    filter = CriteriaOperator.Parse(txt);
                } catch {}

                panelFilter.Content = filterControl = new FilterControl()
                {
                    FilterColumns = filterColumns == null ? null : filterColumns.Columns.Select(x => new FilterColumn()
                    {
                        ColumnCaption = x.Caption,
                        FieldName = x.FieldName,
                        ColumnType = x.FieldType
                    }),
                    FilterCriteria = filter
                };

                if (allowJS)
                    editor.documentGroup.Items.Add(panelJavaScript);
            }

            if(panelFilter != null)
                editor.documentGroup.Items.Add(panelFilter);

            // The content row gets half the primary screen height; on a 1080-pixel-high screen
            // that is 540.
            editor.Owner = Application.Current.MainWindow;
            editor.Width = 800;
            editor.contentRow.Height = new GridLength(SystemParameters.PrimaryScreenHeight * 0.5);

            // The inner TextEdit is found by walking the visual tree, which is only populated once
            // the dialog has loaded. Copying the value any earlier would find nothing.
            editor.Loaded += (s, e) =>
            {
                var textEdit = editor.dxeditor.FindChild<TextEdit>();
                if (textEdit != null)
                    textEdit.EditValue = edit.EditValue;
            };

            editor.AddButton(Languages.GetLocalizedString("okButton"), async x =>
            {
                if(panelFilter != null && panelFilter.IsActive) //clear the grid edit
                    filterControl.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));

                await Task.Delay(100); //ensure the edit is copied back

                return true;
            });
            editor.AddButton(Languages.GetLocalizedString("cancelButton"), x => false);

            // Pre-selection: non-empty filter criteria activate the filter panel. Otherwise the
            // JavaScript panel is activated if it was added and Parser.IsJavaScript accepts the
            // text. Failing both, the panel activated by default stays active.
            var newCriteriaString = string.Empty;

            if (filterControl != null)
            {
                newCriteriaString = ((object)filterControl.ActualFilterCriteria ?? "").ToString().Trim();
            }

            if (newCriteriaString.Length > 0)
                panelFilter.IsActive = true;
            else if(editor.documentGroup.Items.Contains(panelJavaScript) && Parser.IsJavaScript(txt))
                panelJavaScript.IsActive = true;

            // The filter panel takes precedence, then the JavaScript panel; in every other case
            // the standard editor's Expression becomes the value.
            if (editor.ShowDialog() == true)
            {
                if (panelFilter != null && panelFilter.IsActive)
                    edit.EditValue = (filterControl.ActualFilterCriteria ?? (CriteriaOperator)"").ToString();
                else if (panelJavaScript.IsActive)
                    edit.EditValue = ((TextEditor)panelJavaScript.Content).Text;
                else
                    edit.EditValue = editor.dxeditor.Expression;

                return true;
            }

            return false;
        }
    }
}
