/*
 * Edits a production post held as the control's DataContext. The currentPost property reads that
 * context back, but only as an InfoProductionPost. The constructor wires handlers and builds a
 * drop-down with one button per ConversionType value. Clicking one of those buttons appends the
 * matching step to the post's DrawConversion steps. The remaining handlers re-read visibility
 * bindings after edits in the split-file nesting grid or when the pre-calculation tab is opened.
 */
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.LayoutControl;
using DevExpress.Xpf.PropertyGrid;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Sydevan.CAM.CommonExport.Entities;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.DefaultConvert;
using Sydevan.CAM.DXF.Entities;
using UI.Properties;
using UI.WindowControls.CNC.ProductionPost;
using System.Windows.Controls.Primitives;

namespace UI.WindowControls.CNC.ProductionPost
{
    public partial class CncPPBuilder : UserControl, ICncPpBuilder
    {
        /// <summary>
        /// The cast yields null when the context is empty or of another type, for example a plain
        /// InfoGeneralProductionPost given to SetCurrent.
        /// </summary>
        private InfoProductionPost currentPost
        {
            get
            {
                return this.DataContext as InfoProductionPost;
            }
        }

        public CncPPBuilder(InfoProductionPost context = null)
        {
            InitializeComponent();

            // The context may be null here until TrySet or SetCurrent supplies a post.
            this.DataContext = context;

            this.CPGC_SplitFileNesting.CellValueChanged += CPGC_SplitFileNesting_CellValueChanged;

            // Hides the grid's own new button so that steps are added only through the typed
            // drop-down built in InitConversionButtons.
            this.CG_DrawConversion.B_New_Button.Visibility = System.Windows.Visibility.Collapsed;
            this.CG_DrawConversion.ValueChanged += CG_DrawConversion_ValueChanged;

            this.InitConversionButtons();
        }

        private void CG_DrawConversion_ValueChanged(object sender, RoutedEventArgs e)
        {
            // Any value change in the conversion grid re-invokes the filter on CPGC_Conversion.
            this.CPGC_Conversion.InvokeFilter(this.CPGC_Conversion);
        }

        void InitConversionButtons()
        {
            var dropButton = new DropDownButton()
            {
                Content = Properties.Resources.UI_CncPPBuilder_DropDown_AddNewConversion,
                Glyph = new System.Windows.Media.Imaging.BitmapImage(new Uri("../images/NewIcons/Plus.png", UriKind.Relative)),
            };

            var stackpanel = new StackPanel();

            // There is one button per ConversionType member, ordered by enum value. Each button
            // keeps its value in DataContext, which Add_Button_Click casts back.
            Enum.GetValues<ConversionType>().OrderBy(x => x).ToList().ForEach(x =>
            {
                var but = new SimpleButton()
                {
                    Content = x.ToString(),

                    DataContext = x,
                };
                but.Click += Add_Button_Click; ;
                stackpanel.Children.Add(but);
            });

            dropButton.PopupContent = stackpanel;
            this.CG_DrawConversion.AddButtons.Children.Add(dropButton);
        }

        public void SetCurrent(InfoGeneralProductionPost info)
        {
            // This accepts any InfoGeneralProductionPost, but currentPost and GetCurrent see only
            // InfoProductionPost instances, which is why TrySet filters by type first.
            this.DataContext = info;
        }

        public InfoGeneralProductionPost GetCurrent()
        {
            return currentPost;
        }

        private void CPGC_SplitFileNesting_CellValueChanged(object sender, DevExpress.Xpf.PropertyGrid.CellValueChangedEventArgs args)
        {
            // UpdateTarget re-reads each bound source, so the header and mappings panels show or
            // hide right after a nesting cell is edited.
            var bindHeaderVisibility = BindingOperations.GetBindingExpressionBase(this is null ? null : this.LP_prod_strat_Header, UIElement.VisibilityProperty);
            bindHeaderVisibility.UpdateTarget();

            var bindMarkingVisibility = BindingOperations.GetBindingExpressionBase(this is null ? null : this.LP_prod_strat_default_Mappings, UIElement.VisibilityProperty);
            bindMarkingVisibility.UpdateTarget();
        }

        public bool TrySet(InfoGeneralProductionPost post)
        {
            // Any other type, or null, returns false and leaves the current DataContext unchanged.
            if (post is not null && post is InfoProductionPost)
            {
                SetCurrent(post);
                return true;
            }
            return false;
        }

        private void Add_Button_Click(object sender, RoutedEventArgs e)
        {
            // Relies on the sender being one of the SimpleButtons from InitConversionButtons,
            // whose DataContext holds a ConversionType.
            ConversionType x = (ConversionType)(sender as SimpleButton).DataContext;
            // Expects an InfoProductionPost to be set as DataContext, since its ProductionStrategy
            // is dereferenced directly.
            var info = currentPost;
            // Each enum member maps to one step type appended at the end of the list, for example
            // Pocket adds a DrillToPocket. A member without a case reaches default and throws.
            switch (x)
            {
                case ConversionType.Pocket:
                    info.ProductionStrategy.PreCalc.DrawConversion.Steps.Add(new DrillToPocket());
                    break;
                case ConversionType.GeoPath:
                    info.ProductionStrategy.PreCalc.DrawConversion.Steps.Add(new GeoPathToPocket());
                    break;
                case ConversionType.Groove:
                    info.ProductionStrategy.PreCalc.DrawConversion.Steps.Add(new LineToGroove());
                    break;
                case ConversionType.Milling:
                    info.ProductionStrategy.PreCalc.DrawConversion.Steps.Add(new RectangleToMilling());
                    break;
                case ConversionType.Drill:
                    info.ProductionStrategy.PreCalc.DrawConversion.Steps.Add(new DrillToDrill());
                    break;
                case ConversionType.MillingCicle:
                    info.ProductionStrategy.PreCalc.DrawConversion.Steps.Add(new CircleToMilling());
                    break;
                case ConversionType.GrooveToMilling:
                    info.ProductionStrategy.PreCalc.DrawConversion.Steps.Add(new GrooveToMilling());
                    break;
                case ConversionType.PolygonToGroove:
                    info.ProductionStrategy.PreCalc.DrawConversion.Steps.Add(new PolygonToGroove());
                    break;
                case ConversionType.MillingToMilling:
                    info.ProductionStrategy.PreCalc.DrawConversion.Steps.Add(new MillingToMilling());
                    break;
                default:
                    throw new NotImplementedException($"Add a click event for {x}");
            }
        }

        private void TC_prod_strat_SelectionChanged(object sender, TabControlSelectionChangedEventArgs e)
        {
            // The pocket layout visibility is re-read only after the control has loaded and only
            // when the selected tab becomes the pre-calculation page.
            if (this.IsLoaded && ReferenceEquals(e.NewSelectedItem, this.LP_prod_strat_pre_calc))
            {
                var bindComponent = BindingOperations.GetBindingExpressionBase(G_Pocket_layout, UIElement.VisibilityProperty);
                bindComponent.UpdateTarget();
            }
        }
    }
}
