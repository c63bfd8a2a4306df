// Stand-in for DevExpress criteria text parsing (the subset of the criteria language the program writes).
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace DevExpress.Data.Filtering
{
    // Reads comparisons (= == != <> < > <= >= Like), "is [not] null", Not/!, And/&&, Or/||, parentheses,
    // 'strings', numbers, true/false/null, #dates#, {guids}, ? parameters and property names (plain, dotted or
    // in brackets).
    internal class CriteriaParser
    {
        /// <summary>
        /// Function calls, In, Between and arithmetic are not read by this stub's parser and end in
        /// a FormatException, whereas the DevExpress criteria parser reads them.
        /// </summary>
        private static readonly Regex token = new Regex(@"'(?:[^']|'')*'|\[[^\]]*\]|#[^#]*#|\{[^}]*\}|==|!=|<>|<=|>=|&&|\|\||\d+(?:\.\d+)?|[\w^]+(?:\.\w+)*|\S");
        private static readonly string[] signs = { "==", "=", "!=", "<>", "<=", ">=", "<", ">", "like" };
        private static readonly BinaryOperatorType[] types =
        {
            BinaryOperatorType.Equal, BinaryOperatorType.Equal, BinaryOperatorType.NotEqual, BinaryOperatorType.NotEqual,
            BinaryOperatorType.LessOrEqual, BinaryOperatorType.GreaterOrEqual, BinaryOperatorType.Less, BinaryOperatorType.Greater, BinaryOperatorType.Like
        };
        private readonly string[] tokens;
        private readonly object[] parameters;
        private int position;
        private int parameterIndex;

        public CriteriaParser(string text, object[] parameters)
        {
            this.parameters = parameters ?? new object[0];
            tokens = token.Matches(text).Cast<Match>().Select(m => m.Value).ToArray();
        }

        public CriteriaOperator ParseAll()
        {
            CriteriaOperator result = ParseGroup(0);
            if (position < tokens.Length)
            {
                throw new FormatException("Unexpected '" + tokens[position] + "' in criteria.");
            }
            return result;
        }

        private bool Accept(params string[] words)
        {
            bool found = position < tokens.Length && words.Any(w => string.Equals(tokens[position], w, StringComparison.OrdinalIgnoreCase));
            position += found ? 1 : 0;
            return found;
        }

        // Level 0 reads Or groups of level 1, which reads And groups of negations.
        private CriteriaOperator ParseGroup(int level)
        {
            CriteriaOperator first = level == 0 ? ParseGroup(1) : ParseNot();
            GroupOperator group = null;
            while (level == 0 ? Accept("||", "or") : Accept("&&", "and"))
            {
                group = group ?? new GroupOperator(level == 0 ? GroupOperatorType.Or : GroupOperatorType.And, first);
                group.Operands.Add(level == 0 ? ParseGroup(1) : ParseNot());
            }
            return group ?? first;
        }

        private CriteriaOperator ParseNot()
        {
            if (Accept("!", "not"))
            {
                return new UnaryOperator(UnaryOperatorType.Not, ParseNot());
            }
            CriteriaOperator left = ParseOperand();
            if (Accept("is"))
            {
                bool negate = Accept("not");
                if (!Accept("null"))
                {
                    throw new FormatException("'null' expected after 'is' in criteria.");
                }
                CriteriaOperator isNull = new UnaryOperator(UnaryOperatorType.IsNull, left);
                return negate ? new UnaryOperator(UnaryOperatorType.Not, isNull) : isNull;
            }
            for (int i = 0; i < signs.Length; i++)
            {
                if (Accept(signs[i]))
                {
                    return new BinaryOperator(left, ParseOperand(), types[i]);
                }
            }
            return left;
        }

        private CriteriaOperator ParseOperand()
        {
            if (position >= tokens.Length)
            {
                throw new FormatException("The criteria ends too early.");
            }
            string text = tokens[position++];
            string inner = text.Length > 1 ? text.Substring(1, text.Length - 2) : text;
            switch (text[0])
            {
                case '(':
                    CriteriaOperator group = ParseGroup(0);
                    if (!Accept(")"))
                    {
                        throw new FormatException("')' expected in criteria.");
                    }
                    return group;
                case '?':
                    if (parameterIndex >= parameters.Length)
                    {
                        throw new FormatException("Too few parameters for the criteria.");
                    }
                    return new OperandValue(parameters[parameterIndex++]);
                case '\'':
                    return new OperandValue(inner.Replace("''", "'"));
                case '#':
                    return new OperandValue(DateTime.Parse(inner, CultureInfo.InvariantCulture));
                case '{':
                    return new OperandValue(new Guid(inner));
                case '[':
                    return new OperandProperty(inner);
            }
            if (char.IsDigit(text[0]))
            {
                long number;
                return new OperandValue(!long.TryParse(text, out number) ? decimal.Parse(text, CultureInfo.InvariantCulture)
                    : number > int.MaxValue ? (object)number : (int)number);
            }
            string word = text.ToLowerInvariant();
            if (word == "null" || word == "true" || word == "false")
            {
                return new OperandValue(word == "null" ? null : (object)(word == "true"));
            }
            if (char.IsLetter(text[0]) || text[0] == '_' || text[0] == '^')
            {
                return new OperandProperty(text);
            }
            throw new FormatException("Unexpected '" + text + "' in criteria.");
        }
    }
}
