/*
 * Bundles a generated script context and the current input text (ExpressionContext) with a Ui list
 * of InfoObject groups; the internal constructor sets only the input, leaving Context and Ui null.
 */
using System.Collections.Generic;

namespace UI.Expressions
{
    public class ExpressionContext
    {
        public string Context { get; set; }
        public string Input { get; set; } = string.Empty;
    }

    public class Context
    {
        public ExpressionContext Expression { get; set; }

        public List<InfoObject> Ui { get; set; }

        public Context()
        {
        }

        internal Context(string input)
        {
            Expression = new ExpressionContext { Input = input };
        }
    }

}
