/*
 * Code-behind for a progress user control; its constructor only loads the XAML layout through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;

namespace Sydevan.UI
{
    /// <summary>
    /// Interaction logic for LongRunningProgress.xaml
    /// </summary>
    public partial class LongRunningProgress : UserControl
    {
        public LongRunningProgress()
        {
            InitializeComponent();
        }        
    }
}
