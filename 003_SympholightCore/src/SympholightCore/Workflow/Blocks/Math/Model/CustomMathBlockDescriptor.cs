using System;
using System.Collections.Generic;
using System.Globalization;
using Mathos.Parser;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Math.Model
{
    /// <summary>
    /// Descriptors of the custom expression block: the expression property, the result port and
    /// the block type. The inputs are not declared here; the block adds one per expression variable.
    /// </summary>
    internal static class CustomMathBlockDescriptor
    {
        public static readonly DoublePortDescriptor Outport =
            new DoublePortDescriptor("Result", "Result", PortDirection.Out, AllowedPortModes.Both);

        public static readonly StringBlockPropertyDescriptor ExpressionProperty =
            new StringBlockPropertyDescriptor("Expression", "Expression", "a + b",
                WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Expression", null);

        public static readonly IBlockType Type = new BlockType("CustomMathBlock",
            SympholightCore.Localization.Engine.BlockNames.CUSTOM_EXPRESSION, true,
            new IPortDescriptor[] { Outport }, new BlockPropertyDescriptor[] { ExpressionProperty });

        /// <summary>
        /// The variables of an expression: every name the parser knows neither as function, operator
        /// nor variable. Numbers, brackets and argument separators are no variables. Unbalanced
        /// brackets throw an <see cref="ArgumentException"/>.
        /// </summary>
        public static HashSet<string> ExtractVariables(string expression, MathParser parser)
        {
            var variables = new HashSet<string>();
            if (string.IsNullOrEmpty(expression))
                return variables;

            int depth = 0;
            foreach (string token in parser.GetTokens(expression))
            {
                if (token == "(")
                {
                    depth++;
                }
                else if (token == ")")
                {
                    if (--depth < 0)
                        throw new ArgumentException("Closing bracket without opening bracket in: " + expression);
                }
                else if (token != "," && !parser.LocalFunctions.ContainsKey(token) && !parser.OperatorList.Contains(token)
                    && !parser.LocalVariables.ContainsKey(token)
                    && (char.IsLetter(token[0]) || token[0] == '_'))
                {
                    variables.Add(token);
                }
                else if (!char.IsLetterOrDigit(token[0]) && token != "," && token != "." && !parser.OperatorList.Contains(token))
                {
                    throw new ArgumentException("Unknown symbol '" + token + "' in: " + expression);
                }
                else if (char.IsDigit(token[0]) && !double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                {
                    throw new ArgumentException("Invalid number '" + token + "' in: " + expression);
                }
            }

            if (depth != 0)
                throw new ArgumentException("Opening bracket without closing bracket in: " + expression);
            return variables;
        }
    }
}
