/*
 * Presets a CustomExpressionButton with a cuts context object and sets IsAdvanced, whatever the
 * expression context.
 */
using Sydevan.CAM.ASF.ExpressionContext;

namespace UI.propertyEditor
{
    internal class ExpressionCuts_ASF : CustomExpressionButton
    {
        public ExpressionCuts_ASF()
        {
            FilterObject = new JavaScriptCutsContextCAM();
            IsAdvanced = true;


        }
    }
}
