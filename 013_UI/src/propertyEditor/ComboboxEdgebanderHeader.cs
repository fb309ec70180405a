/*
 * An editable DevExpress combo box for choosing an edgebander header. Its item list is reloaded
 * from EdgeBanderControl.GetAllHeaders every time the control gets focus, not once when it is
 * built. Typed text is not validated on input, so a value that is not in the list can still be
 * entered.
 */
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using Sydevan.CAM.Converter;
using Sydevan.CAM.CommonImport.Entities;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PostProcMapping;
using Sydevan.XML;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.Filters;
using Sydevan.CAM.CommonExport.Interfaces;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation;
using Sydevan.CAM.CommonImport;
using Sydevan.CAM.Common.Entities.InputOpti;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.OnionSkins;
using Sydevan.CAM.Common.Entities.HeaderFooter;
using Sydevan.CAM.Common.Entities;
using UI.windows.WebBased;
using Sydevan.CAM.Common.Entities.Custom;
using Sydevan.CAM.CommonExport.Entities.Machines.MachSettings;
using netDxf.Entities;
using UI.windows;
using Sydevan.CAM.CommonExport.Entities.ProductionPosts.PreCalculation.SplitFiles;
using Sydevan.CAM.CommonExport.Entities.EdgeBanders;
using UI.Properties;
using UI.WindowControls;

namespace UI.propertyEditor
{
    public class ComboboxEdgebanderHeader : ComboBoxEdit
    {

        #region ComboBoxEdit
        public ComboboxEdgebanderHeader()
        {
            GotFocus += openDropDown;
            IsTextEditable = true;
            ValidateOnTextInput = false;
        }

        private void openDropDown(object sender, RoutedEventArgs e)
        {
            // ItemsSource is replaced on every focus, so headers added since the last focus appear
            // in the list. Despite its name, the handler does not open the drop-down.
            ItemsSource = EdgeBanderControl.GetAllHeaders();
        }
        #endregion
    }
}
