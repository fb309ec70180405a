/*
 * Presets a CustomExpressionButton with a project context object and sets IsAdvanced, whatever the
 * expression context.
 */
using Sydevan.CAM.ASF.ExpressionContext;

namespace UI.propertyEditor
{
    class ExpressionProject_ASF : CustomExpressionButton
    {
        public ExpressionProject_ASF()
        {
            FilterObject = new JavaScriptProjectContextCAM();
            IsAdvanced = true;
        }
    }
}
