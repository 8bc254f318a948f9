// Stand-in for the Mathos.Parser library: evaluates arithmetic expressions such as
// "2 * (a + 1) ^ 2" with named variables, functions like max(a, b) and the comparison
// operators, written from what the Sympholight workflow blocks call.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text;

namespace Mathos.Parser
{
    /// <summary>
    /// Parses and evaluates expressions. Variables and functions can be added through
    /// <see cref="LocalVariables"/> and <see cref="LocalFunctions"/>.
    /// </summary>
    public class MathParser
    {
        private readonly CultureInfo culture;

        public MathParser(bool loadPreDefinedFunctions = true, bool loadPreDefinedOperators = true, bool loadPreDefinedVariables = true, CultureInfo cultureInfo = null)
        {
            culture = cultureInfo ?? CultureInfo.InvariantCulture;
            if (loadPreDefinedOperators)
            {
                OperatorList.AddRange(new[] { "^", "%", "/", "*", "-", "+", ">", "<", "≥", "≤", "≠", "=" });
            }
            if (loadPreDefinedFunctions)
            {
                LocalFunctions["abs"] = x => Math.Abs(x[0]);
                LocalFunctions["sqrt"] = x => Math.Sqrt(x[0]);
                LocalFunctions["pow"] = x => Math.Pow(x[0], x[1]);
                LocalFunctions["root"] = x => Math.Pow(x[0], 1.0 / x[1]);
                LocalFunctions["rem"] = x => Math.IEEERemainder(x[0], x[1]);
                LocalFunctions["exp"] = x => Math.Exp(x[0]);
                LocalFunctions["log"] = x => x.Length == 2 ? Math.Log(x[0], x[1]) : Math.Log(x[0]);
                LocalFunctions["sin"] = x => Math.Sin(x[0]);
                LocalFunctions["cos"] = x => Math.Cos(x[0]);
                LocalFunctions["tan"] = x => Math.Tan(x[0]);
                LocalFunctions["asin"] = x => Math.Asin(x[0]);
                LocalFunctions["acos"] = x => Math.Acos(x[0]);
                LocalFunctions["atan"] = x => Math.Atan(x[0]);
                LocalFunctions["round"] = x => Math.Round(x[0]);
                LocalFunctions["floor"] = x => Math.Floor(x[0]);
                LocalFunctions["ceil"] = x => Math.Ceiling(x[0]);
                LocalFunctions["max"] = x => { var r = x[0]; foreach (var v in x) r = Math.Max(r, v); return r; };
                LocalFunctions["min"] = x => { var r = x[0]; foreach (var v in x) r = Math.Min(r, v); return r; };
            }
            if (loadPreDefinedVariables)
            {
                LocalVariables["pi"] = Math.PI;
                LocalVariables["e"] = Math.E;
            }
        }

        /// <summary>
        /// Variables the expressions may use, by name.
        /// </summary>
        public Dictionary<string, double> LocalVariables { get; } = new Dictionary<string, double>();

        /// <summary>
        /// Functions the expressions may call, by name; each gets its arguments as an array.
        /// </summary>
        public Dictionary<string, Func<double[], double>> LocalFunctions { get; } = new Dictionary<string, Func<double[], double>>();

        /// <summary>
        /// The binary operators the parser knows.
        /// </summary>
        public List<string> OperatorList { get; } = new List<string>();

        /// <summary>
        /// Evaluates the expression as written.
        /// </summary>
        public double Parse(string mathExpression)
        {
            var tokens = Tokenize(mathExpression);
            int position = 0;
            double result = ParseComparison(tokens, ref position);
            if (position != tokens.Count)
            {
                throw new ArgumentException("Unexpected token '" + tokens[position] + "'.");
            }
            return result;
        }

        /// <summary>
        /// Evaluates the expression after taking out comments ("#{...}#" and "#" to the line end)
        /// and, when asked, writing implied multiplications out ("2x" is "2*x").
        /// </summary>
        public double ProgrammaticallyParse(string mathExpression, bool correctExpression = true, bool identifyComments = true)
        {
            if (identifyComments)
            {
                mathExpression = RemoveComments(mathExpression);
            }
            if (correctExpression)
            {
                var tokens = Tokenize(mathExpression);
                var corrected = new StringBuilder();
                for (int i = 0; i < tokens.Count; i++)
                {
                    if (i > 0 && NeedsImpliedProduct(tokens[i - 1], tokens[i]))
                    {
                        corrected.Append('*');
                    }
                    corrected.Append(tokens[i]);
                }
                mathExpression = corrected.ToString();
            }
            return Parse(mathExpression);
        }

        /// <summary>
        /// Splits the expression into numbers, names, operators, brackets and commas.
        /// </summary>
        public ReadOnlyCollection<string> GetTokens(string mathExpression)
        {
            return Tokenize(mathExpression).AsReadOnly();
        }

        private List<string> Tokenize(string expression)
        {
            var tokens = new List<string>();
            int i = 0;
            while (i < expression.Length)
            {
                char c = expression[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (char.IsDigit(c) || c == '.')
                {
                    int start = i;
                    while (i < expression.Length && (char.IsDigit(expression[i]) || expression[i] == '.'))
                        i++;
                    if (i < expression.Length && (expression[i] == 'e' || expression[i] == 'E') && i + 1 < expression.Length
                        && (char.IsDigit(expression[i + 1]) || ((expression[i + 1] == '-' || expression[i + 1] == '+') && i + 2 < expression.Length && char.IsDigit(expression[i + 2]))))
                    {
                        i += 2;
                        while (i < expression.Length && char.IsDigit(expression[i]))
                            i++;
                    }
                    tokens.Add(expression.Substring(start, i - start));
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    int start = i;
                    while (i < expression.Length && (char.IsLetterOrDigit(expression[i]) || expression[i] == '_'))
                        i++;
                    tokens.Add(expression.Substring(start, i - start));
                }
                else
                {
                    tokens.Add(c.ToString());
                    i++;
                }
            }
            return tokens;
        }

        private static string RemoveComments(string expression)
        {
            var result = new StringBuilder();
            int i = 0;
            while (i < expression.Length)
            {
                if (expression[i] == '#')
                {
                    if (i + 1 < expression.Length && expression[i + 1] == '{')
                    {
                        int end = expression.IndexOf("}#", i + 2, StringComparison.Ordinal);
                        i = end < 0 ? expression.Length : end + 2;
                    }
                    else
                    {
                        int end = expression.IndexOf('\n', i);
                        i = end < 0 ? expression.Length : end;
                    }
                }
                else
                {
                    result.Append(expression[i]);
                    i++;
                }
            }
            return result.ToString();
        }

        private bool NeedsImpliedProduct(string previous, string current)
        {
            bool previousIsValue = IsNumber(previous) || previous == ")" || (IsName(previous) && !LocalFunctions.ContainsKey(previous));
            bool currentStartsValue = current == "(" || IsName(current) || IsNumber(current);
            return previousIsValue && currentStartsValue && !(IsNumber(previous) && IsNumber(current));
        }

        private static bool IsNumber(string token)
        {
            return token.Length > 0 && (char.IsDigit(token[0]) || token[0] == '.');
        }

        private static bool IsName(string token)
        {
            return token.Length > 0 && (char.IsLetter(token[0]) || token[0] == '_');
        }

        private double ParseComparison(List<string> tokens, ref int position)
        {
            double left = ParseSum(tokens, ref position);
            while (position < tokens.Count && IsOperator(tokens[position], ">", "<", "≥", "≤", "≠", "="))
            {
                string op = tokens[position++];
                double right = ParseSum(tokens, ref position);
                switch (op)
                {
                    case ">": left = left > right ? 1 : 0; break;
                    case "<": left = left < right ? 1 : 0; break;
                    case "≥": left = left >= right ? 1 : 0; break;
                    case "≤": left = left <= right ? 1 : 0; break;
                    case "≠": left = left != right ? 1 : 0; break;
                    default: left = left == right ? 1 : 0; break;
                }
            }
            return left;
        }

        private double ParseSum(List<string> tokens, ref int position)
        {
            double left = ParseProduct(tokens, ref position);
            while (position < tokens.Count && IsOperator(tokens[position], "+", "-"))
            {
                string op = tokens[position++];
                double right = ParseProduct(tokens, ref position);
                left = op == "+" ? left + right : left - right;
            }
            return left;
        }

        private double ParseProduct(List<string> tokens, ref int position)
        {
            double left = ParseUnary(tokens, ref position);
            while (position < tokens.Count && IsOperator(tokens[position], "*", "/", "%"))
            {
                string op = tokens[position++];
                double right = ParseUnary(tokens, ref position);
                left = op == "*" ? left * right : op == "/" ? left / right : left % right;
            }
            return left;
        }

        private double ParseUnary(List<string> tokens, ref int position)
        {
            if (position < tokens.Count && (tokens[position] == "-" || tokens[position] == "+"))
            {
                string op = tokens[position++];
                double value = ParseUnary(tokens, ref position);
                return op == "-" ? -value : value;
            }
            return ParsePower(tokens, ref position);
        }

        private double ParsePower(List<string> tokens, ref int position)
        {
            double value = ParseOperand(tokens, ref position);
            if (position < tokens.Count && IsOperator(tokens[position], "^"))
            {
                position++;
                // Right associative: 2^3^2 is 2^(3^2).
                double exponent = ParseUnary(tokens, ref position);
                value = Math.Pow(value, exponent);
            }
            return value;
        }

        private double ParseOperand(List<string> tokens, ref int position)
        {
            if (position >= tokens.Count)
            {
                throw new ArgumentException("The expression ends too early.");
            }
            string token = tokens[position++];
            if (token == "(")
            {
                double value = ParseComparison(tokens, ref position);
                Expect(tokens, ref position, ")");
                return value;
            }
            if (IsNumber(token))
            {
                return double.Parse(token, NumberStyles.Float, culture);
            }
            if (IsName(token))
            {
                Func<double[], double> function;
                if (position < tokens.Count && tokens[position] == "(" && LocalFunctions.TryGetValue(token, out function))
                {
                    position++;
                    var arguments = new List<double>();
                    if (position < tokens.Count && tokens[position] != ")")
                    {
                        arguments.Add(ParseComparison(tokens, ref position));
                        while (position < tokens.Count && (tokens[position] == "," || tokens[position] == ";"))
                        {
                            position++;
                            arguments.Add(ParseComparison(tokens, ref position));
                        }
                    }
                    Expect(tokens, ref position, ")");
                    return function(arguments.ToArray());
                }
                double variable;
                if (LocalVariables.TryGetValue(token, out variable))
                {
                    return variable;
                }
                throw new ArgumentException("The variable or function '" + token + "' is not known.");
            }
            throw new ArgumentException("Unexpected token '" + token + "'.");
        }

        private bool IsOperator(string token, params string[] operators)
        {
            return OperatorList.Contains(token) && Array.IndexOf(operators, token) >= 0;
        }

        private static void Expect(List<string> tokens, ref int position, string token)
        {
            if (position >= tokens.Count || tokens[position] != token)
            {
                throw new ArgumentException("'" + token + "' expected.");
            }
            position++;
        }
    }
}
