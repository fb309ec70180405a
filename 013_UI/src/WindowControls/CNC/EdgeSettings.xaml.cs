/*
 * Code-behind for a user control that only loads its XAML-defined layout in the constructor and
 * holds no other logic.
 */
using System.Windows;
using System.Windows.Controls;

using UI.customControls;

namespace UI.WindowControls.CNC
{
    /// <summary>
    /// Interaction logic for EdgeSettings.xaml
    /// </summary>
    public partial class EdgeSettings : UserControl
    {
        public EdgeSettings()
        {
            InitializeComponent();
        }
    }     
}
