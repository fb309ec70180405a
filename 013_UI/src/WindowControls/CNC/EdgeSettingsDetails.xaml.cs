/*
 * Adds a drop-down of edge tool types to a tool grid and shows or hides the edit panels for a
 * CncEdgeStrategy bound as DataContext. The drop-down holds one button per EdgeToolType value, and
 * each button carries its value in DataContext. A click turns that value into a new tool object
 * and appends it to the strategy's EdgeSettings.Tools. Both the settings grid and the tool grid
 * are visible only while the strategy's Mode is Advanced. This is checked again on every cell
 * value change and every data context change.
 */
using Sydevan.CAM.CommonExport.Entities.Machines.Edge;
using Sydevan.CAM.CommonExport.Entities.Machines.Edge.Tools;

using DevExpress.Xpf.PropertyGrid;

using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

using UI.customControls;

namespace UI.WindowControls.CNC
{
    /// <summary>
    /// Interaction logic for EdgeSettingsDetails.xaml
    /// </summary>
    public partial class EdgeSettingsDetails : UserControl
    {
        public EdgeSettingsDetails()
        {
            InitializeComponent();
            // Hides the grid's own new button, because the typed drop-down built next is the way
            // to add edge tools here.
            CG_Tools.B_New_Button.Visibility = Visibility.Collapsed;
            InitToolButtons();
        }

        private void InitToolButtons()
        {
            DevExpress.Xpf.Core.DropDownButton add = new()
            {
                Content = Properties.Resources.UI_EdgeSettingsDetails_DropDown_AddNewEdgeTool,
                Glyph = new BitmapImage(new Uri("../images/NewIcons/Plus.png", UriKind.Relative))
            };

            StackPanel stackpanel = new();
            // Builds one button per enum member in ascending value order. DataContext stores the
            // enum value so the click handler can read it back without parsing the label.
            Enum.GetValues<EdgeToolType>()
                .OrderBy(x => x)
                .ToList()
                .ForEach(x =>
                {
                    DevExpress.Xpf.Core.SimpleButton toolButton = new()
                    {
                        Content = x.ToString(),
                        DataContext = x
                    };
                    toolButton.Click += this.Add_Button_Click;
                    stackpanel.Children.Add(toolButton);
                });
            add.PopupContent = stackpanel;

            CG_Tools.AddButtons.Children.Add(add);
        }

        private void Add_Button_Click(object sender, RoutedEventArgs e)
        {
            // The cast expects a SimpleButton made in InitToolButtons, whose DataContext holds an
            // EdgeToolType.
            EdgeToolType type = (EdgeToolType)((sender as DevExpress.Xpf.Core.SimpleButton).DataContext);
            var collection = (this.DataContext as CncEdgeStrategy)?.EdgeSettings?.Tools;
            // If no strategy is bound, or it has no edge settings or tool collection, the click
            // does nothing.
            if (collection == null) { return; }

            switch (type)
            {
                case EdgeToolType.Blow: collection.Add(new BlowTool());
                    break;
                case EdgeToolType.Apply: collection.Add(new ApplyEdgeTool());
                    break;
                case EdgeToolType.Flush: collection.Add(new FlushTrimTool());
                    break;
                case EdgeToolType.CutOff: collection.Add(new CutOffTool());
                    break;
                // Every enum member gets a button, so a member without a case here throws when its
                // button is clicked.
                default: throw new NotSupportedException($"The edge tool of type {type} is not supported");
            }
        }

        private void CustomPropertyGridControl_CellValueChanged(object sender, CellValueChangedEventArgs args)
        {
            var settings = this.DataContext as CncEdgeStrategy;
            // Advanced mode shows both panels. Any other mode, or a DataContext that is not a
            // CncEdgeStrategy, collapses them.
            if (settings != null && settings.Mode == Sydevan.CAM.CommonExport.Entities.Machines.Edge.Tools.EdgeMode.Advanced)
            {
                PGCS_EdgeSettings.Visibility = Visibility.Visible;
                CG_Tools.Visibility = Visibility.Visible;
                return;
            };
            PGCS_EdgeSettings.Visibility = Visibility.Collapsed;
            CG_Tools.Visibility = Visibility.Collapsed;
        }

        private void CustomPropertyGridControl_DataContextChanged(object s, DependencyPropertyChangedEventArgs e)
        {
            // The handler reads only DataContext and never its arguments, so passing null re-runs
            // the visibility check for the newly bound strategy.
            this.CustomPropertyGridControl_CellValueChanged(s, null);
        }
    }
}
