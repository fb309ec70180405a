// Stand-in for the DevExpress WPF expression editor (see ExpressionEditorControl.cs): the editor that XAML places,
// with the context it offers and its value; the save command commits the typed text to EditValue.
using System.Windows.Input;
using DevExpress.Xpf.ExpressionEditor;

namespace DevExpress.Xpf.Editors.ExpressionEditor
{
    public partial class ExpressionEditorControl
    {
        public ExpressionEditorContext Context { get; set; }

        public string EditValue
        {
            get { return text.EditValue as string; }
            set { text.EditValue = value; }
        }

        public ICommand SaveCommand => new SaveExpressionCommand(this);

        sealed class SaveExpressionCommand : ICommand
        {
            readonly ExpressionEditorControl owner;

            public SaveExpressionCommand(ExpressionEditorControl owner)
            {
                this.owner = owner;
            }

            public event System.EventHandler CanExecuteChanged { add { } remove { } }

            public bool CanExecute(object parameter) => true;

            public void Execute(object parameter)
            {
                owner.text.EditValue = owner.text.Text;
            }
        }
    }
}
