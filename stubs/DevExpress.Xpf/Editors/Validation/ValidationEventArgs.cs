// Stand-in for the DevExpress WPF editors' validation event arguments, which no registry serves: a
// handler that finds the value wrong sets ErrorContent and ErrorType (or IsValid) and marks it handled.
using System.Windows;
using DevExpress.XtraEditors.DXErrorProvider;

namespace DevExpress.Xpf.Editors.Validation
{
    public delegate void ValidationEventHandler(object sender, ValidationEventArgs e);

    public class ValidationEventArgs : RoutedEventArgs
    {
        public ValidationEventArgs(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }
        public object ErrorContent { get; set; }
        public ErrorType ErrorType { get; set; }

        public bool IsValid
        {
            get { return ErrorType == ErrorType.None; }
            set { ErrorType = value ? ErrorType.None : ErrorType.Default; }
        }
    }
}
