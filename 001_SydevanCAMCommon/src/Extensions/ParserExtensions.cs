/*
 * Classifies a parser file node for the common variable-type enum: a node with children or with
 * Identifier content is an expression, and a double, bool or string literal is a constant. Any
 * other content, or a null node, gives UnKnown.
 */
using Sydevan.CAM.Parser;
using Sydevan.CAM.Parser.Blocks;

namespace Sydevan.CAM.Common.Extensions
{
    public static class ParserExtensions
    {
        public static Common.Entities.VariableType GetVariableType(this Parser.FileNode parent)
        {
            // This test runs before the literal switch, so a literal node that has children still
            // counts as an expression.
            if(parent?.HasChildren == true || parent?.content is Identifier)
                    return Common.Entities.VariableType.IsExpression;

          switch (parent?.content)
          {

            case Literal lit:
              switch (lit)
              {
                case DoubleLiteral _:
                case BoolLiteral _:
                case StringLiteral _:
                  return Common.Entities.VariableType.IsConstant;

                default: 
                  return Common.Entities.VariableType.UnKnown;
              }
            default: 
              return Common.Entities.VariableType.UnKnown;
          } 
          
        }
    }
}
