/*
 * Edits a saw production post and adds one extra tab for each class-typed property of the post's
 * override configuration. The InfoSawProductionPost is held as DataContext, set through the
 * constructor or SetCurrent. Each time it changes, all tabs after the first four are removed and
 * rebuilt, and each new tab hosts a CGC_splitter bound to that property's value.
 */
using Sydevan.CAM.Common.Entities;
using Sydevan.CAM.CommonExport.Entities.Saws;
using Sydevan.CAM.Generic.Saws;
using Sydevan.CAM.Generic.Saws.Overrides;
using Sydevan.CAM.SDK.Entities;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.LayoutControl;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using static Sydevan.CAM.CommonExport.Entities.Saws.FilterSettings;

namespace UI.WindowControls.SAW
{
    /// <summary>
    /// Interaction logic for SawProductionPostBuilder.xaml
    /// </summary>
    public partial class SawProductionPostBuilder : UserControl
    {


        /// <summary>
        /// This is null when DataContext is unset or of another type; GetCurrent returns it
        /// unchanged.
        /// </summary>
        private UI.infoFiles.Saw.InfoSawProductionPost infoSawProductionPost { get => DataContext as UI.infoFiles.Saw.InfoSawProductionPost; }
        /// <summary>
        /// Default ctor.
        /// </summary>
        /// <param name="context"></param>
        public SawProductionPostBuilder(UI.infoFiles.Saw.InfoSawProductionPost? context = null)
        {
            InitializeComponent();
            DataContext = context;
        }


        internal UI.infoFiles.Saw.InfoSawProductionPost GetCurrent()
        {
            return infoSawProductionPost;
        }

        internal void SetCurrent(UI.infoFiles.Saw.InfoSawProductionPost context)
        {

            DataContext = context;
        }


        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {


            // Without a post nothing is rebuilt, so tabs from the previous context stay.
            if (infoSawProductionPost?.ProductionPost != null)
            {

                OverrideConfiguration? overides = infoSawProductionPost?.ProductionPost?.GetOverrideConfiguration();

                //remove Old Pages
                int firstIndex = 4;
                // The first four tabs are kept. Removing from the end keeps the remaining indices
                // valid.
                while (TC_ProductionPost.Items.Count > firstIndex)
                {
                    TC_ProductionPost.RemoveTabItem(TC_ProductionPost.Items.Count - 1);
                }


                // Reflection walks the configuration's public properties. Only class-typed ones
                // get a tab, and string properties count as classes too.
                foreach (PropertyInfo prop in overides.GetType().GetProperties())
                {
                    //prop == OverideConfig Type
                    if (prop.PropertyType.IsClass)
                    {

                        Grid grid = new Grid() { Margin = new Thickness(1) };
                        // firstIndex keeps counting up, so new tabs get TabIndex 4, 5, 6 and so on
                        // in property order.
                        DXTabItem tab = new DXTabItem()
                        {
                            Header = UiHelper.getName(prop),
                            Content = grid,
                            TabIndex = firstIndex++
                        };

                        customControls.CGC_splitter splitter = new customControls.CGC_splitter() { DataContext = prop.GetValue(overides) };

                        grid.Children.Add(splitter);

                        TC_ProductionPost.Items.Add(tab);

                    }
                }
            }







        }



    }
}
