using System.Globalization;

namespace Sydevan.CAM.Parser.Blocks
{
    /// <summary>
    /// The content of a parsed node. raw holds its text in the Sydevan notation.
    /// </summary>
    public class Block
    {
        public string raw { get; set; }
    }

    /// <summary>
    /// A name: a variable, a field or a constant.
    /// </summary>
    public class Identifier : Block
    {
        public string Name { get; set; }
    }

    public abstract class Literal : Block
    {
    }

    public class DoubleLiteral : Literal
    {
        public double Value { get; set; }
    }

    public class BoolLiteral : Literal
    {
        public bool Value { get; set; }
    }

    public class StringLiteral : Literal
    {
        public string Value { get; set; }
    }

    /// <summary>
    /// An operator applied to the node's children (one for a sign, two otherwise).
    /// </summary>
    public class Operation : Block
    {
        public string Operator { get; set; }
    }

    /// <summary>
    /// A function called with the node's children as arguments.
    /// </summary>
    public class FunctionCall : Block
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// A parenthesised expression: its only child.
    /// </summary>
    public class Group : Block
    {
    }

    internal static class LiteralText
    {
        public static string Of(double value) => value.ToString("R", CultureInfo.InvariantCulture);
    }
}
