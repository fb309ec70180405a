using System.Collections.Generic;
using System.Linq;
using Sydevan.CAM.Parser.Blocks;

namespace Sydevan.CAM.Parser
{
    /// <summary>
    /// A node of a parsed expression: its content and its child nodes.
    /// </summary>
    public class FileNode
    {
        public Block content { get; set; }

        public string Name { get; set; }

        public FileNode Parent { get; set; }

        public List<FileNode> Children { get; } = new List<FileNode>();

        public bool HasChildren => Children.Count > 0;

        /// <summary>
        /// Writes the node in the Sydevan notation (operators spaced, arguments separated by
        /// " ; ", strings in single quotes) and stores the text in content.raw. A node whose
        /// input could not be parsed gives null.
        /// </summary>
        public string GetSydevanString()
        {
            string text;
            switch (content)
            {
                case DoubleLiteral d:
                    text = LiteralText.Of(d.Value);
                    break;
                case BoolLiteral b:
                    text = b.Value ? "TRUE" : "FALSE";
                    break;
                case StringLiteral s:
                    text = $"'{s.Value}'";
                    break;
                case Identifier i:
                    text = i.Name;
                    break;
                case FunctionCall f:
                    text = $"{f.Name} ({string.Join(" ; ", Children.Select(c => c.GetSydevanString()))})";
                    break;
                case Group _:
                    text = $"({Children[0].GetSydevanString()})";
                    break;
                case Operation o when Children.Count == 1:
                    text = o.Operator + Children[0].GetSydevanString();
                    break;
                case Operation o:
                    text = $"{Children[0].GetSydevanString()} {o.Operator} {Children[1].GetSydevanString()}";
                    break;
                default:
                    return null;
            }
            content.raw = text;
            return text;
        }
    }
}
