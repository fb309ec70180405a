/*
 * Defines a user control whose constructor writes a warning to the Serilog log and then loads the
 * control's layout from XAML.
 */
using Sydevan.CAM.SDK;
using DevExpress.Xpf.Docking;
using System.Windows;
using System.Windows.Controls;

namespace UI.windows
{
    /// <summary>
    /// Logique d'interaction pour DecodeProgressBar.xaml
    /// </summary>
    public partial class DecodeProgressBar : UserControl
    {
        public DecodeProgressBar()
        {
            // This runs before InitializeComponent, so the entry is written even if loading the
            // XAML throws.
            Serilog.Log.Warning("Booting up the splashscreen");
            InitializeComponent();
        }
    }
}
