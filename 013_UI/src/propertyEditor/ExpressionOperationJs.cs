/*
 * Presets a CustomExpressionButton with the object that getBaseObject returns for a new
 * ResultOptimizerOperation, and sets IsAdvanced.
 */
using Sydevan.CAM.ASF.ExpressionContext;
using Sydevan.CAM.Common.Entities.InputOpti;

namespace UI.propertyEditor
{
    internal class ExpressionOperationJs : CustomExpressionButton
    {
        public ExpressionOperationJs()
        {
            FilterObject = new ResultOptimizerOperation().getBaseObject();
            IsAdvanced = true;
        }
    }
}
