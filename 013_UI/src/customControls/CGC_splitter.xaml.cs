/*
 * Code-behind for a user control that loads its XAML in the constructor and exposes a
 * PropertyChanged event raised through OnPropertyChanged, which defaults the property name to the
 * calling member.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace UI.customControls
{
    public partial class CGC_splitter : UserControl, INotifyPropertyChanged
    {
        public CGC_splitter()
        {
            InitializeComponent();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
