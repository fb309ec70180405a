/*
 * Provides a DevExpress grid for editing a bound collection of business entities and builds its
 * columns from the row type's rules and attributes whenever the items source changes. The
 * constructor sets up a table view without grouping and hooks new-row initialization, which marks
 * new entities and links them to the entity that owns the bound collection. OnItemsSourceChanged
 * turns IQueryable sources into a local list and then calls the static ItemsSourceHandler, which
 * can rebuild the columns of any GridControl. Lookup properties get combo box editors, some with
 * an ellipsis button that opens the expression editor, and read-only properties are locked.
 */
using Sydevan.Asms2.Export;
using Sydevan.Asms2.Localization;
using Sydevan.Data;
using Sydevan.Data.Business;
using Sydevan.Data.Dynamic;
using Sydevan.Data.Metadata;
using Sydevan.UI.Modal;
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

namespace Sydevan.UI
{
    public class GridEditor : GridControl
    {
        /// <summary>
        /// The table view created in the constructor; the wheel, key and new-row handlers all act
        /// on it.
        /// </summary>
        TableView view;

        public GridEditor()
        {
            // Columns come only from ItemsSourceHandler, so automatic generation is turned off.
            AutoGenerateColumns = AutoGenerateColumnsMode.None;
            View = view = new TableView();
            view.EnableImmediatePosting = true;
            view.AutoWidth = false;
            // Height stays between 150 and 300; ItemsSourceHandler lowers the minimum to 0 when
            // rows can't be appended.
            MinHeight = 150;
            MaxHeight = 300;
            VerticalAlignment = VerticalAlignment.Center;
            view.ShowGroupPanel = false;
            view.AllowGrouping = false;
            view.InitNewRow += View_InitNewRow;
            MultiGridEditor.AddTotalsContextMenu(this);
        }
        protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
        {
            // A pending edit is committed before scrolling, so the edited value is posted before
            // the rows move under the editor.
            if (view.IsEditing)
                view.CommitEditing();

            base.OnPreviewMouseWheel(e);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Delete removes the focused row only while no cell is being edited, so inside an
            // editor the key still deletes text.
            if (e.Key == Key.Delete && !view.IsEditing)
                view.DeleteRow(view.FocusedRowHandle);

            base.OnPreviewKeyDown(e); 
        }

        private void View_InitNewRow(object sender, InitNewRowEventArgs e)
        {
            // Only business entity rows are initialized here; other row types get the grid's
            // default handling.
            var newRow = GetRow(e.RowHandle) as BusinessEntity;
            if (newRow != null)
            {
                newRow.IsNew = true;
                newRow.RulesEnabled = true;

                // The owning entity is found by resolving the source of this grid's ItemsSource
                // binding.
                var bindingExpression = GetBindingExpression(ItemsSourceProperty);
                var parentEntity = WpfHelpers.ResolvedSource(bindingExpression) as BusinessEntity;
                if (parentEntity.HasTableName())
                {
                    // A new row references the parent entity only when the parent has a table
                    // name.
                    newRow.SetReference(WpfHelpers.ResolvedSource(bindingExpression) as BusinessEntity);
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Rebuilds the columns of a GridControl from the row type of its items source. Its
        /// (sender, args) signature lets it be attached as an event handler for other grids as well
        /// as called from GridEditor.
        /// </summary>
        public static void ItemsSourceHandler(object sender, EventArgs args)
        {
            var gridControl = sender as GridControl;
            var view = gridControl.View as TableView;
            // Columns are cleared first, so a null or non-generic source leaves the grid with no
            // columns.
            gridControl.Columns.Clear();
            var collection = gridControl.ItemsSource;
            if (collection != null && collection.GetType().IsGenericType)
            {
                // The row type comes from the first ICollection<T> interface the source
                // implements, e.g. List<Order> gives Order; a generic source without one gets no
                // columns.
                var generic = collection.GetType().GetInterfaces().FirstOrDefault(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(ICollection<>));
                if (generic != null)
                {
                    // The row list is needed only to decide whether appending is allowed; an
                    // IListSource is unwrapped to its list.
                    var rows = collection as IList;
                    if (rows == null && collection is IListSource)
                        rows = (collection as IListSource).GetList();

                    if (view != null)
                    {
                        // Only a GridEditor over a writable list gets the new-item row and the
                        // append button; other grids and read-only lists hide them.
                        if (rows != null && !rows.IsReadOnly && gridControl is GridEditor)
                        {
                            view.NewItemRowPosition = DevExpress.Xpf.Grid.NewItemRowPosition.Bottom;
                            view.ShowDataNavigator = true;
                            view.DataNavigatorButtons = NavigatorButtonType.Append;
                        }
                        else
                        {
                            gridControl.MinHeight = 0;
                            view.NewItemRowPosition = DevExpress.Xpf.Grid.NewItemRowPosition.None;
                            view.ShowDataNavigator = false;
                            view.DataNavigatorButtons = NavigatorButtonType.Append;
                        }
                    }
                    // ICollection<> has exactly one type argument, which is the row type.
                    var type = generic.GetGenericArguments().Single();
                    var isParentMapping = type.GetValueType() == typeof(ExportMapping);
                    var rules = Context.GetRules(type);
                    // Properties holding a single entity or an entity collection are dropped, so
                    // nested entities never become columns. A property without a DisplayAttribute
                    // gets one named after the property, and the columns are ordered by display
                    // order.
                    foreach (var item in rules.GetVisibleProperties()
                        .Where(x => !typeof(BusinessEntity).IsAssignableFrom(x.PropertyType) && !typeof(IEnumerable<BusinessEntity>).IsAssignableFrom(x.PropertyType))
                        .Select(x => new { Property = x, Display = x.GetCustomAttr<DisplayAttribute>() ?? new DisplayAttribute { Name = x.Name } })
                        .OrderBy(x => x.Display.GetOrder())
                        .ToList())
                    {
                        // The header is the display name, or the property name when that is null,
                        // passed through the translation lookup.
                        var col = new GridColumn
                        {
                            Header = Languages.CheckForTranslation(item.Display.GetName() ?? item.Property.Name),
                            FieldName = item.Property.Name
                        };

                        // A lookup attribute makes the column a combo box; otherwise rules make it
                        // read-only, or an expression property gets a button editor.
                        var lookup = item.Property.GetCustomAttr<LookupAttribute>();
                        if (lookup != null)
                        {
                            var eb = new ComboBoxEditSettings();
                            // A lookup that is not bound to the parent loads its items without
                            // context and binds them by Id while showing Name.
                            if (!lookup.IsParentBound)
                            {
                                eb.DisplayMember = "Name";
                                eb.ValueMember = "Id";
                                eb.ItemsSource = lookup.GetItems(null, null);
                                col.EditSettings = eb;
                            }
                            else
                            {
                                // A parent-bound lookup fetches its items with the grid's parent
                                // entity as context, and the type of the result chooses the
                                // editor.
                                IEnumerable lookupContext = lookup.GetItems(null, WpfHelpers.ResolvedSource(gridControl.GetBindingExpression(GridControl.ItemsSourceProperty)));
                                if (lookupContext is IEnumerable<string>)
                                {
                                    // A list of strings becomes free-text combo items; for
                                    // expression, variable, set or label-type editors an ellipsis
                                    // button is added.
                                    eb.IsTextEditable = true;
                                    eb.Items.AddRange((lookupContext as IEnumerable<string>).ToArray());
                                    PropertyMetadataAttribute metadata = item.Property.GetCustomAttr<PropertyMetadataAttribute>();
                                    if (metadata != null && (metadata.Editor == PropertyEditor.Expression || metadata.Editor == PropertyEditor.Variable || metadata.Editor == PropertyEditor.Set || metadata.Editor == PropertyEditor.LabelType))
                                    {

                                        var expressionEditInfo = new ButtonInfo() { GlyphKind = GlyphKind.Ellipsis };
                                        IEnumerable<string> items = lookupContext as IEnumerable<string>;
                                        expressionEditInfo.Tag = true;
                                        // The click finds the ButtonEdit that holds the button and
                                        // stores the items in its Tag before passing it to
                                        // AdvancedExpressionEditor.Edit. Expression and LabelType
                                        // turn on the first flag, and Variable and LabelType turn
                                        // on the second.
                                        expressionEditInfo.Click += (object s, RoutedEventArgs e) =>
                                        {
                                            var le = (s as DependencyObject).FindElementByTypeInParents<ButtonEdit>();
                                            le.Tag = items;
                                            AdvancedExpressionEditor.Edit(le, metadata.Editor == PropertyEditor.Expression || metadata.Editor == PropertyEditor.LabelType, metadata.Editor == PropertyEditor.Variable || metadata.Editor == PropertyEditor.LabelType);
                                        };

                                        eb.Buttons.Add(expressionEditInfo);
                                    }
                                }
                                else if (lookupContext is Dictionary<string, Type>)
                                {
                                    // A dictionary of names to types is handled the same way: its
                                    // keys become the items and the whole dictionary is handed to
                                    // the editor.
                                    eb.IsTextEditable = true;
                                    eb.Items.AddRange(((Dictionary<string, Type>)lookupContext).Keys.ToArray());

                                    PropertyMetadataAttribute metadata = item.Property.GetCustomAttr<PropertyMetadataAttribute>();
                                    if (metadata != null && (metadata.Editor == PropertyEditor.Expression || metadata.Editor == PropertyEditor.Variable || metadata.Editor == PropertyEditor.Set || metadata.Editor == PropertyEditor.LabelType))
                                    {
                                        var expressionEditInfo = new ButtonInfo() { GlyphKind = GlyphKind.Ellipsis };
                                        Dictionary<string, Type> items = lookupContext as Dictionary<string, Type>;
                                        expressionEditInfo.Click += (object s, RoutedEventArgs e) =>
                                        {
                                            var le = (s as DependencyObject).FindElementByTypeInParents<ButtonEdit>();
                                            le.Tag = items;
                                            AdvancedExpressionEditor.Edit(le, metadata.Editor == PropertyEditor.Expression || metadata.Editor == PropertyEditor.LabelType, metadata.Editor == PropertyEditor.Variable || metadata.Editor == PropertyEditor.LabelType);
                                        };
                                        eb.Buttons.Add(expressionEditInfo);
                                    }
                                }
                                else
                                {
                                    // Any other result is bound as Id/Name objects, as for a
                                    // lookup that is not parent-bound.
                                    eb.DisplayMember = "Name";
                                    eb.ValueMember = "Id";
                                    eb.ItemsSource = lookupContext;
                                    col.EditSettings = eb;
                                }
                                // Every parent-bound branch ends up with the combo box settings
                                // assigned here.
                                col.EditSettings = eb;
                            }
                        }
                        else
                        {
                            // Both ReadOnly and AllowEditing are set so the column cannot be
                            // edited.
                            if (rules.IsReadOnly(item.Property.Name))
                            {
                                col.ReadOnly = true;
                                col.AllowEditing = DevExpress.Utils.DefaultBoolean.False;
                            }
                            else
                            {
                                // Expression properties get a button editor whose default button
                                // runs the shared expression editor handler.
                                if (item.Property.GetCustomAttr<PropertyMetadataAttribute>()?.Editor == PropertyEditor.Expression)
                                {
                                    var eb = new ButtonEditSettings();
                                    eb.DefaultButtonClick += BusinessEntityEditor.ExpressionEditor_DefaultButtonClick;
                                    col.EditSettings = eb;
                                }
                            }
                        }
                        gridControl.Columns.Add(col);
                    }

                    if (view != null)
                    {
                        // Fewer than 5 columns are fitted to the grid width, so 4 columns give
                        // AutoWidth true; with 5 or more the columns keep their own widths.
                        view.AutoWidth = gridControl.Columns.Count < 5;
                    }

                }
            }
        }

        protected override void OnItemsSourceChanged(object oldValue, object newValue)
        {
            // An IQueryable is replaced by a local list. SetCurrentValue keeps any binding in
            // place and re-enters this method with the list, which then takes the normal path, so
            // the columns are built once.
            if (newValue is IQueryable)
            {
                SetCurrentValue(ItemsSourceProperty, ((IQueryable)newValue).ToLocalList());
                return;
            }
            
            base.OnItemsSourceChanged(oldValue, newValue);
            ItemsSourceHandler(this, EventArgs.Empty);
        }

        public BusinessEntityRules Rules { get; private set; }
    }
}
