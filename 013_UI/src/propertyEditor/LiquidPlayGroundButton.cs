/*
 * A property-grid ButtonEdit whose icon button opens the advanced Liquid editor rather than the
 * expression editor. openDropDown acts only when the grid row implements IGenericContextBased. It
 * builds an example from the row's DrawContextType and the main window's expression context, seeds
 * the editor with the cell's current value, and writes ResultString back when the editor reports
 * success.
 */
using Sydevan.CAM.ASF.ExpressionContext;
using Sydevan.CAM.Common.Entities.Custom;
using Sydevan.CAM.Common.Entities.InputOpti;
using Sydevan.CAM.CommonExport.Entities.EdgeBanders;
using Sydevan.CAM.CommonExport.Entities.Machines.MachSettings;
using Sydevan.CAM.CommonExport.Entities.Machines.WJ3;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.Filters;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.Grouping;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PostProcMapping;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.OnionSkins;
using Sydevan.CAM.CommonExport.Entities.Saws;
using Sydevan.CAM.CommonExport.Entities.TrueShape.Post;
using Sydevan.CAM.CommonExport.Interfaces;
using Sydevan.CAM.ConvertDXF;
using Sydevan.CAM.DXF;
using Sydevan.CAM.Generic.Common.Entities.Machines;
using Sydevan.CAM.R41.Entities.Operations;
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.LayoutControl;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using UI.Expressions;
using UI.ExpressionEditorEnt;
using UI.Properties;
using UI.windows;
using UI.windows.WebBased;
using BooleanToVisibilityConverter = DevExpress.Xpf.LayoutControl.BooleanToVisibilityConverter;
using Image = System.Windows.Controls.Image;

namespace UI.propertyEditor
{
    /// <summary>
    /// Editor with dropdown button showing the Expression window
    /// </summary>
   public class LiquidPlayGroundButton : ButtonEdit
    {


        /// <summary>
        /// The built-in button is hidden, and the icon button is marked IsDefaultButton, so its
        /// clicks raise DefaultButtonClick.
        /// </summary>
        public LiquidPlayGroundButton()
        {
            DefaultButtonClick += openDropDown;
            IsTextEditable = true;
            AllowDefaultButton = false;

            // create a new button with the expression icon
            ButtonInfo btn = new ButtonInfo
            {
                IsDefaultButton = true,
                Content = new Image { Source = DXImageHelper.GetImageSource("Images/Spreadsheet/DefinedNameUseInFormula_16x16.png") }
        };
            Buttons.Add(btn);
        }

        private void openDropDown(object sender, RoutedEventArgs e)
        {
            var edit = GetOwnerEdit(sender as DependencyObject);
            object rowInfo = PropertyEditorHelper.GetRowInfo(sender);
            // A null row ends the click; a row that does not implement IGenericContextBased falls
            // through the check below, and nothing happens.
            if (rowInfo is null)
            {
                return;
            }
            if (rowInfo is IGenericContextBased genericFilter)
            {
                // The example depends on both the row's DrawContextType and the current expression
                // context. edit.EditValue?.ToString() passes null to the editor when the cell is
                // empty, and the value's text otherwise.
                var ExpW = new AdvancedLiquidEditor(LiquidContextGenerator.GetExample(genericFilter.DrawContextType, MainWindow.ParentWindow.GetExpressionContext()), edit.EditValue?.ToString());
                ExpW.ShowDialog();
                if (ExpW.Success)
                {
                    // ResultString is the value written back, and only after a successful close.
                    edit.EditValue = ExpW.ResultString;
                }
            }           
        }
    }        
}
