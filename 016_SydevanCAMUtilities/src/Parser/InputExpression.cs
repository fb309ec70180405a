/*
 * Turns one line of the Sydevan notation into a FileNode tree by recursive descent. ProcessNode
 * wraps a private ExpressionParser whose methods each parse one precedence level and call the next
 * tighter one, down to primary for single values. All of them share one cursor, pos, over the
 * trimmed text, and each skips spaces before it reads. Every node is built by make, which records
 * the node's source span as content.raw and links its children to it. Errors surface as
 * FormatException, which ProcessNode either lets through or turns into a placeholder node.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Sydevan.CAM.Parser.Blocks;

namespace Sydevan.CAM.Parser
{
    /// <summary>
    /// Parses an expression of the Sydevan notation into a tree of <see cref="FileNode"/>s:
    /// numbers, 'text' or "text", TRUE/FALSE, names, NAME (arg ; arg) calls, parentheses and the
    /// operators = &lt;&gt; &lt; &gt; &lt;= &gt;= &amp; + - * / ^ (lowest to highest). A leading "=" is dropped.
    /// </summary>
    public static class InputExpression
    {
        public enum SupportedLanguages
        {
            Sydevan
        }

        /// <summary>
        /// Parses the input. Input that does not parse throws a FormatException, or, with
        /// ignoreErrors, gives a node whose content has no raw text.
        /// </summary>
        public static FileNode ProcessNode(string input, SupportedLanguages language, string name, FileNode parent, bool ignoreErrors)
        {
            try
            {
                // Null input is parsed as empty text. Primary then throws "Unexpected end", so
                // null follows the same error path as any malformed input.
                var parser = new ExpressionParser(input ?? string.Empty);
                var node = parser.Parse();
                node.Name = name;
                node.Parent = parent;
                return node;
            }
            catch (FormatException) when (ignoreErrors)
            {
                // The placeholder holds a plain Block with null raw and no children, and
                // GetSydevanString gives null for it.
                return new FileNode { content = new Block(), Name = name, Parent = parent };
            }
        }

        private class ExpressionParser
        {
            private readonly string text;
            private int pos;

            public ExpressionParser(string input)
            {
                // Only one leading "=" is removed. Spaces after it are passed over later by
                // skipSpaces.
                text = input.Trim();
                if (text.StartsWith("="))
                    text = text.Substring(1);
            }

            public FileNode Parse()
            {
                var node = comparison();
                skipSpaces();
                // The whole text must be consumed. "1 2" parses 1, stops at '2' and throws here.
                if (pos < text.Length)
                    throw new FormatException($"Unexpected '{text[pos]}' at {pos} in {text}");
                return node;
            }

            /// <summary>
            /// The levels run from loosest to tightest. Two-character operators are listed before
            /// their one-character prefixes because Array.Find takes the first match, so in
            /// "a&lt;=b" the operator found is "&lt;=", not "&lt;".
            /// </summary>
            private FileNode comparison() => binary(additive, "<>", "<=", ">=", "=", "<", ">");
            private FileNode additive() => binary(term, "+", "-", "&");
            private FileNode term() => binary(power, "*", "/");
            private FileNode power() => binary(unary, "^");

            /// <summary>
            /// Parses a left-associative chain: each new operator wraps the tree built so far as
            /// its left child. So "8-2-1" becomes (8-2)-1 and "2^3^2" becomes (2^3)^2. start is
            /// kept so that each Operation's raw runs from its leftmost operand.
            /// </summary>
            private FileNode binary(Func<FileNode> next, params string[] operators)
            {
                int start = pos;
                var left = next();
                while (true)
                {
                    skipSpaces();
                    string op = Array.Find(operators, o => string.CompareOrdinal(text, pos, o, 0, o.Length) == 0);
                    if (op == null)
                        return left;
                    pos += op.Length;
                    var right = next();
                    left = make(new Operation { Operator = op }, start, left, right);
                }
            }

            /// <summary>
            /// A sign binds tighter than ^ because power calls unary, so "-2^2" is (-2)^2. Signs
            /// nest: "--1" gives two Operation nodes with one child each.
            /// </summary>
            private FileNode unary()
            {
                skipSpaces();
                int start = pos;
                if (pos < text.Length && (text[pos] == '-' || text[pos] == '+'))
                {
                    var op = text[pos++].ToString();
                    return make(new Operation { Operator = op }, start, unary());
                }
                return primary();
            }

            private FileNode primary()
            {
                skipSpaces();
                if (pos >= text.Length)
                    throw new FormatException($"Unexpected end of {text}");
                int start = pos;
                char c = text[pos];
                if (c == '(')
                {
                    pos++;
                    var inner = comparison();
                    expect(')');
                    return make(new Group(), start, inner);
                }
                if (c == '\'' || c == '"')
                {
                    // Text ends at the next quote of the same kind, with no escape, so 'a"b' gives
                    // a"b. An unmatched quote throws.
                    int end = text.IndexOf(c, pos + 1);
                    if (end < 0)
                        throw new FormatException($"Unclosed text at {pos} in {text}");
                    var value = text.Substring(pos + 1, end - pos - 1);
                    pos = end + 1;
                    return make(new StringLiteral { Value = value }, start);
                }
                // Digits and dots are gathered freely and an optional exponent after them.
                // TryParse then rejects forms such as "1.2.3".
                if (char.IsDigit(c) || c == '.')
                {
                    while (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '.'))
                        pos++;
                    if (pos < text.Length && (text[pos] == 'e' || text[pos] == 'E'))
                    {
                        pos++;
                        if (pos < text.Length && (text[pos] == '+' || text[pos] == '-'))
                            pos++;
                        while (pos < text.Length && char.IsDigit(text[pos]))
                            pos++;
                    }
                    if (!double.TryParse(text.Substring(start, pos - start), NumberStyles.Float, CultureInfo.InvariantCulture, out double number))
                        throw new FormatException($"Invalid number at {start} in {text}");
                    return make(new DoubleLiteral { Value = number }, start);
                }
                // After the first character a name may also hold digits, dots, $ and @, so
                // "Part.Width" is a single Identifier.
                if (char.IsLetter(c) || c == '_' || c == '$' || c == '@')
                {
                    while (pos < text.Length && (char.IsLetterOrDigit(text[pos]) || text[pos] == '_' || text[pos] == '.' || text[pos] == '$' || text[pos] == '@'))
                        pos++;
                    var word = text.Substring(start, pos - start);
                    // TRUE and FALSE are matched in any case, so "true" is a BoolLiteral and not a
                    // name.
                    if (word.Equals("TRUE", StringComparison.OrdinalIgnoreCase) || word.Equals("FALSE", StringComparison.OrdinalIgnoreCase))
                        return make(new BoolLiteral { Value = word.Equals("TRUE", StringComparison.OrdinalIgnoreCase) }, start);
                    // afterWord keeps the end of the name. If no '(' follows, the spaces skipped
                    // while looking for it are given back, so the Identifier's span ends at the
                    // word.
                    int afterWord = pos;
                    skipSpaces();
                    if (pos < text.Length && text[pos] == '(')
                    {
                        pos++;
                        var args = new List<FileNode>();
                        skipSpaces();
                        // Empty parentheses give a call with no arguments. A separator right
                        // before ')', as in "F(1;)", throws because primary meets ')'.
                        if (pos < text.Length && text[pos] == ')')
                            pos++;
                        else
                        {
                            while (true)
                            {
                                args.Add(comparison());
                                skipSpaces();
                                // ';' and ',' both separate arguments, so "F(1,2)" and "F(1;2)"
                                // parse alike.
                                if (pos < text.Length && (text[pos] == ';' || text[pos] == ','))
                                {
                                    pos++;
                                    continue;
                                }
                                expect(')');
                                break;
                            }
                        }
                        return make(new FunctionCall { Name = word }, start, args.ToArray());
                    }
                    pos = afterWord;
                    return make(new Identifier { Name = word }, start);
                }
                throw new FormatException($"Unexpected '{c}' at {pos} in {text}");
            }

            private FileNode make(Block content, int start, params FileNode[] children)
            {
                // raw is the trimmed source slice from start to pos, so it keeps the input's own
                // spacing and quotes. GetSydevanString instead rebuilds the text in its own
                // spacing.
                content.raw = text.Substring(start, pos - start).Trim();
                var node = new FileNode { content = content };
                foreach (var child in children)
                {
                    child.Parent = node;
                    node.Children.Add(child);
                }
                return node;
            }

            /// <summary>
            /// Spaces before the expected character are allowed, so "( 1 )" closes correctly.
            /// </summary>
            private void expect(char c)
            {
                skipSpaces();
                if (pos >= text.Length || text[pos] != c)
                    throw new FormatException($"Expected '{c}' at {pos} in {text}");
                pos++;
            }

            private void skipSpaces()
            {
                while (pos < text.Length && char.IsWhiteSpace(text[pos]))
                    pos++;
            }
        }
    }
}
