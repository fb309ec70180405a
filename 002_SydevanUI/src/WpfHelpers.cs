/*
 * Extension helpers for the WPF UI. They resolve the object and property behind a binding path,
 * marshal task continuations to the dispatcher, and search the visual tree. They also show
 * UserMessages and exceptions through replaceable presenter delegates. LoadGrid ties several
 * together: BeginLoading shows an indicator, the loader runs off the UI thread, and the grid is
 * rebound on the dispatcher. Afterwards EndLoading hides the indicator and any failure goes
 * through ProcessException.
 */
using Sydevan.Asms2.Localization;
using Sydevan.Data;
using Sydevan.UI;
using ASMS2.Common;
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Layout.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;

namespace Sydevan.UI
{
    public static class WpfHelpers
    {
        /// <summary>
        /// These are assignable fields, so reassigning one reroutes messages from ProcessMessage
        /// and ProcessException; only the question prompt bypasses them.
        /// </summary>
        public static Action<string> UIErrorPresenter = x => DXMessageBox.Show(Application.Current.MainWindow, x, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        public static Action<string> UISuccessPresenter = x => DXMessageBox.Show(Application.Current.MainWindow, x, "Success", MessageBoxButton.OK, MessageBoxImage.Information);
        public static Action<string> UIWarningPresenter = x => DXMessageBox.Show(Application.Current.MainWindow, x, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);

        /// <summary>
        /// Walks every path segment except the last, starting from Binding.Source. For
        /// Customer.Address.Street it returns the Address object; a null Source or a null
        /// intermediate value yields null.
        /// </summary>
        public static object ResolvedSource(this BindingExpression be)
        {
            object source = be.ParentBinding.Source;
            var props = be.ParentBinding.Path.Path.Split('.');

            for (int i = 0; source != null && i < props.Length - 1; i++)
                source = source.GetType().GetCachedProperty(props[i]).GetValue(source);

            return source;
        }

        /// <summary>
        /// The counterpart of ResolvedSource: for Customer.Address.Street it returns Street.
        /// </summary>
        public static string ResolvedSourcePropertyName(this BindingExpression be)
        {
            return be.ParentBinding.Path.Path.Split('.').Last();
        }

        /// <summary>
        /// The continuation blocks its pool thread in Dispatcher.Invoke until action finishes on
        /// the UI thread. The action also receives faulted tasks, and an exception it throws faults
        /// the returned task.
        /// </summary>
        public static Task ContinueWithDispatcher<TResult>(this Task<TResult> task, Action<Task<TResult>> action)
        {
            return task.ContinueWith((x) =>
                Application.Current.Dispatcher.Invoke(() => action(x))
            );
        }

        /// <summary>
        /// Depth-first search that tests each child against T before descending into it, returning
        /// the first match or null. The visited set stops a node being searched twice.
        /// </summary>
        public static T FindChild<T>(this DependencyObject container, HashSet<DependencyObject> visited = null) where T : DependencyObject
        {
            if (visited == null)
                visited = new HashSet<DependencyObject>();

            foreach (DependencyObject child in container.VisualChildren())
            {
                var result = child as T;

                if (result != null)
                    return result;

                if (!visited.Add(child))
                    continue;

                result = child.FindChild<T>(visited);

                if (result != null)
                    return result;
            }

            return null;
        }

        /// <summary>
        /// Returns false only for an error or a No answer to a question. Checks run in order:
        /// empty, error, warning, question, then success.
        /// </summary>
        public static bool ProcessMessage(this UserMessage message)
        {
            if (message.IsEmpty)
                return true;

            if (message.IsError)
            {
                UIErrorPresenter(message.Text);
                return false;
            }

            if (message.IsWarning)
            {
                UIWarningPresenter(message.Text);
                return true;
            }

            if (message.IsQuestion)
                return DXMessageBox.Show(message.Text, Languages.GetLocalizedString("confirmation"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;

            UISuccessPresenter(message.Text);

            return true;
        }

        public static void ProcessException(this Exception ex)
        {
            // Unwraps to the innermost exception, so an AggregateException from a task reports its
            // real cause. A WarningException carrying a warning is shown without being logged.
            while (ex.InnerException != null)
                ex = ex.InnerException;

            if(ex is WarningException)
            {
                var weex = (WarningException)ex;

                if (weex.Warning.IsWarning)
                {
                    UIWarningPresenter(weex.Warning.Text);
                    return;
                }
            }

            Logger.Error(ex);

            UIErrorPresenter(ex.Message);
        }

        /// <summary>
        /// The focused row's Id is remembered to refocus the same record after reload; rows without
        /// an int Id column leave it null.
        /// </summary>
        public static void LoadGrid<T>(this GridControl grid, Func<T> longRunning, params DependencyObject[] disableThese) where T : class
        {
            var currentId = grid.GetCellValue(grid.View.FocusedRowHandle, "Id") as int?;

            grid.BeginLoading();

            // ContentElement and UIElement have separate IsEnabled properties, so both kinds are
            // handled.
            foreach (var elem in disableThese.OfType<ContentElement>())
                elem.IsEnabled = false;
            foreach (var elem in disableThese.OfType<UIElement>())
                elem.IsEnabled = false;

            Task.Run(longRunning)
                .ContinueWithDispatcher(x =>
            {
                try
                {
                    // Columns are cleared and regenerated from the new items. The handlers name
                    // the columns and restore the saved layout, and setting ItemsSource to null
                    // first forces a rebind even for the same list.
                    grid.Columns.Clear();

                    grid.AutoGenerateColumns = AutoGenerateColumnsMode.AddNew;
                    grid.AutoGeneratedColumns += Grid_AutoGeneratedColumns;
                    grid.AutoGeneratedColumns += RestoreGridSettings;
                    grid.ItemsSource = null;

                    grid.ItemsSource = x.Result;

                    if (currentId.HasValue)
                        grid.View.FocusedRowHandle = grid.FindRowByValue("Id", currentId);
                }
                finally
                {
                    // Runs even when reading x.Result rethrows the loader's exception, so controls
                    // are re-enabled and the indicator is hidden.
                    foreach (var elem in disableThese.OfType<ContentElement>())
                        elem.IsEnabled = true;
                    foreach (var elem in disableThese.OfType<UIElement>())
                        elem.IsEnabled = true;

                    grid.EndLoading();
                }

            }).ContinueWith(x =>
            {
                // Catches faults from the dispatcher continuation, including loader exceptions
                // rethrown there, and reports them on the UI thread.
                if (x.IsFaulted)
                    Application.Current.Dispatcher.Invoke(() => x.Exception.ProcessException());
            });
        }

        static void RestoreGridSettings(object sender, RoutedEventArgs e)
        {
            var grid = (GridControl)sender;

            UIConfigurationOptions.ApplyGridLayout(grid, UIConfigurationOptions.ApplyLayoutType.Restore);
        }

        static void Grid_AutoGeneratedColumns(object sender, RoutedEventArgs e)
        {
            try
            {
                var grid = sender as GridControl;
                if (grid == null)
                    return; //Note: Just a precaution

                foreach (var column in grid.Columns) //NOTE: Fix DevExpress throwing an exception when columns don't have Name in the XAML
                {
                    if (column.Name == "")
                        column.Name = column.FieldName;
                }
            }
            catch { }
        }

        /// <summary>
        /// Shows a wait indicator over the nearest parent Grid and reuses an existing one. Math.Max
        /// keeps the spans at least 1 for a Grid without row or column definitions. Returns null
        /// when there is no parent Grid.
        /// </summary>
        public static WaitIndicator BeginLoading(this DependencyObject element, string caption = "...loading...")
        {
            var g = element.FindElementByTypeInParents<Grid>();
            if(g != null)
            {
                WaitIndicator item = g.Children.OfType<WaitIndicator>().FirstOrDefault();
                if(item == null)
                {
                    item = new WaitIndicator();
                    g.Children.Add(item);
                    item.SetValue(Grid.ColumnSpanProperty, Math.Max(g.ColumnDefinitions.Count, 1));
                    item.SetValue(Grid.RowSpanProperty, Math.Max(g.RowDefinitions.Count, 1));
                    item.Content = caption;
                    item.DeferedVisibility = true;
                }
                else
                {
                    item.SetValue(Grid.ColumnSpanProperty, Math.Max(g.ColumnDefinitions.Count, 1));
                    item.SetValue(Grid.RowSpanProperty, Math.Max(g.RowDefinitions.Count, 1));
                    item.Content = caption;
                    item.DeferedVisibility = true;
                }

                return item;
            }

            return null;
        }

        /// <summary>
        /// Only hides the indicator; it stays in the Grid for the next BeginLoading.
        /// </summary>
        public static void EndLoading(this UIElement element)
        {
            var g = element.FindElementByTypeInParents<Grid>();
            if (g != null)
            {
                var item = g.Children.OfType<WaitIndicator>().FirstOrDefault();
                if (item != null)
                {
                    item.DeferedVisibility = false;
                }
            }
        }

        public static void ApplyLicense(this UIElement element, bool allowed)
        {
            element.Visibility = allowed ? Visibility.Visible : Visibility.Collapsed;
        }

        public static void ApplyLicense(this BarButtonItem element, bool allowed)
        {
            element.IsVisible = allowed;
        }

        /// <summary>
        /// When the grid is grouped and no data rows are selected, the selected handles are treated
        /// as group rows. Each one is expanded and the rows after it are collected. For a group at
        /// visible index 4 holding three rows, indexes 5 to 7 are read and index 8, the next group,
        /// stops the loop.
        /// </summary>
        public static IList GetSelectedRows(this GridControl grid)
        {
            var result = grid.SelectedItems?.Cast<object>().ToList() ?? Enumerable.Empty<object>().ToList();

            if (grid.GroupCount > 0 && result.Count == 0)
            {
                foreach (int groupHandle in grid.GetSelectedRowHandles())
                {
                    grid.ExpandGroupRow(groupHandle);

                    for (int visibleIndex = grid.GetRowVisibleIndexByHandle(groupHandle) + 1; !grid.IsGroupRowHandle(grid.GetRowHandleByVisibleIndex(visibleIndex)) && grid.GetRow(grid.GetRowHandleByVisibleIndex(visibleIndex)) != null; visibleIndex++)
                        result.Add(grid.GetRow(grid.GetRowHandleByVisibleIndex(visibleIndex)));
                }

                return result;
            }

            return grid.SelectedItems ?? Enumerable.Empty<object>().ToList();
        }
    }
}
