// Stand-in for the AvalonEdit code editor (TextEditor), which no registry serves: a plain WPF text box for
// code that keeps the syntax highlighting it is given; nothing is coloured.
using System.Windows.Controls;
using ICSharpCode.AvalonEdit.Highlighting;

namespace ICSharpCode.AvalonEdit
{
    public class TextEditor : TextBox
    {
        public TextEditor()
        {
            AcceptsReturn = true;
            AcceptsTab = true;
        }

        public IHighlightingDefinition SyntaxHighlighting { get; set; }
    }
}
