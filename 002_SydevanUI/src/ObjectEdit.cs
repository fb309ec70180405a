/*
 * Shows an editor for whatever business entity is set as the control's DataContext, inside a
 * three-row grid. Row 0 holds a per-type editor, and rows 1 and 2 hold optional "Actions" and
 * "Print" button bars that are created on first use. Each DataContext change saves the entity's
 * state and looks up an editor by the entity's constrained type, building one if needed. The
 * editor is swapped into the grid only when it differs from the current one. Every button passes
 * the current DataContext to its handler and routes the returned message, or any exception,
 * through WpfHelpers.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.LayoutControl;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Sydevan.UI
{
    public class ObjectEdit : UserControl
    {
        public bool CacheEditors { get; set; }
        public bool TranslationsAllowed { get; set; }
        public ObjectEdit() : base()
        {
            CacheEditors = true;
            TranslationsAllowed = true;
            this.Padding = new Thickness(0);
            this.m_editors = new Dictionary<Type, BusinessEntityEditor>();
            this.DataContextChanged += ObjectEdit_DataContextChanged;
            this.Content = grid = new Grid();
            // Row 0 takes all remaining height and gets the entity editor, which is added without
            // Grid.SetRow and so lands in row 0. Rows 1 and 2 are auto-sized and stay at zero
            // height until a button box is placed in them.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(100, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) });
        }

        private Dictionary<Type, BusinessEntityEditor> m_editors;
        private Grid grid;

        public bool IsReadOnly
        {
            // Reuses the editors' IsReadOnly dependency property; comparing with true makes an
            // unset or null value read as false.
            get { return (GetValue(BaseEdit.IsReadOnlyProperty) as Boolean?) == true; }
            set { SetValue(BaseEdit.IsReadOnlyProperty, value); }
        }

        /// <summary>
        /// Alias for DataContext, so assigning it runs ObjectEdit_DataContextChanged.
        /// </summary>
        public Object EditValue
        {
            get { return DataContext; }
            set { DataContext = value; }
        }
        public StatusBarControl statusBar;
        public StatusBarControl printOptions;
        private Int32 renderDelay;

        public BarButtonItem AddButton(string caption, Func<Object, String> handler, string imageId = null, Boolean async = false)
        {
            // The Actions box and its bar are created once, on the first AddButton call, and put
            // in row 1.
            if (statusBar == null)
            {
                var box = new DevExpress.Xpf.LayoutControl.GroupBox
                {
                    Header = "Actions",
                    Content = statusBar = new StatusBarControl { Height = 30 },
                };
                Grid.SetRow(box, 1);
                grid.Children.Add(box);
            }

            BarButtonItem button = new BarButtonItem { Content = caption };
            if (imageId != null)
            {
                button.Glyph = DXImageHelper.GetImageSource(imageId);
                button.BarItemDisplayMode = BarItemDisplayMode.ContentAndGlyph;
            }
            else
            {
                button.BarItemDisplayMode = BarItemDisplayMode.Content;
            }
            button.ItemClick += async (s, e) =>
            {
                // Disabling the button and showing the wait cursor blocks repeat clicks while the
                // handler runs; the finally block restores both even when the handler throws.
                button.IsEnabled = false;
                Mouse.OverrideCursor = Cursors.Wait;

                try
                {
                    // The context is captured before any await, so the handler gets the entity
                    // that was current at click time. With async true the handler runs on a
                    // thread-pool thread.
                    var context = this.DataContext;
                    String message;
                    if (async)
                    {
                        message = await Task.Run(() => { return handler(context); });
                    }
                    else
                    {
                        message = handler(context);
                    }

                    // Null, empty or whitespace-only messages are not shown.
                    if (!String.IsNullOrWhiteSpace(message))
                        WpfHelpers.ProcessMessage(message);
                }
                catch (Exception ex)
                {
                    WpfHelpers.ProcessException(ex);
                }
                finally
                {
                    button.IsEnabled = true;
                    Mouse.OverrideCursor = null;
                }
            };

            statusBar.Items.Add(button);
            return button;
        }

        private void ObjectEdit_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            WpfHelpers.BeginLoading(this.grid, "...loading...");
            // With caching off, the dictionary is emptied on every change, so each entity gets a
            // freshly built editor.
            if (!CacheEditors)
                m_editors.Clear();

            if (e.NewValue is Data.Business.BusinessEntity)
            {
                Data.Business.BusinessEntity target = e.NewValue as Data.Business.BusinessEntity;
                target.SaveState();
                Type entityType = target.GetConstrainedType();
                Data.Business.BusinessEntityRules rules = Data.Business.Context.GetRules(target);

                // Editors are keyed by constrained type, so entities of the same type share one
                // instance. IsReadOnly and TranslationsAllowed are read only when an editor is
                // built; a cached editor keeps the values it was built with.
                if (!m_editors.TryGetValue(entityType, out BusinessEntityEditor editor))
                {
                    m_editors[entityType] = editor = BusinessEntityEditor.CreateEditor(rules, IsReadOnly, TranslationsAllowed);
                }

                // The grid is expected to hold at most one editor, and the first one found is
                // treated as the current one.
                var currentEditor = grid.Children.OfType<BusinessEntityEditor>().FirstOrDefault();
                if (currentEditor != editor)
                {
                    if (currentEditor != null)
                    {
                        // The outgoing editor's DataContext is set to DBNull.Value before removal,
                        // so it no longer points at the previous entity.
                        currentEditor.DataContext = DBNull.Value;
                        grid.Children.Remove(currentEditor);
                    }
                    grid.Children.Add(editor);
                }
                editor.DataContext = e.NewValue;

                // Needed because the non-entity branch below collapses the editor, and a cached
                // editor may come back in that state.
                if (editor.Visibility != Visibility.Visible)
                    editor.Visibility = Visibility.Visible;
            }
            else
            {
                // hide any editor for values that are not business entities
                var editor = grid.Children.OfType<BusinessEntityEditor>().FirstOrDefault();
                // The editor stays in the grid and in the cache, only emptied and collapsed, so
                // the next entity of its type can reuse it.
                if (editor != null)
                {
                    editor.DataContext = null;
                    editor.Visibility = Visibility.Collapsed;
                }
            }
            WpfHelpers.EndLoading(this.grid);
        }

        /// <summary>
        /// Same layout as AddButton but in row 2 under "Print". The handler runs synchronously on
        /// the UI thread, without disabling the button or changing the cursor, and no button is
        /// returned.
        /// </summary>
        public void AddPrinterButton(string caption, Func<Object, String> handler, string imageId = null)
        {
            if (printOptions == null)
            {
                var box = new DevExpress.Xpf.LayoutControl.GroupBox
                {
                    Header = "Print",
                    Content = printOptions = new StatusBarControl { Height = 30 },
                };
                Grid.SetRow(box, 2);
                grid.Children.Add(box);
            }

            BarButtonItem button = new BarButtonItem { Content = caption };
            if (imageId != null)
            {
                button.Glyph = DXImageHelper.GetImageSource(imageId);
                button.BarItemDisplayMode = BarItemDisplayMode.ContentAndGlyph;
            }
            else
            {
                button.BarItemDisplayMode = BarItemDisplayMode.Content;
            }
            button.ItemClick += (s, e) =>
            {
                try
                {
                    var message = handler(this.DataContext);
                    if (!String.IsNullOrWhiteSpace(message))
                        WpfHelpers.ProcessMessage(message);
                }
                catch (Exception ex)
                {
                    WpfHelpers.ProcessException(ex);
                }
            };

            printOptions.Items.Add(button);
        }
    }
}
