/*
 * Keeps a block's numbered double input ports in step with its multi-line "values" text. The
 * constructor and every accepted change of that property call GetValues. GetValues reads the
 * bracketed indices from the text, removes input ports whose index is gone and adds ports for new
 * indices. OnPropertyIsChanging checks the whole new text against a pattern and refuses it if it
 * does not match.
 */
namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using log4net;

    using SympholightCore.Workflow.Model;
    using SympholightCore.Workflow.Model.DataTypes;
    using SympholightCore.Workflow.Model.Descriptors;

    internal sealed class ConstantSourceFloatChoiceDesignTimeBlock : BaseConstantSourceFloatDesignTimeBlock
    {
        private readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        public ConstantSourceFloatChoiceDesignTimeBlock(IDesignTimeWorkflowModel workflowModel, double posX, double posY, Guid blockId, Guid tabview, WorkflowScheduleModes scheduleMode, Guid scheduleInstance) :
            base(workflowModel, ConstantSourceFloatChoiceBlock.TYPE, posX, posY, blockId, tabview, scheduleMode, scheduleInstance, null)
        {
            // Builds the ports from the starting property value, then shows that text as the
            // block's display name.
            var valuesProperty = this.GetProperty<string, string>(ConstantSourceFloatChoiceBlock.ValuesChoices);
            GetValues(valuesProperty.Value);
            TargetDisplayName = valuesProperty.Value;
        }

        /// <summary>
        /// Accepts comma-separated bracketed digit runs, each optionally followed by a dot and
        /// digits, such as "[1],[2].5,[3]". Because the pattern is anchored and every group is
        /// optional, it also accepts the empty string.
        /// </summary>
        private static readonly Regex valuesRegex = new Regex(@"^(((\[\d*])(\.(\d+))?)?(,(\[\d*])(\.(\d+))?)*$", RegexOptions.IgnoreCase);
        /// <summary>
        /// Matches an opening bracket, then lazily everything up to the first closing bracket, plus
        /// any further closing brackets. In "[1],[2].5" it finds "[1]" and then "[2]".
        /// </summary>
        private static readonly Regex individialRegex = new Regex(@"\[(.*?]]*)", RegexOptions.IgnoreCase);

        protected override bool OnPropertyIsChanging(IDesignTimeBlockProperty property, ref object newValue)
        {
            if (!base.OnPropertyIsChanging(property, ref newValue))
            {
                return false;
            }

            if (property.Descriptor == ConstantSourceFloatChoiceBlock.ValuesChoices)
            {
                string stringToCheck = (string)newValue;
                Match valuesMatch = valuesRegex.Match(stringToCheck);

                // A failed anchored match reports index 0 and length 0, so the length test rejects
                // any non-empty text that fails. An empty value has length 0 and passes.
                if (valuesMatch.Index != 0 || valuesMatch.Length != stringToCheck.Length)
                {
                    logger.Error("Value must be enclosed by brackets ([1.0],[2.0],[3.0]) displaying 'text' 'text' and or 'text'");

                    return false;
                }
            }
            return true;
        }

        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            if (property.Descriptor == ConstantSourceFloatChoiceBlock.ValuesChoices)
            {
                TargetDisplayName = property.GetTextValue();
                GetValues((string)property.Value);
            }
            base.OnPropertyChanged(property);

        }

        private void GetValues(string blockValues)
        {
            Match individualMatch = individialRegex.Match(blockValues);
            HashSet<int> valuesIndixes = new HashSet<int>();

            while (individualMatch.Success)
            {
                // Strips the surrounding brackets, so "[12]" gives "12" and then 12. Duplicates
                // such as "[1],[1]" collapse in the set to one port, and any ".5" after a bracket
                // is never read.
                string capturedValue = individualMatch.Value.Substring(1, individualMatch.Value.Length - 2);
                int index = int.Parse(capturedValue);
                valuesIndixes.Add(index);
                individualMatch = individualMatch.NextMatch();
            }

            List<IDesignTimePort> portsToRemove = new List<IDesignTimePort>();
            for (int i = 0; i < Ports.Count; i++)
            {
                var port = Ports[i] as IDesignTimeDataPort;
                // Only input data ports are numbered value ports, so the output port is left
                // alone. GetIndex parses each input identifier, such as "value3", back to 3.
                if (port != null && port.Direction == PortDirection.In)
                {
                    int protIdx = ConstantSourceFloatChoiceBlock.GetIndex(port.Identifier);
                    if (!valuesIndixes.Contains(protIdx))
                    {
                        portsToRemove.Add(port);
                    }
                }
            }

            // Removal runs before adding, and ports whose index stays keep their existing port
            // object. For example, with ports value1 and value2 and the text "[1],[3]", value2 is
            // removed, value1 is kept and value3 is added.
            RemovePorts(portsToRemove);

            List<IPortDescriptor> portsToAdd = new List<IPortDescriptor>();
            foreach (int valueIndex in valuesIndixes)
            {
                string valueIdentifier = ConstantSourceFloatChoiceBlock.GetValueString(valueIndex);

                var port = FindPortByIdentifier(valueIdentifier);
                if (port == null)
                {
                    var newPort = new DoublePortDescriptor(valueIdentifier, ConstantSourceFloatChoiceBlock.GetDisplayName(valueIndex), PortDirection.In);
                    newPort.AddAttributes(new PortInputValuesUnqueuedAttribute());
                    portsToAdd.Add(newPort);
                }
            }

            AddPorts(CreateDesignTimePorts(portsToAdd));
        }
    }
}
