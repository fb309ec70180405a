/*
 * Lets the user fill in an IInfoFile through a property grid bound to the object's GetContext()
 * result, and reports the outcome in IsValid for the caller.
 */
using UI.infoFiles;

namespace UI.windows {
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media.Animation;


    /// <summary>
    /// Interaction logic for AddNewExportEntity.xaml
    /// </summary>
    public partial class AddNewExportEntity : Window {
        private IInfoFile input;
        public AddNewExportEntity(IInfoFile comp) {
            this.InitializeComponent();
            PGCS.HideMainObject = true;
            // Insert code required on object creation below this point.
            input = comp;
            PGCS.DataContext = input?.GetContext();
        }

        private void acceptButton_Click(object sender, RoutedEventArgs e)
        {
            IsValid = input.Validate();
            if (!IsValid)
            {
                // A failed validation deletes the input before the window closes; Cancel only sets
                // IsValid false and deletes nothing.
                input.Delete();
            }
            Close();
        }

        public bool IsValid { get; set; }
        

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            IsValid = false;
            Close();
        }
    }
}
