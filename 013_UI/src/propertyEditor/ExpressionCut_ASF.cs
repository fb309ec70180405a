/*
 * Presets a CustomExpressionButton with a cut context, TS unless the main window's context is
 * ASF_2D, read once at construction, and sets IsAdvanced.
 */
using Sydevan.CAM.ASF.ExpressionContext;

namespace UI.propertyEditor
{
    internal class ExpressionCut_ASF : CustomExpressionButton
    {
        public ExpressionCut_ASF()
        {
            FilterObject = MainWindow.ParentWindow.GetExpressionContext() != ExpressionEditorEnt.ExpressionContext.ASF_2D ? new JavaScriptCutTsContextCAM() : new JavaScriptCut2DContextCAM();
            IsAdvanced = true;
        }
    }
}
