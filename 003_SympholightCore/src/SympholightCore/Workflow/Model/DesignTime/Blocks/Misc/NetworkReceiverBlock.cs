/*
 * Keeps the design-time network receiver block's dynamic outputs in step with its two hidden
 * configuration properties. When either property changes, the block parses the comma-separated
 * port ids and crosses them with the group ids when any are set. For each result it derives an id
 * and a display name from Base64-decoded parts. It then rebuilds its port list: ports that are
 * neither dynamic data ports nor event outputs are kept, matching existing ports are reused, and
 * missing ones are created as active data outputs or event outputs. One SetPorts call then
 * replaces the current ports.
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
    internal sealed class NetworkReceiverBlock : DesignTimeBlock
    {
        #region Constructors
        public NetworkReceiverBlock(IDesignTimeWorkflowModel parentModel, double x, double y, Guid moduleId, Guid typeId, WorkflowScheduleModes scheduleMode, Guid id)
            : base(parentModel, Workflow.Blocks.Misc.Model.NetworkReceiverBlock.Type, x, y, moduleId, typeId, scheduleMode, id, 80)
        {
        }
        #endregion

        #region Overrides of DesignTimeBlock

        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            base.OnPropertyChanged(property);

            if (property.Descriptor == Workflow.Blocks.Misc.Model.NetworkReceiverBlock.ConfiguredPorts
                || property.Descriptor == Workflow.Blocks.Misc.Model.NetworkReceiverBlock.ConfiguredGroups)
            {
                string deviceConnectorPortIds = GetPropertyValue<string, string>(Workflow.Blocks.Misc.Model.NetworkReceiverBlock.ConfiguredPorts);
                string groupIds = GetPropertyValue<string, string>(Workflow.Blocks.Misc.Model.NetworkReceiverBlock.ConfiguredGroups);
                
                List<Tuple<string, string>> idsWithNames = new List<Tuple<string, string>>();

                // With no groups, each configured id is used as it stands, and its name is decoded
                // from the text after the first two characters. For example, "DIPxyz" keeps that
                // id and is named by decoding "Pxyz". Entries without a DIP or DEP prefix are kept
                // here, but they match neither branch of the port loop below.
                if (string.IsNullOrEmpty(groupIds))
                {
                    idsWithNames.AddRange(deviceConnectorPortIds
                        .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(x => new Tuple<string, string>(x, Base64.Decode(x.Substring(2), Encoding.UTF8))));
                }
                else
                {
                    foreach (var groupId in groupIds.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        foreach (var deviceConnectorPortId in deviceConnectorPortIds.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            // With groups, every group is crossed with every DIP- or DEP-prefixed
                            // port, so 2 groups and 3 such ports give 6 entries. Other ports are
                            // dropped.
                            if (deviceConnectorPortId.StartsWith("DIP", StringComparison.Ordinal)
                                || deviceConnectorPortId.StartsWith("DEP", StringComparison.Ordinal))
                            {
                                string groupName = Base64.Decode(groupId, Encoding.UTF8);
                                string portName = Base64.Decode(deviceConnectorPortId.Substring(2), Encoding.UTF8);

                                // The id joins the three-letter prefix, the group id, a dash and
                                // the port text from index 2. For example, group "G1" with
                                // "DIPxyz" gives "DIPG1-Pxyz". The name is the decoded group and
                                // the decoded port joined by a dot.
                                idsWithNames.Add(new Tuple<string, string>($"{deviceConnectorPortId.Substring(0, 3)}{groupId}-{deviceConnectorPortId.Substring(2)}", $"{groupName}.{portName}"));
                            }
                        }
                    }


                }

                // Starts from the current ports minus the dynamic data ports and event outputs, so
                // ports that are no longer configured disappear once SetPorts applies the new
                // list.
                List<IDesignTimePort> ports = new List<IDesignTimePort>(Ports.Where(x => !(x is DesignTimeDynamicDataPort) && !(x is DesignTimeEventOutPort)));
                
                foreach (var (id, name) in idsWithNames)
                {
                    if (id.StartsWith("DIP", StringComparison.Ordinal))
                    {
                        // Dropping two characters turns "DIPG1-Pxyz" into "PG1-Pxyz". An existing
                        // data port with that id is reused rather than recreated.
                        string dotnetPortId = id.Substring(2);

                        if (GetPort(dotnetPortId) is DesignTimeDataPort dt)
                            ports.Add(dt);

                        else
                        {
                            // A new data output is active and is given the constant-block data
                            // types in the reverse order of ConstantBlockDescriptors.DataTypes.
                            List<IPortDescriptor> descs = new List<IPortDescriptor>
                                                        {
                                                            new DynamicPortDescriptor(dotnetPortId, name, PortDirection.Out, AllowedPortModes.Active, null, 1, 1, Enumerable.Reverse(ConstantBlockDescriptors.DataTypes).ToArray()),
                                                        };

                            ports.AddRange(CreateDesignTimePorts(descs));
                        }
                    }
                    else if (id.StartsWith("DEP", StringComparison.Ordinal))
                    {
                        string dotnetPortId = id.Substring(2);

                        if (GetPort(dotnetPortId) is DesignTimeEventOutPort dt)
                            ports.Add(dt);

                        else
                        {
                            List<IPortDescriptor> descs = new List<IPortDescriptor>
                                                        {
                                                            new EventOutPortDescriptor(dotnetPortId, name, null),
                                                        };

                            ports.AddRange(CreateDesignTimePorts(descs));
                        }
                    }
                }

                SetPorts(ports);
            }
        }
        #endregion
    }
}
