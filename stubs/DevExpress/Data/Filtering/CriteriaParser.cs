// Stand-in for DevExpress.Data's criteria language parser (not served by any registry).
// Grammar, lowest precedence first:
//   or      := and (("Or" | "||") and)*
//   and     := not (("And" | "&&") not)*
//   not     := ("Not" | "!") not | compare
//   compare := sum [ op sum | "Is" ["Not"] "Null" | ["Not"] "In" "(" list ")"
//                  | ["Not"] "Between" "(" sum "," sum ")" | ["Not"] "Like" sum ]      op: = == != <> < <= > >=
//   sum     := product (("+" | "-") product)*
//   product := unary (("*" | "/" | "%") unary)*
//   unary   := "-" unary | primary
//   primary := 'text' | number | #date# | True | False | Null | ? | [path] | path | name "(" list ")" | "(" or ")"
// Keywords are case-insensitive; a quote inside a string is doubled.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace DevExpress.Data.Filtering
{
    internal sealed class CriteriaParser
    {
        enum Kind { End, Name, Property, Value, Symbol }

        readonly string text;
        readonly object[] parameters;
        int pos, parameterIndex;
        Kind kind;
        string token;
        object value;

        public CriteriaParser(string text, object[] parameters)
        {
            this.text = text;
            this.parameters = parameters ?? new object[0];
            Next();
        }

        public CriteriaOperator ParseAll()
        {
            var result = ParseOr();
            if (kind != Kind.End)
            {
                throw Error("Unexpected '" + token + "'");
            }
            return result;
        }

        CriteriaOperator ParseOr()
        {
            var left = ParseAnd();
            while (IsKeyword("or") || IsSymbol("||"))
            {
                Next();
                left = new BinaryNode { Op = "or", Left = left, Right = ParseAnd() };
            }
            return left;
        }

        CriteriaOperator ParseAnd()
        {
            var left = ParseNot();
            while (IsKeyword("and") || IsSymbol("&&"))
            {
                Next();
                left = new BinaryNode { Op = "and", Left = left, Right = ParseNot() };
            }
            return left;
        }

        CriteriaOperator ParseNot()
        {
            if (IsKeyword("not") || IsSymbol("!"))
            {
                Next();
                return new UnaryNode { Op = "not", Operand = ParseNot() };
            }
            return ParseCompare();
        }

        CriteriaOperator ParseCompare()
        {
            var left = ParseSum();
            switch (kind == Kind.Symbol ? token : null)
            {
                case "=": case "==": case "!=": case "<>": case "<": case "<=": case ">": case ">=":
                    string op = token == "==" ? "=" : token == "<>" ? "!=" : token;
                    Next();
                    return new BinaryNode { Op = op, Left = left, Right = ParseSum() };
            }
            if (IsKeyword("is"))
            {
                Next();
                bool negate = TakeKeyword("not");
                Expect("null");
                CriteriaOperator isNull = new UnaryNode { Op = "isnull", Operand = left };
                return negate ? new UnaryNode { Op = "not", Operand = isNull } : isNull;
            }
            bool not = TakeKeyword("not");
            CriteriaOperator result;
            if (TakeKeyword("in"))
            {
                result = new InNode { Operand = left, Values = ParseList() };
            }
            else if (TakeKeyword("between"))
            {
                var bounds = ParseList();
                if (bounds.Count != 2)
                {
                    throw Error("Between needs two values");
                }
                result = new BetweenNode { Operand = left, Low = bounds[0], High = bounds[1] };
            }
            else if (TakeKeyword("like"))
            {
                result = new BinaryNode { Op = "like", Left = left, Right = ParseSum() };
            }
            else if (not)
            {
                throw Error("Expected In, Between or Like after Not");
            }
            else
            {
                return left;
            }
            return not ? new UnaryNode { Op = "not", Operand = result } : result;
        }

        CriteriaOperator ParseSum()
        {
            var left = ParseProduct();
            while (IsSymbol("+") || IsSymbol("-"))
            {
                string op = token;
                Next();
                left = new BinaryNode { Op = op, Left = left, Right = ParseProduct() };
            }
            return left;
        }

        CriteriaOperator ParseProduct()
        {
            var left = ParseUnary();
            while (IsSymbol("*") || IsSymbol("/") || IsSymbol("%"))
            {
                string op = token;
                Next();
                left = new BinaryNode { Op = op, Left = left, Right = ParseUnary() };
            }
            return left;
        }

        CriteriaOperator ParseUnary()
        {
            if (IsSymbol("-"))
            {
                Next();
                return new UnaryNode { Op = "minus", Operand = ParseUnary() };
            }
            return ParsePrimary();
        }

        CriteriaOperator ParsePrimary()
        {
            CriteriaOperator result;
            switch (kind)
            {
                case Kind.Value:
                    result = new ValueNode { Value = value };
                    break;
                case Kind.Property:
                    result = new PropertyNode { Path = token };
                    break;
                case Kind.Name:
                    string name = token;
                    Next();
                    if (IsSymbol("("))
                    {
                        return new FunctionNode { Name = name, Operands = ParseList() };
                    }
                    switch (name.ToLowerInvariant())
                    {
                        case "true": return new ValueNode { Value = true };
                        case "false": return new ValueNode { Value = false };
                        case "null": return new ValueNode { Value = null };
                    }
                    return new PropertyNode { Path = name };
                case Kind.Symbol when token == "?":
                    if (parameterIndex >= parameters.Length)
                    {
                        throw Error("Too few parameters");
                    }
                    result = new ValueNode { Value = parameters[parameterIndex++] };
                    break;
                case Kind.Symbol when token == "(":
                    Next();
                    result = ParseOr();
                    if (!IsSymbol(")"))
                    {
                        throw Error("Expected ')'");
                    }
                    break;
                default:
                    throw Error(kind == Kind.End ? "Unexpected end" : "Unexpected '" + token + "'");
            }
            Next();
            return result;
        }

        /// <summary>"(" [or ("," or)*] ")"</summary>
        List<CriteriaOperator> ParseList()
        {
            if (!IsSymbol("("))
            {
                throw Error("Expected '('");
            }
            Next();
            var list = new List<CriteriaOperator>();
            if (!IsSymbol(")"))
            {
                list.Add(ParseOr());
                while (IsSymbol(","))
                {
                    Next();
                    list.Add(ParseOr());
                }
            }
            if (!IsSymbol(")"))
            {
                throw Error("Expected ')'");
            }
            Next();
            return list;
        }

        bool IsSymbol(string s) => kind == Kind.Symbol && token == s;

        bool IsKeyword(string s) => kind == Kind.Name && string.Equals(token, s, StringComparison.OrdinalIgnoreCase);

        bool TakeKeyword(string s)
        {
            if (!IsKeyword(s))
            {
                return false;
            }
            Next();
            return true;
        }

        void Expect(string keyword)
        {
            if (!TakeKeyword(keyword))
            {
                throw Error("Expected " + keyword);
            }
        }

        /// <summary>
        /// Errors are FormatException here, where DevExpress throws its CriteriaParserException.
        /// </summary>
        Exception Error(string message) => new FormatException(message + " at " + pos + " in criteria: " + text);

        void Next()
        {
            while (pos < text.Length && char.IsWhiteSpace(text[pos]))
            {
                pos++;
            }
            value = null;
            if (pos >= text.Length)
            {
                kind = Kind.End;
                token = "";
                return;
            }
            char c = text[pos];
            int start = pos;
            if (c == '\'' || c == '"')
            {
                var sb = new StringBuilder();
                pos++;
                while (true)
                {
                    if (pos >= text.Length)
                    {
                        throw Error("Unterminated string");
                    }
                    if (text[pos] == c)
                    {
                        if (pos + 1 < text.Length && text[pos + 1] == c)
                        {
                            sb.Append(c);
                            pos += 2;
                            continue;
                        }
                        pos++;
                        break;
                    }
                    sb.Append(text[pos++]);
                }
                Set(Kind.Value, text.Substring(start, pos - start), sb.ToString());
            }
            else if (c == '#' || c == '[')
            {
                // A path followed by a bracketed filter, as in [Orders][[Qty] > 0].Count(), is not
                // read as an aggregate here: the first ']' ends the second token as "[Qty" and
                // ParseAll fails on it, while DevExpress reads it as a filtered collection.
                int end = text.IndexOf(c == '#' ? '#' : ']', pos + 1);
                if (end < 0)
                {
                    throw Error("Unterminated " + c);
                }
                string inner = text.Substring(pos + 1, end - pos - 1);
                pos = end + 1;
                if (c == '#')
                {
                    Set(Kind.Value, inner, DateTime.Parse(inner, CultureInfo.InvariantCulture));
                }
                else
                {
                    Set(Kind.Property, inner.Trim(), null);
                }
            }
            else if (char.IsDigit(c) || (c == '.' && pos + 1 < text.Length && char.IsDigit(text[pos + 1])))
            {
                while (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '.'))
                {
                    pos++;
                }
                if (pos < text.Length && (text[pos] == 'e' || text[pos] == 'E'))
                {
                    pos++;
                    if (pos < text.Length && (text[pos] == '+' || text[pos] == '-'))
                    {
                        pos++;
                    }
                    while (pos < text.Length && char.IsDigit(text[pos]))
                    {
                        pos++;
                    }
                }
                string number = text.Substring(start, pos - start);
                char suffix = pos < text.Length ? char.ToLowerInvariant(text[pos]) : ' ';
                object parsed;
                var inv = CultureInfo.InvariantCulture;
                switch (suffix)
                {
                    case 'm': parsed = decimal.Parse(number, NumberStyles.Float, inv); pos++; break;
                    case 'f': parsed = float.Parse(number, inv); pos++; break;
                    case 'd': parsed = double.Parse(number, inv); pos++; break;
                    case 'l': parsed = long.Parse(number, inv); pos++; break;
                    default:
                        if (number.IndexOfAny(new[] { '.', 'e', 'E' }) >= 0)
                        {
                            parsed = double.Parse(number, inv);
                        }
                        else if (int.TryParse(number, NumberStyles.None, inv, out int i))
                        {
                            parsed = i;
                        }
                        else
                        {
                            parsed = long.Parse(number, inv);
                        }
                        break;
                }
                Set(Kind.Value, number, parsed);
            }
            else if (char.IsLetter(c) || c == '_')
            {
                while (pos < text.Length && (char.IsLetterOrDigit(text[pos]) || text[pos] == '_' || text[pos] == '.'))
                {
                    pos++;
                }
                Set(Kind.Name, text.Substring(start, pos - start), null);
            }
            else
            {
                string two = pos + 1 < text.Length ? text.Substring(pos, 2) : null;
                if (two == "==" || two == "!=" || two == "<>" || two == "<=" || two == ">=" || two == "&&" || two == "||")
                {
                    pos += 2;
                    Set(Kind.Symbol, two, null);
                }
                else if ("=<>!+-*/%(),?".IndexOf(c) >= 0)
                {
                    pos++;
                    Set(Kind.Symbol, c.ToString(), null);
                }
                else
                {
                    // Characters such as '&', '|' alone, '^' and '~' end in an error here;
                    // DevExpress reads them as bitwise operators.
                    throw Error("Unexpected character '" + c + "'");
                }
            }
        }

        void Set(Kind kind, string token, object value)
        {
            this.kind = kind;
            this.token = token;
            this.value = value;
        }
    }
}
