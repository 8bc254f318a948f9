/*
 * Design-time model of a block whose inputs follow a free-form math expression. Each variable
 * found in the expression becomes one interchangeable input, and the input's identifier is the
 * variable name. The constructor builds the inputs for the stored expression. When the expression
 * property is edited, OnPropertyIsChanging works out which variables appeared and which vanished,
 * and OnPropertyChanged then removes and adds the matching inputs. The two diff sets are shared
 * state between those two calls, so for any one edit the changing step must run before the changed
 * step.
 */
using System;
using System.Collections.Generic;
using Torverex.Base;
using Torverex.Contracts.Internal.Threading;
using Mathos.Parser;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Model.StaticFactories;

namespace SympholightCore.Workflow.Blocks.Math.Model
{
	/// <summary>
	/// Class for custom math blocks (advanced)
	/// </summary>
    internal sealed class CustomMathBlock : MathDesignTimeBlock
    {
        /// <summary>
        /// Variables that are in the incoming expression but not in the previous one.
        /// OnPropertyIsChanging fills this set, and OnPropertyChanged uses it as the list of inputs
        /// to add.
        /// </summary>
        private readonly HashSet<string> expressionVariables;

        /// <summary>
        /// Variables of the previous expression that the incoming one no longer uses.
        /// OnPropertyChanged removes their inputs.
        /// </summary>
        private readonly HashSet<string> removedVariables;

        /// <summary>
        /// Variable set of the expression the block currently reflects. Each edit is compared
        /// against it, and it is replaced only once an edit is accepted.
        /// </summary>
        private HashSet<string> modelBlockVariables;

        /// <summary>
        /// Custom Math Blocks require a set of strings corresponding to the variables.
        /// </summary>
        public CustomMathBlock(IDesignTimeWorkflowModel model, double x, double y, Guid registrationIdentifier,
            Guid cloningToken, WorkflowScheduleModes scheduleMode, Guid id)
            : base(model, CustomMathBlockDescriptor.Type, x, y, registrationIdentifier, cloningToken, scheduleMode, id)
        {
            expressionVariables = new HashSet<string>();
            removedVariables = new HashSet<string>();

            IDesignTimeBlockProperty<string> expressionProperty =
                GetProperty<string, string>(CustomMathBlockDescriptor.ExpressionProperty);

            // The block shows its expression text as its display name, and each accepted edit
            // updates it.
            TargetDisplayName = expressionProperty.Value;

            var mathParser = new MathParser(true, true, true);

            // The old set passed below is empty, so every variable of the stored expression gets
            // an input.
            modelBlockVariables = CustomMathBlockDescriptor.ExtractVariables(expressionProperty.Value, mathParser);
            //set inputs
            UpdateInputPorts(new HashSet<string>(), modelBlockVariables);
        }

        #region Dynamics

        /// <summary>
        /// This happens before a property value changes
        /// </summary>
        protected override bool OnPropertyIsChanging(IDesignTimeBlockProperty property, ref object newValue)
        {
            // If the base class vetoes the change, the method stops here, before the diff sets or
            // the variable baseline are touched.
            if (!base.OnPropertyIsChanging(property, ref newValue))
                return false;

            if (property.Descriptor == CustomMathBlockDescriptor.ExpressionProperty)
            {
                // The previous diff is cleared so that a rejected or repeated edit cannot leave
                // stale entries for OnPropertyChanged.
                expressionVariables.Clear();
                removedVariables.Clear();

                var mathParser = new MathParser(true, true, true);

                try
                {
                    // If extraction throws, the catch below returns false and the edit is
                    // rejected. modelBlockVariables and the display name keep their old values,
                    // and the diff sets stay empty.
                    var newExpressionVars = CustomMathBlockDescriptor.ExtractVariables((string) newValue, mathParser);

                    // Added variables are the new set minus the old one. Going from a+b to b+c
                    // puts c here and puts a in removedVariables below, while b keeps its existing
                    // input.
                    foreach (var newExpressionVar in newExpressionVars)
                        if (!modelBlockVariables.Contains(newExpressionVar))
                            expressionVariables.Add(newExpressionVar);

                    // Removed variables are the old set minus the new one.
                    foreach (var potentialVar in modelBlockVariables)
                    {
                        if (!newExpressionVars.Contains(potentialVar))
                        {
                            removedVariables.Add(potentialVar);
                        }
                    }

                    //set the new model!
                    modelBlockVariables = newExpressionVars;
                    TargetDisplayName = (string) newValue;
                }
                catch (Exception) {
                    return false; }
            }

            return true;
        }

        /// <summary>
        /// removes/adds new inputs/outputs based on new math expression
        /// </summary>
        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            // Applies the diff that OnPropertyIsChanging computed for this same edit, so it
            // depends on that call having run first.
            if (property.Descriptor == CustomMathBlockDescriptor.ExpressionProperty)
            {
                VariablesChanged(removedVariables, expressionVariables);
            }

            base.OnPropertyChanged(property);
        }

        #endregion Dynamics

        #region Methods

        /// <summary>
        /// Removes the inputs whose identifier is in oldVariables, then adds inputs for
        /// newVariables.
        /// </summary>
        private void VariablesChanged(HashSet<string> oldVariables, HashSet<string> newVariables)
        {
            var designTimeInputsToRemove = new List<IDesignTimeInterchangeableInput>();

            // Matching inputs are collected first and removed in one call afterwards, so the
            // InterchangeableInputs list is not changed while it is walked by index.
            for (var i = 0; i < this.InterchangeableInputs.Count; i++)
                foreach (var oldVariable in oldVariables)
                {
                    var interchangeableInput = InterchangeableInputs[i];
                    if (interchangeableInput.Identifier == oldVariable)
                        designTimeInputsToRemove.Add(interchangeableInput);
                }

            RemoveInterchangeableInputs(designTimeInputsToRemove);

            //add missing inputs
            UpdateInputPorts(oldVariables, newVariables);
        }

        /// <summary>
        /// Builds one descriptor per variable. Each pairs an input-direction double port with a
        /// double property that defaults to 0, both named by the variable, and all of them are
        /// added in one batch. An empty set adds nothing.
        /// </summary>
        private void UpdateInputPorts(HashSet<string> oldVariables, HashSet<string> newVariables)
        {
            var interchangeableInputsDescriptors = new List<InterchangeableInputDescriptor>();

            foreach (var newVariable in newVariables)
            {
                interchangeableInputsDescriptors.Add(new InterchangeableInputDescriptor(
                    new DoublePortDescriptor(newVariable, newVariable, PortDirection.In, AllowedPortModes.Both),
                    new DoubleBlockPropertyDescriptor(newVariable, newVariable, 0,
                        WorkflowPropertyAccess.DesignTimeRuntimeReadable, BlockCategoryNames.General, null, Workflow.Model.Descriptors.Int64BlockProperty.Type),
                    InterchangeableInputType.Port));
            }
            // Port and property identifiers both equal the variable name, so the runtime block can
            // feed either form into the parser variable of that name.
            AddInterchangeableInputs(CreateDesignTimeInterchangableInputs(interchangeableInputsDescriptors));
        }

        #endregion Methods
    }
}
