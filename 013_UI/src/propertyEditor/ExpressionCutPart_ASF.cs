/*
 * Presets a CustomExpressionButton with a cut-part context: the TS one unless the main window is
 * in ASF_2D, which gets the 2D one.
 */
using Sydevan.CAM.ASF.ExpressionContext;

namespace UI.propertyEditor
{
    internal class ExpressionCutPart_ASF : CustomExpressionButton
    {
        public ExpressionCutPart_ASF()
        {
            // The context is read once, when the button is constructed.
            FilterObject = MainWindow.ParentWindow.GetExpressionContext() != ExpressionEditorEnt.ExpressionContext.ASF_2D ? new JavaScriptCutPartTsContextCAM() : new JavaScriptCutPart2DContextCAM();
            IsAdvanced = true;
        }
    }
}
