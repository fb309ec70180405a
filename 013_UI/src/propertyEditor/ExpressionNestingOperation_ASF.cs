/*
 * Presets a CustomExpressionButton with a nesting-operation context object and sets IsAdvanced,
 * whatever the main window's expression context is.
 */
using Sydevan.CAM.ASF.ExpressionContext;

namespace UI.propertyEditor
{
    internal class ExpressionNestingOperation_ASF : CustomExpressionButton
    {
        public ExpressionNestingOperation_ASF()
        {
            FilterObject =new JavaScriptNestingOperationContextCAM();
            IsAdvanced = true;


        }
    }
}
