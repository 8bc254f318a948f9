/*
 * Keeps the design-time network sender block's dynamic inputs in step with its hidden
 * ConfiguredPorts and ConfiguredGroups properties. When either one changes, the comma-separated
 * port ids become id and name pairs, crossed with the group ids when any are set. Each pair
 * becomes a passive data input or an event input. Existing ports with a matching id are reused,
 * ports that are neither dynamic data ports nor event inputs are kept, and SetPorts replaces the
 * whole list at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using A;
using Torverex.Base.Utils;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Model.DesignTime.Blocks.Misc
{
    internal sealed class NetworkSenderBlock : DesignTimeBlock
    {
        #region Constructors
        public NetworkSenderBlock(IDesignTimeWorkflowModel parentModel, double x, double y, Guid moduleId, Guid typeId, WorkflowScheduleModes scheduleMode, Guid id)
            : base(parentModel, Workflow.Blocks.Misc.Model.NetworkSenderBlock.Type, x, y, moduleId, typeId, scheduleMode, id, 80)
        {
        }
        #endregion

        #region Overrides of DesignTimeBlock

        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            // The base handling runs first. The rebuild below reacts only to the two configuration
            // properties, so other property changes leave the ports alone.
            base.OnPropertyChanged(property);

            if (property.Descriptor == Workflow.Blocks.Misc.Model.NetworkSenderBlock.ConfiguredPorts
                || property.Descriptor == Workflow.Blocks.Misc.Model.NetworkSenderBlock.ConfiguredGroups)
            {
                string ports = GetPropertyValue<string, string>(Workflow.Blocks.Misc.Model.NetworkSenderBlock.ConfiguredPorts);
                string groups = GetPropertyValue<string, string>(Workflow.Blocks.Misc.Model.NetworkSenderBlock.ConfiguredGroups);

                List<Tuple<string, string>> idsWithNames = new List<Tuple<string, string>>();

                // A null or empty groups value uses each port id directly, naming it by
                // Base64-decoding the text from index 2. Entries with neither a DIP nor a DEP
                // prefix go into the list but create no port.
                if (string.IsNullOrEmpty(groups))
                {
                    idsWithNames.AddRange(ports
                        .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(x => new Tuple<string, string>(x, Base64.Decode(x.Substring(2), Encoding.UTF8))));
                }
                else
                {
                    foreach (var groupId in groups.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        foreach (var deviceConnectorPortId in ports.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            // Only DIP and DEP entries are crossed with groups. For example,
                            // groups "G1,G2" with ports "DIPa,DEPb" yield four entries.
                            if (deviceConnectorPortId.StartsWith("DIP", StringComparison.Ordinal)
                                || deviceConnectorPortId.StartsWith("DEP", StringComparison.Ordinal))
                            {
                                string groupName = Base64.Decode(groupId, Encoding.UTF8);
                                string portName = Base64.Decode(deviceConnectorPortId.Substring(2), Encoding.UTF8);

                                // Group "G1" with port "DEPb" gives the id "DEPG1-Pb" and a name
                                // made of the decoded group and the decoded "Pb", joined by a dot.
                                idsWithNames.Add(new Tuple<string, string>($"{deviceConnectorPortId.Substring(0, 3)}{groupId}-{deviceConnectorPortId.Substring(2)}", $"{groupName}.{portName}"));
                            }
                        }
                    }
                }
                
                // Keeps the enable ports and any other fixed ports. Dynamic data ports and event
                // inputs are rebuilt below, so any that are no longer configured are removed by
                // SetPorts.
                List<IDesignTimePort> curPorts = new List<IDesignTimePort>(Ports.Where(x => !(x is DesignTimeDynamicDataPort) && !(x is DesignTimeEventInPort)));
                
                foreach (var (id, desc) in idsWithNames)
                {
                    if (id.StartsWith("DIP", StringComparison.Ordinal))
                    {
                        // Dropping two characters turns "DIPG1-Pb" into "PG1-Pb". A data port that
                        // already has that id is reused; otherwise a passive input with the
                        // reversed data type list is created.
                        string dotnetPortId = id.Substring(2);

                        if (GetPort(dotnetPortId) is DesignTimeDataPort dt)
                            curPorts.Add(dt);

                        else
                        {
                            List<IPortDescriptor> descs = new List<IPortDescriptor> 
                                                        { 
                                                            new DynamicPortDescriptor(dotnetPortId, desc, PortDirection.In,
                                                            AllowedPortModes.Passive, null, 1, 1, Enumerable.Reverse(ConstantBlockDescriptors.DataTypes).ToArray()), 
                                                        };

                            curPorts.AddRange(CreateDesignTimePorts(descs));
                        }
                    }
                    else if (id.StartsWith("DEP", StringComparison.Ordinal))
                    {
                        // Event ids follow the same rule. Only an existing DesignTimeEventInPort
                        // is reused, so a port of another kind with this id leads to a new event
                        // input.
                        string dotnetPortId = id.Substring(2);

                        if (GetPort(dotnetPortId) is DesignTimeEventInPort dt)
                            curPorts.Add(dt);

                        else
                        {
                            List<IPortDescriptor> descs = new List<IPortDescriptor>
                                                            {
                                                                new EventInPortDescriptor(dotnetPortId, desc, null),
                                                            };

                            curPorts.AddRange(CreateDesignTimePorts(descs));
                        }
                    }
                }

                SetPorts(curPorts);
            }
        }

        #endregion
    }
}
