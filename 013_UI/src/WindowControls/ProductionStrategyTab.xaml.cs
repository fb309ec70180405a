/*
 * Lets the user manage production strategies: a shared static list of infoProductionPath objects
 * feeds the OC_ProductionPaths grid, and the selected item becomes this control's DataContext, so
 * the step editors bind to it. ProductionStrategyAction is the entry point for toolbar actions;
 * Load reads all paths, checks the licensed count, and either selects the first path or starts
 * creating a new one. Step buttons find their ProductionStep through the button's DataContext and
 * edit the selected path's steps collection in place. AddNewProductionPath adds the new entry to
 * the list and selects it without calling Save.
 */
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.Converter.ExportEntities;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Grid;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using UI.Services;
using UI.windows;
using UI.WindowControls.SAW;

namespace UI.WindowControls
{
    /// <summary>
    /// Interaction logic for ProductionStrategyTab.xaml
    /// </summary>
    public partial class ProductionStrategyTab : UserControl
    {

        public ProductionStrategyTab()
        {
            InitializeComponent();
            // The grid shows the shared static list, and its selection changes drive this
            // control's DataContext through the handler below.
            OC_ProductionPaths.DataContext = infoProductionPath.InfoProductionPaths;
            OC_ProductionPaths.grid.SelectedItemChanged += Grid_SelectedItemChanged;
        }



        private void Grid_SelectedItemChanged(object sender, SelectedItemChangedEventArgs e)
        {
            // This becomes null when nothing is selected, which leaves the step editors with no
            // path to bind to.
            DataContext = SelectedProductionPath;
        }

        /// <summary>
        /// This is null if nothing is selected or the selected item is not an infoProductionPath,
        /// so callers use null checks.
        /// </summary>
        internal infoProductionPath SelectedProductionPath { get => OC_ProductionPaths.SelectedItem as infoProductionPath; }

        /// <summary>
        /// Display all taged production paths
        /// </summary>
        public void LoadProductionPath()
        {
            infoProductionPath.ReadAllProductionPaths();
            

            // Negative licensed amounts are clamped to 0, so a value of -1 with one stored path
            // gives 0 < 1 and shows the message. A null list makes the lifted comparison false, so
            // no message appears. The loaded list is kept either way.
            int maxProductionStrategys = System.Math.Max(MainWindow.Registry.Alx_Content.AmountOfProductionStrategy, 0);
            if (maxProductionStrategys < infoProductionPath.InfoProductionPaths?.Count)
            {
                LocalizationService.ShowInfo("Message_MissingLicense_NoStrategy");
                return;
            }

        }

        internal void ProductionStrategyAction(ActionButtons action)
        {
            switch (action)
            {
                case ActionButtons.None:
                    break;

                case ActionButtons.Save:
                    SelectedProductionPath?.Save();
                    break;

                case ActionButtons.SaveAs:
                    break;

                case ActionButtons.SaveAll:
                    break;

                case ActionButtons.SaveAllAs:
                    break;

                case ActionButtons.Delete:
                    // The handler ignores its arguments, so nulls are passed. The reload
                    // afterwards refreshes the list after the deletion.
                    delete_production_path(null, null);
                    LoadProductionPath();
                    break;

                case ActionButtons.New:
                    int amountProductionStrategies = System.Math.Max(MainWindow.Registry.Alx_Content.AmountOfProductionStrategy, 0);
                    // With a licensed amount of 3, the message appears only once 4 or more paths
                    // exist. At exactly 3 paths, 3 < 3 is false, so one more may still be added.
                    if (MainWindow.Registry != null
                        && amountProductionStrategies < (infoProductionPath.InfoProductionPaths?.Count ?? 0))
                    {
                        LocalizationService.ShowInfo("Message_MissingLicense_MaxReached", amountProductionStrategies.ToString(), "production strategies", "production strategy");
                        break;
                    }

                    AddNewProductionPath();
                    break;
                case ActionButtons.Load:
                    LoadProductionPath();
                    // A null or empty list after loading starts creation of the first strategy.
                    // Otherwise the first entry is selected, and SelectedItemChanged then sets the
                    // DataContext.
                    if ((infoProductionPath.InfoProductionPaths?.Count ?? 0) == 0)
                    {
                        ProductionStrategyAction(ActionButtons.New);
                    }
                    else
                    {
                        OC_ProductionPaths.SelectedItem = infoProductionPath.InfoProductionPaths[0];
                    }
                    break;

                case ActionButtons.Copy:
                    break;

                case ActionButtons.Refresh:
                    LoadProductionPath();
                    break;

                case ActionButtons.edit:
                    break;

                case ActionButtons.CanShutdown:
                    break;

                default:
                    break;
            }

        }

        private void deleteProductionStep(object sender, RoutedEventArgs e)
        {
            var productionStep = GetProductionStepFromButton(sender);
            if (productionStep != null)
            {
                // The step is removed from the selected path's collection; without a selected path
                // nothing happens.
                GetSteps()?.Remove(productionStep);
            }
        }

        private ProductionSteps GetSteps()
        {
            return SelectedProductionPath?.productionPath?.steps;
        }

        private void MoveLeft(object sender, RoutedEventArgs e)
        {
            var productionStep = GetProductionStepFromButton(sender);
            Move(productionStep, -1);
        }

        /// <summary>
        /// The direction is -1 or +1, and moves past either end are ignored. For example, with 3
        /// steps, moving index 2 right gives 3, which is not below 3, so the order stays unchanged.
        /// </summary>
        private void Move(ProductionStep step, int direction)
        {
            var steps = GetSteps();
            int oldIdx = steps.IndexOf(step);
            int newIdx = oldIdx + direction;
            if (newIdx >= 0 && newIdx < steps.Count)
            {
                steps.Move(oldIdx, newIdx);
            }
        }

        private void MoveRight(object sender, RoutedEventArgs e)
        {
            var productionStep = GetProductionStepFromButton(sender);
            Move(productionStep, 1);
        }

        /// <summary>
        /// This returns null unless sender is a SimpleButton whose DataContext is a ProductionStep,
        /// as for buttons inside a step's template.
        /// </summary>
        private ProductionStep GetProductionStepFromButton(object sender)
        {
            if (sender != null)
            {
                if (sender is SimpleButton button)
                {
                    if (button.DataContext is ProductionStep productionStep)
                    {
                        return productionStep;
                    }
                }
            }
            return null;
        }

        private void appendProductionStep(object sender, RoutedEventArgs e)
        {
            // The clicked button's identity picks the step type; any other sender adds nothing.
            if (SelectedProductionPath?.productionPath != null)
            {
                if (sender == SB_appendCncStep)
                {
                    SelectedProductionPath.productionPath.steps.Add(new ProductionStepCNC());
                }
                else if (sender == SB_appendSawStep)
                {
                    SelectedProductionPath.productionPath.steps.Add(new ProductionStepSaw());
                }
                else if (sender == SB_appendEdgebandStep)
                {
                    SelectedProductionPath.productionPath.steps.Add(new ProductionStepEdgeBander());
                }
                else if (sender == SB_appendCncTSStep)
                {
                    SelectedProductionPath.productionPath.steps.Add(new ProductionStepTS());
                }
            }
        }

        private void delete_production_path(object sender, RoutedEventArgs e)
        {
            SelectedProductionPath?.Delete();
        }

        private void Button_ProductionPath_edit_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedProductionPath != null)
            {
                // Opens a modal dialog on the underlying ProductionStrategy of the selected path.
                new ChangeDeepPropertiesItem((SelectedProductionPath?.productionPath)).ShowDialog();
            }
        }


        /// <summary>
        /// Asks for a name until one is given that matches no loaded path's file name. An empty or
        /// cancelled input returns without adding anything.
        /// </summary>
        private void AddNewProductionPath()
        {
            string? name = null;

            // Re-reading first means the uniqueness check and the suggested name use the current
            // files.
            infoProductionPath.ReadAllProductionPaths();

            while (string.IsNullOrEmpty(name))
            {
                string question = UI.Properties.Resources.UI_Dialog_InputBox_EnterName;
                string caption = UI.Properties.Resources.UI_Dialog_InputBox_UniqueNameProductionPath;

                // The suggestion uses the current count, so 2 loaded paths suggest
                // "Productionpath_2".
                name = DevExpress.XtraEditors.XtraInputBox.Show(question, caption, $"Productionpath_{infoProductionPath.InfoProductionPaths?.Count}");

                if (string.IsNullOrEmpty(name))
                {
                    return;
                }

                // Uniqueness is checked against file names without extension, and the comparison
                // ignores letter case.
                if (infoProductionPath.InfoProductionPaths.Any(f => Path.GetFileNameWithoutExtension(f.Path).Equals(name, StringComparison.OrdinalIgnoreCase)))
                {
                    LocalizationService.ShowError("Error_NameAlreadyUsed");
                    // Clearing the name makes the loop ask again.
                    name = null;
                }

            }

            var strategyTyp = SydevanFileType.ASF;
            // With M_RE1 or M_RE2 plus PATH_ADVANCED, the user chooses XML by answering Yes. M_RE1
            // or M_RE2 alone forces XML, and all other cases stay ASF.
            bool mre1 = MainWindow.Registry.isAllowed(Sydevan.CAM.Licensing.licType.M_RE1) || MainWindow.Registry.isAllowed(Sydevan.CAM.Licensing.licType.M_RE2);
            bool mre2 = MainWindow.Registry.isAllowed(Sydevan.CAM.Licensing.licType.PATH_ADVANCED);
            if (mre1 && mre2)
            {
                if (LocalizationService.ShowConfirm("Message_StrategyTypeQuestion", "Title_AdvancedProcessing") == MessageBoxResult.Yes)
                {
                    strategyTyp = SydevanFileType.XML;
                }
            }
            else if (mre1)
            {
                strategyTyp = SydevanFileType.XML;
            }
            

            if (!string.IsNullOrEmpty(name))
            {
                ProductionStrategy prodPath = new ProductionStrategy() { Name = name, InternalType = strategyTyp };
                prodPath.steps = new ProductionSteps();
                ProductionStep step;
                // XML strategies start with a TS step, ASF ones with a CNC step.
                if(strategyTyp != SydevanFileType.ASF)
                {
                    step = new ProductionStepTS();
                    step.Name = "My first step";
                }
                else
                {
                    step = new ProductionStepCNC();
                    step.Name = "My first step";
                }
                prodPath.steps.Add(step);

                // The file path is the template folder plus the name and ".psj", so "Shelf"
                // becomes Shelf.psj there. Selecting the new entry fires SelectedItemChanged,
                // which makes it the DataContext.
                var infoPath = new infoProductionPath(prodPath) { Path = Path.Combine(Sydevan.CAM.Common.Entities.Custom.CustomSettings.Settings.TemplateFolder, name + ".psj") };
                infoProductionPath.InfoProductionPaths.Add(infoPath);
                OC_ProductionPaths.SelectedItem = infoPath;
            }
        }
    }
}
