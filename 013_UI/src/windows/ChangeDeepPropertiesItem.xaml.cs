/*
 * Window that shows the properties of any object passed in by handing it to the property list
 * control; closing is its only other action.
 */
using System.Windows;

namespace UI.windows
{
    public partial class ChangeDeepPropertiesItem : Window
    {
        public object InputObject { get; set; }

        public ChangeDeepPropertiesItem(object obj)
        {
            InputObject = obj;
            InitializeComponent();

            PGCS_PropertyList.input = obj;
        }

        private void SB_Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

    }
}
