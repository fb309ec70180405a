namespace UI.ExpressionEditorEnt
{
    /// <summary>
    /// Which data an expression is written against: the R41 operations, the ASF 2D (nesting) or TrueShape
    /// project, or the pre-calculation of a post.
    /// </summary>
    public enum ExpressionContext
    {
        R41,
        ASF_2D,
        ASF_TS,
        preCalc,
    }
}
