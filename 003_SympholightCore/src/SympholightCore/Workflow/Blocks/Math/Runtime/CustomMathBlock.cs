/*
 * Runtime evaluator of the custom expression block. On each run it copies every numeric property
 * and every input data port into the parser's variables by identifier. It evaluates the stored
 * expression only when no input is still waiting on another block, and writes the result to the
 * output port in that port's numeric type. Changing the expression property swaps the parser's
 * variable set and triggers a new evaluation, while port creation and removal keep the cached
 * output port current.
 */
using Torverex.Contracts;
using Mathos.Parser;
using SympholightCore.Workflow.Blocks.Math.Model;
using SympholightCore.Workflow.DataTypes;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Engine;
using System;
using System.Collections.Generic;
using System.Globalization;
namespace SympholightCore.Workflow.Blocks.Math.Runtime
{
	/// <summary>
	/// Custom math block runtime for advanced features
	/// </summary>
	internal sealed partial class CustomMathBlock : Block
    {

        /// <summary>
        /// One parser per block. Its LocalVariables keep the values from earlier runs until they
        /// are overwritten or removed.
        /// </summary>
        private readonly MathParser mathParser;

        /// <summary>
        /// Cached output port. When it is null, a run evaluates the expression but writes nothing.
        /// </summary>
        private RuntimeDataPort outputPort;
        private string mathExpression;
        /// <summary>
        /// Variables of the current expression, kept so they can be removed from the parser when
        /// the expression changes.
        /// </summary>
        private HashSet<string> mathExpressionVars;

        public CustomMathBlock(RuntimeWorkflowModel model, INotifyInitialized notifyInitialized, Guid cloningToken,
            object registrationModelIdentifier, WorkflowScheduleModes scheduleModes, Guid id)
            : base(model, notifyInitialized, CustomMathBlockDescriptor.Type, cloningToken, registrationModelIdentifier, scheduleModes, id)
        {
            mathParser = new MathParser(true, true, true);
            mathExpressionVars = new HashSet<string>();
            outputPort = GetPort(CustomMathBlockDescriptor.Outport) as RuntimeDataPort;
            // The null-conditional access leaves the expression null when the expression property
            // is missing.
            mathExpression = (string)GetProperty(CustomMathBlockDescriptor.ExpressionProperty)?.Value;
        }

		/// <summary>
		/// Always returns true. A pending input is reported through waitingForBlocks rather than
		/// through the return value, and in that case the expression is not evaluated.
		/// </summary>
		protected override bool RunInternal(object initiator, object initiatorDescriptor,
            RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;

            for (int i = 0; i < Properties.Count; i++)
            {
                // Every property except the expression and the label is treated as a numeric
                // operand named by its identifier.
                RuntimeBlockProperty runtimeBlockProperty = Properties[i];

                //Ignore value of  runtime expression and labels
                if (runtimeBlockProperty.Descriptor != CustomMathBlockDescriptor.ExpressionProperty &&
                    runtimeBlockProperty.Descriptor != ArithmeticalExtensionsMathBlockDescriptors.LabelProperty)
                {
                    // Parsing uses the current culture's separators. With '.' as the decimal
                    // separator and ',' as the group separator, " -1,234.5e2 " gives -123450 and
                    // "5-" gives -5. Text that matches none of the allowed forms throws a
                    // FormatException out of the run.
                    mathParser.LocalVariables[runtimeBlockProperty.Identifier] =
                        Double.Parse(runtimeBlockProperty.Value.ToString(),
                            NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite
                            | NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign
                            | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands
                            | NumberStyles.AllowExponent);
                }
            }

			for (int i = 0; i < Ports.Count; i++)
            {
                // Ports that are not data ports give null and are skipped, and so is the output
                // port.
                RuntimeDataPort port = Ports[i] as RuntimeDataPort;
                if (port != null && port.PortDescriptor != CustomMathBlockDescriptor.Outport)
                {
                    List<RuntimeBlock> newWaitingForBlocks;
                    object value;
                    // Each input reports either a value or the blocks it must wait for. Every
                    // input is read even after one reports a wait, so all pending blocks are
                    // gathered in one pass.
                    port.GetValue(port, out value, out newWaitingForBlocks);

                    //Reschedule needed, math cannot not continue until all ports have a value
                    if (newWaitingForBlocks != null)
                    {
                        // The first wait list is copied, so later AddRange calls do not alter the
                        // list the port returned.
                        if (waitingForBlocks == null)
                            waitingForBlocks = new List<RuntimeBlock>(newWaitingForBlocks);
                        else
                            waitingForBlocks.AddRange(newWaitingForBlocks);
                    }
                    else
                        mathParser.LocalVariables[port.Identifier] =
                            Double.Parse(value.ToString(),
                                NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite
                                | NumberStyles.AllowLeadingSign | NumberStyles.AllowTrailingSign
                                | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands
                                | NumberStyles.AllowExponent);
                }
            }

            // The expression is evaluated only when nothing is pending. A non-null but empty wait
            // list also counts as pending here.
            if (waitingForBlocks == null)
            {
                var result = mathParser.ProgrammaticallyParse(mathExpression , true, true);
                RuntimeDataPort port = outputPort;
                if (port == null)
                    return true;

                // The result is converted to the output port's data type, which can be float,
                // double or Int64. Convert.ToInt64 rounds to the nearest integer with ties to
                // even, so 2.5 becomes 2 and 3.5 becomes 4. Any other data type leaves the port
                // unwritten.
                if (port.DataType == SingleDataType.Instance)
                    port.SetValueFromOwner(this,  (float) result);
                else if (port.DataType == Workflow.Model.Descriptors.DoubleBlockProperty.Type)
                    port.SetValueFromOwner(this, (double)result);
                else if (port.DataType == Workflow.Model.Descriptors.Int64BlockProperty.Type)
                    port.SetValueFromOwner(this,Convert.ToInt64(result));
            }
            return true;
        }


        /// <summary>
        /// Base handling runs first, then any expression swap, then Evaluate, so the evaluation
        /// sees the new expression and its variable set.
        /// </summary>
        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            base.OnPropertyChanged(property);

            if (property.Descriptor == CustomMathBlockDescriptor.ExpressionProperty)
            {
                this.mathExpression = (string)property.Value;

                // The old expression's variables are removed so their values do not stay behind in
                // the parser.
                foreach (var variable in mathExpressionVars)
                {
                    mathParser.LocalVariables.Remove(variable);
                }
                // Each new variable starts at 0.0 until a run fills it from its property or port.
                mathExpressionVars = CustomMathBlockDescriptor.ExtractVariables(mathExpression, mathParser);

                //Set variable of the "Math parser": they should be doubles
                foreach (var variable in mathExpressionVars) 
                    mathParser.LocalVariables[variable] = 0.0;
            }

            // Every property change leads to an evaluation, not only a change to the expression.
            this.Evaluate(property);
        }

        /// <summary>
        /// Tracks the output port as ports are created and removed, so RunInternal always writes to
        /// the current one.
        /// </summary>
        protected override void OnPortCreated(RuntimePort port)
        {
            if (port.PortDescriptor == CustomMathBlockDescriptor.Outport)
                this.outputPort= (RuntimeDataPort)port;
        }

        protected override void OnPortRemoved(RuntimePort port)
        {
            if (port.PortDescriptor == CustomMathBlockDescriptor.Outport)
                this.outputPort = null;
        }
    }
}
