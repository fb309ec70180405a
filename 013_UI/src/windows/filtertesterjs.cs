/*
 * Lets a user write JavaScript expressions against a manufacturing project's objects and see what
 * each one evaluates to. The constructor picks 2D or true-shape mode from the project's
 * optimization type. It then fills grids with layouts, first sheets and parts, each wrapped in a
 * mapping whose FilterObject is what expressions run against. Edit buttons open an expression
 * editor seeded from a shared static context and write the accepted text back. Evaluate buttons
 * run the text once per row and store each result on that row. Selecting a layout or a part fills
 * its child grid (cuts or part-draw operations) and the matching property grid.
 */
namespace UI.windows
{
    using Sydevan.ASF.Manufacturing;
    using Sydevan.ASF.Manufacturing.PartDraw2.Operations;
    using Sydevan.CAM.ASF.ExpressionContext;
    using Sydevan.CAM.Common;
    using Sydevan.CAM.Common.Entities.Custom;
    using Sydevan.CAM.Expressions.Engines.Javascript;
    using Sydevan.Common;
    using DevExpress.Xpf.Core;
    using DevExpress.Xpf.Grid;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using UI.Expressions;
    using UI.ExpressionEditorEnt;
    using ExpressionContext = UI.ExpressionEditorEnt.ExpressionContext;

    /// <summary>
    /// Simple ThemedWindow class
    /// </summary>
    public partial class FilterTesterJs : ThemedWindow
    {
        #region Fields
        /// <summary>
        /// These contexts are static, so every window shares them. GetExpression writes the current
        /// text into a context's Expression.Input, so that value stays on the context after this
        /// window closes.
        /// </summary>
        private static Context contextProject = ContextGenerator.GetContext(new JavaScriptProjectContextCAM());
        private static Context contextLayout2D = ContextGenerator.GetContext(new JavaScriptLayout2DContextCAM());
        private static Context contextLayoutTs = ContextGenerator.GetContext(new JavaScriptLayoutTsContextCAM());
        private static Context contextCut2D = ContextGenerator.GetContext(new JavaScriptCut2DContextCAM());
        private static Context contextCutTs = ContextGenerator.GetContext(new JavaScriptCutTsContextCAM());
        private static Context contextSheet2D = ContextGenerator.GetContext(new JavaScriptSheetContextCAM());
        private static Context contextPart2D = ContextGenerator.GetContext(new JavaScriptPartContextCAM());
        private static Context contextPartDraw = ContextGenerator.GetContext(new JavaScriptOperationContextCAM());

        /// <summary>
        /// Set once in the constructor. It decides where cut rows come from and which layout and
        /// cut contexts the editor gets.
        /// </summary>
        private ExpressionContext expressionContext;
        #endregion Fields

        #region Constructors
        /// <summary>
        /// ctor
        /// </summary>
        public FilterTesterJs(Sydevan.ASF.Manufacturing.Project project)
        {
            InitializeComponent();

            // R2 and R2_nonROT both map to the 2D context and R3 maps to true shape. Any other
            // type throws before any grid is filled.
            switch (project.Settings.optimizationType)
            {
                case OptimizationType.R2:
                case OptimizationType.R2_nonROT:
                    this.expressionContext = ExpressionContext.ASF_2D;
                    break;
                case OptimizationType.R3:
                    this.expressionContext = ExpressionContext.ASF_TS;
                    break;

                default:
                    throw new NotSupportedException($"Optimization type {project.Settings.optimizationType} is not supported in the calculator");
            }

            // The project property grid's SelectedObject is also the object that project
            // expressions are evaluated against.
            PGC_project.SelectedObject = project;
            // layouts is null-checked here and again for the sheet grid
            // below.
            this.GC_Layout.ItemsSource = project.layouts?.GetAll().Select(x => new CalculatorMappingPart() { FilterObject = x, Key = x.id, Object = x }).ToList();
            this.GC_Layout.SelectItem(0);

            // Each entry in the Sheet dictionary contributes its FirstSheet, followed by each
            // TrueShape entry's. The `as Sheet2D` casts give null for any first sheet of another
            // type, so such a row evaluates against null. If layouts is null the whole chain
            // short-circuits and ItemsSource is null.
            this.GC_sheet.ItemsSource = project.layouts?.Sheet.Select(x => x.Value.FirstSheet)
                                                             .Concat(project.layouts.TrueShape.Select(y => y.Value.FirstSheet))
                                                             .Select(x => new CalculatorMappingPart() { FilterObject = x as Sheet2D, Key = x.Id, Object = x as Sheet2D }).ToList();
            this.GC_sheet.SelectItem(0);

            // Parts from every sheet material are gathered into one list and ordered by Id, so
            // rows appear in Id order whatever the material order. Each row's Key is the part Id.
            this.GC_part.ItemsSource = project.Materials.Sheet.SelectMany(kv => kv.Value.GetParts())
                                                               .OrderBy(p => p.Id)
                                                               .Select(x => new CalculatorMappingPart() { FilterObject = x, Key = x.Id, Object = x }).ToList();
            this.GC_part.SelectItem(0);

        }
        #endregion Constructors


        /// <summary>
        /// Returns the editor's result only when it reports success, and null otherwise. Callers
        /// treat null and empty text alike and leave their text box unchanged.
        /// </summary>
        private string GetExpression(string input, Context context)
        {
            context.Expression.Input = input;

            ExpressionEditorJs editor = new ExpressionEditorJs(context);
            editor.ShowDialog();

            if (editor.Success)
            {
                return editor.Result;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The context object is passed to the engine along with the expression, and a null result
        /// gives null text. Any exception is reported through the localized error with the
        /// expression and message, and null is returned. A grid evaluation therefore reports once
        /// per failing row and keeps going.
        /// </summary>
        private string EvaluateExpression(string expression, object context)
        {
            try
            {
                object result = JavascriptEngine.DefaultInstance.Evaluate<object>(context, expression);

                return result?.ToString();
            }
            catch (Exception e)
            {
                UI.Services.LocalizationService.ShowError("Error_EvaluatingExpression", expression, e.Message);
                return null;
            }
        }

        /// <summary>
        /// Rows that are not CalculatorMapping are skipped. Each mapping's CalculatedValue is
        /// replaced with the result of the same expression evaluated against that row's own
        /// FilterObject.
        /// </summary>
        private void evaluateGrid(GridControl grid, string expression)
        {
            var items = grid.ItemsSource as IEnumerable<object>;
            if (items == null)
                return;
            var cms = items.OfType<CalculatorMapping>();
            if (cms == null)
                return;
            cms?.ToList().ForEach(x => { x.CalculatedValue = this.EvaluateExpression(expression, x.FilterObject); });
        }

        #region project
        private void ProjectEdit(object sender, RoutedEventArgs e)
        {
            string exp = GetExpression(this.TB_project_expression.Text, contextProject);
            if (!string.IsNullOrEmpty(exp))
            {
                this.TB_project_expression.Text = exp;
            }
        }

        /// <summary>
        /// Empty text skips evaluation, so the previous result stays shown.
        /// </summary>
        private void EvaluateProject(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(this.TB_project_expression.Text))
            {
                this.TB_project_expression_result.Text = this.EvaluateExpression(this.TB_project_expression.Text, this.PGC_project.SelectedObject);
            }
        }
        #endregion project


        #region layout
        private void edit(TextBox tb, Context context)
        {
            string exp = GetExpression(tb.Text, context);
            if (!string.IsNullOrEmpty(exp))
            {
                tb.Text = exp;
            }
        }
        /// <summary>
        /// In 2D mode the cut rows are the leaves of the layout's Children tree, labelled by their
        /// rect. In true-shape mode they are the layout's cuts, labelled by their coordinate. If
        /// the layout is not of the type the mode expects, ItemsSource becomes null and the cut
        /// grid empties.
        /// </summary>
        private void GC_Layout_SelectedItemChanged(object sender, SelectedItemChangedEventArgs e)
        {
            if (this.GC_Layout.SelectedItem != null)
            {
                var o = (this.GC_Layout.SelectedItem as CalculatorMapping).Object;
                this.PGC_layout.SelectedObject = o;
                if(this.expressionContext != ExpressionContext.ASF_TS)
                    this.GC_Cuts.ItemsSource = (o as ITreeModel)?.GetLeafs(l => l.Children)?.Select(x => new CalculatorMappingOperation() { FilterObject = x,  Name=x.rect.ToString(), Object = x }).ToList();
                else
                    this.GC_Cuts.ItemsSource = (o as LayoutTrueShape)?.cuts.Select(x => new CalculatorMappingOperation() { FilterObject = x, Name = x.coordinate.ToString(),  Object = x }).ToList();
            }
        }

        private void LayoutEdit(object sender, RoutedEventArgs e)
        {
            // The mode set in the constructor picks the true-shape or 2D layout context. CutsEdit
            // below makes the same choice for cuts.
            edit(TB_layout_expression, this.expressionContext == ExpressionContext.ASF_TS ? contextLayoutTs : contextLayout2D);
        }
        private void EvaluateLayout(object sender, RoutedEventArgs e)
        {
            evaluateGrid(GC_Layout, TB_layout_expression.Text);
        }
        private void CutsEdit(object sender, RoutedEventArgs e)
        {
            edit(TB_cuts_expression, this.expressionContext == ExpressionContext.ASF_TS ? contextCutTs : contextCut2D);
        }
        private void EvaluateCuts(object sender, RoutedEventArgs e)
        {
            evaluateGrid(GC_Cuts, TB_cuts_expression.Text);
        }

        private void GC_Cuts_SelectedItemChanged(object sender, SelectedItemChangedEventArgs e)
        {
            // Null-conditional, so clearing the selection also clears the cut property grid.
            this.PGC_cuts.SelectedObject = (this.GC_Cuts.SelectedItem as CalculatorMapping)?.Object;
        }
        #endregion layout

        #region Sheet
        private void sheetEdit(object sender, RoutedEventArgs e)
        {
            edit(TB_sheet_expression, contextSheet2D);
        }
        private void EvaluateSheet(object sender, RoutedEventArgs e)
        {
            evaluateGrid(GC_sheet, TB_sheet_expression.Text);
        }
        private void GC_sheet_SelectedItemChanged(object sender, SelectedItemChangedEventArgs e)
        {
            this.PGC_sheet.SelectedObject = (this.GC_sheet.SelectedItem as CalculatorMapping).Object;
        }
        #endregion Sheet

        #region Part
        private void partEdit(object sender, RoutedEventArgs e)
        {
            edit(TB_part_expression, contextPart2D);
        }
        private void EvaluatePart(object sender, RoutedEventArgs e)
        {
            evaluateGrid(GC_part, TB_part_expression.Text);
        }
        private void GC_part_SelectedItemChanged(object sender, SelectedItemChangedEventArgs e)
        {
            // Only a CalculatorMappingPart row updates the property grid. Only one whose
            // FilterObject is a Part2D refills the operation grid; otherwise that grid keeps its
            // earlier rows.
            var o = (this.GC_part.SelectedItem as CalculatorMappingPart);
            if (o != null)
            {
                this.PGC_part.SelectedObject = o.Object;
                var p2d = (o.FilterObject as Part2D);
                if (p2d != null)
                {
                    // The counter advances as ToList enumerates, so keys follow operation order.
                    // For example, three operations get keys 0, 1 and 2.
                    int counter = 0;
                    // A null Operations list gives an empty list rather than null, so no
                    // operations from a previously selected part remain.
                    this.GC_PartDraw.ItemsSource = p2d.Operations?.Select(x => new CalculatorMappingPart() { FilterObject = x, Key = counter++, Object = x }).ToList() ?? new List<CalculatorMappingPart>();
                    this.GC_PartDraw.SelectItem(0);

                }
            }
        }
        #endregion Part


        #region PartDraw
        /// <summary>
        /// Each operation row holds the operation itself as FilterObject, so the expression runs
        /// once per operation of the selected part.
        /// </summary>
        private void EvaluatePartDraw(object sender, RoutedEventArgs e)
        {
            evaluateGrid(GC_PartDraw, TB_PartDraw_expression.Text);
        }
        private void partDrawEdit(object sender, RoutedEventArgs e)
        {
            edit(TB_PartDraw_expression, contextPartDraw);
        }
        #endregion PartDraw

    }
}
