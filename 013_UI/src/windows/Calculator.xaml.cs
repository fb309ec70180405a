/*
 * Lets the user try a formula against every part of a part file and against the operations of the
 * selected part. The constructor builds one expression engine with the configured constants and
 * fills the part grid with mapping rows sorted by key. Selecting a part rebuilds the operation
 * rows and shows the part's context in the property grid. The check buttons evaluate the formula
 * text against each row's FilterObject and write the result into CalculatedValue, whose change
 * notification refreshes the grid. The edit buttons open a condition editor and copy its result
 * back into the formula box.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Sydevan.CAM.Common.Interfaces;
using Sydevan.CAM.Common.Entities.Custom;
using Sydevan.CAM.Expressions.Engines.Devexpress;
using Sydevan.CAM.R41.Entities.R41;
using Sydevan.CAM.Common.Entities.InputOpti;

using UI.customControls;

using DevExpress.Xpf.Grid;
using Sydevan.CAM.R41.Entities.Operations;
using System.ComponentModel.DataAnnotations;

namespace UI.windows
{
    /// <summary>
    /// Interaction logic for Calculator.xaml
    /// </summary>
    public partial class Calculator : DevExpress.Xpf.Core.ThemedWindow
    {
        private IExpressionEvaluator engine;
        public Calculator(PartFile pf) 
        {
            // Constants from the global settings are registered once, so every formula checked in
            // this window can refer to them.
            engine =new DevexpressEngine().UseConstants(CustomSettings.Settings.ConstantDefinition);
            InitializeComponent();
            // FilterObject holds the result-optimizer object that formulas are evaluated against,
            // while Object keeps the part for GetContext. ToList matters because PartClick casts
            // ItemsSource back to List<CalculatorMappingPart>, and a lazy sequence would fail that
            // cast.
            GC_Part.ItemsSource = pf.PartList.OrderBy(p => p.Key).Select(x => new CalculatorMappingPart() { FilterObject = x.resultOptimzer, Key = x.Key, Object = x }).ToList(); 
        }

        /// <summary>
        /// Shared by both check buttons, so the sender picks the grid. The operation list is null
        /// until a part is selected, hence the null-conditional call there.
        /// </summary>
        private void PartClick(object sender, RoutedEventArgs e)
        {
            if (sender == operationCheck)
            {
                (GC_Operation.ItemsSource as List<CalculatorMappingOperation>)?.ForEach( x => x.CalculatedValue = engine.Evaluate<string>(x.FilterObject, opFormula.Text, opFormula.Text, "Error"));
            }
            else { 
                (GC_Part.ItemsSource as List<CalculatorMappingPart>).ForEach( x=> x.CalculatedValue = engine.Evaluate<string>(x.FilterObject, partFormula.Text, partFormula.Text, "Error"));
            }
        }

        /// <summary>
        /// Shared by both edit buttons: it starts from a part optimizer and swaps in an operation
        /// optimizer for the operation button. The formula box is overwritten only when
        /// changeValueCondition returns true.
        /// </summary>
        private void EditPartClick(object sender, RoutedEventArgs e)
        {
            ResultOptimizerPart rop = new ResultOptimizerPart();
            if (sender == operationEdit)
            {
                rop = new ResultOptimizerOperation();
            }
            rop.getBaseObject();
            string outputValue;
            if (MainWindow.changeValueCondition(rop, out outputValue, sender==operationEdit ? opFormula.Text: partFormula.Text))
            {
                if (sender == operationEdit)
                {
                    opFormula.Text = outputValue;
                }else
                    partFormula.Text = outputValue;
            }
        }

        /// <summary>
        /// A part without PartDraw gives a null source and an empty operation grid. Passing the
        /// part grid as sender makes the handler below show the part's context, and the operation
        /// selection is then cleared.
        /// </summary>
        private void GC_Part_SelectedItemChanged(object sender, DevExpress.Xpf.Grid.SelectedItemChangedEventArgs e)
        {
            GC_Operation.ItemsSource = ((GC_Part.SelectedItem as CalculatorMapping).Object as Sydevan.CAM.R41.Entities.R41.Part).PartDraw?.Select(x => new CalculatorMappingOperation() { Name = x.GetType().Name, FilterObject = x.resultOptimizer, Object = x }).ToList();
            GC_Operation_SelectionChanged(sender, e);
            GC_Operation.SelectedItem = null;
        }

        private void GC_Operation_SelectionChanged(object sender, DevExpress.Xpf.Grid.SelectedItemChangedEventArgs e)
        {
            // Returns silently when nothing is selected or the item is not a mapping row.
            if (!((sender as GridControl) is GridControl grid) || grid.SelectedItem == null)
                return;
            if(!(grid.SelectedItem as CalculatorMapping is CalculatorMapping mapping))
                return;
            PGC.SelectedObject = mapping.GetContext();
        }
    }
    public abstract class CalculatorMapping : INotifyPropertyChanged
    {
        [Display(AutoGenerateField = false)]
        public object FilterObject { get; set; }
        [Display(AutoGenerateField = false)]
        public object Object { get; set; }
        private object _CalculatedValue { get; set; }
        [ReadOnly(true)]
        public object CalculatedValue
        {
            get { return _CalculatedValue; }
            // Raising PropertyChanged lets the grid show the new result after a check click
            // without rebinding.
            set { _CalculatedValue = value; OnPropertyChanged(); }
        }
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Returns the object that the property grid shows for the selected row.
        /// </summary>
        internal abstract object GetContext();
    }
    public class CalculatorMappingPart : CalculatorMapping
    {
        public int Key { get; set; }

        /// <summary>
        /// Yields null when Object is not a Part.
        /// </summary>
        internal override object GetContext() => (this.Object as Part)?.resultOptimzer.part;
    }
    public class CalculatorMappingOperation : CalculatorMapping
    {
        public String Name { get; set; }
        /// <summary>
        /// Name is filled with the runtime type name of the draw.
        /// </summary>
        internal override object GetContext() => (this.Object as Draw)?.resultOptimizer.operation;
    }
}
