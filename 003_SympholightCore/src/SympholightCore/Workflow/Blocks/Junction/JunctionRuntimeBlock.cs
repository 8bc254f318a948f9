/*
 * Lets one value or one signal fan out across a block's ports. A run first looks up the data input
 * port; if it exists, its value is read and, once nothing upstream is awaited, copied by
 * DistributeValue to every other data port whose type matches the source's. If that port is
 * missing, the block looks up the signal input and starts every startable port instead. A block
 * with neither port reports the run as not handled.
 */
using System;
using System.Collections.Generic;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using A;
using Torverex.Utils;
using SignalPort = SympholightCore.Workflow.Engine.RuntimeEventInPort;
using DoubleBlockProperty = SympholightCore.Workflow.Model.Descriptors.DoubleBlockProperty;
using LongBlockProperty = SympholightCore.Workflow.Model.Descriptors.Int64BlockProperty;
using StringBlockProperty = SympholightCore.Workflow.Model.Descriptors.StringBlockProperty;
using BooleanBlockProperty = SympholightCore.Workflow.Model.Descriptors.BoolBlockProperty;
using DateTimeBlockProperty = SympholightCore.Workflow.Model.Descriptors.DateTimeBlockProperty;

namespace SympholightCore.Workflow.Blocks.Junction
{
    internal sealed class JunctionRuntimeBlock : RuntimeBlock
    {
        public JunctionRuntimeBlock(
                                    RuntimeWorkflowModel owner,
                                    INotifyInitialized notifier,
                                    Guid blockID,
                                    object blockDescriptorInstance,
                                    WorkflowScheduleModes scheduleMode,
                                    Guid scheduleModeGroupId)
            : base(owner,
                   notifier,
                   JunctionBlockDescriptors.Type,
                   blockID,
                   blockDescriptorInstance,
                   scheduleMode,
                   scheduleModeGroupId,
                   null)
        {
        }

        protected override bool RunInternal(
                                            object initiator,
                                            object initiatorDescriptor,
                                            RuntimePort remoteInitiator,
                                            out List<RuntimeBlock> waitingForBlocks,
                                            ref bool blockRequestedReschedule
                                            )
        {
            // Stays false only when neither lookup finds a port, and becomes the run's return
            // value.
            bool handled = false;
            waitingForBlocks = null;

            RuntimeDataPort inputPort = this.GetPort(OPS.K(89447)) as RuntimeDataPort;
            if (inputPort != null)
            {
                handled = true;
                object value;
                // The port's waiting list is handed straight out as this run's waitingForBlocks.
                inputPort.GetValue(inputPort, out value, out waitingForBlocks);
                // No value is distributed while upstream blocks are still awaited; a later run
                // reads the port again.
                if (waitingForBlocks == null)
                {
                    DistributeValue(inputPort, value);
                }
            }
            else
            {
                SignalPort signalPort = this.GetPort(OPS.K(65305)) as SignalPort;
                if (signalPort != null)
                {
                    handled = true;
                    // Each port that implements IEngineStartable is started; all other ports are
                    // skipped.
                    for (int i = 0; i < Ports.Count; i++)
                    {
                        IEngineStartable startable = Ports[i] as IEngineStartable;
                        startable?.TryStart();
                    }
                }
            }

            return handled;
        }

        /// <summary>
        /// Passes the value of the source port on to all other ports, depending on its data type.
        /// </summary>
        private void DistributeValue(RuntimeDataPort sourcePort, object value)
        {
            // Picks the generic copy by the source's data type: double, long, string, bool or
            // DateTime; any other type leaves the other ports unchanged.
            if (sourcePort.DataType == DoubleBlockProperty.Type)
            {
                DistributeValue<double>(sourcePort, value);
                return;
            }
            if (sourcePort.DataType == LongBlockProperty.Type)
            {
                DistributeValue<long>(sourcePort, value);
                return;
            }
            if (sourcePort.DataType == StringBlockProperty.Type)
            {
                DistributeValue<string>(sourcePort, value);
                return;
            }
            if (sourcePort.DataType == BooleanBlockProperty.Type)
            {
                DistributeValue<bool>(sourcePort, value);
                return;
            }
            if (sourcePort.DataType == DateTimeBlockProperty.Type)
            {
                DistributeValue<DateTime>(sourcePort, value);
            }
        }

        private void DistributeValue<T>(RuntimeDataPort sourcePort, object value)
        {
            for (int i = 0; i < Ports.Count; i++)
            {
                // Ports that are not data ports of the source's data type are skipped.
                RuntimeDataPort<T> port = Ports[i] as RuntimeDataPort<T>;
                // The source itself is skipped so its own value is not written back to it.
                if (port != null && port != sourcePort)
                {
                    // (T)value unboxes, so for double, long, bool or DateTime a null value or one
                    // boxed as another type throws here.
                    port.SetValueFromOwner(this, (T)value);
                }
            }
        }
    }

    internal sealed class JunctionRuntimeBlockFactory : RuntimeBlockFactory
    {
        private JunctionRuntimeBlockFactory() : base(JunctionBlockDescriptors.Type)
        {
        }

        internal override RuntimeBlock CreateRuntimeBlock(
                                                          RuntimeWorkflowModel owner,
                                                          INotifyInitialized notifier,
                                                          Guid blockID,
                                                          object blockDescriptorInstance,
                                                          WorkflowScheduleModes scheduleMode,
                                                          Guid scheduleModeGroupId)
        {
            return new JunctionRuntimeBlock(owner, notifier, blockID, blockDescriptorInstance, scheduleMode, scheduleModeGroupId);
        }

        /// <summary>
        /// The single shared factory; its private constructor allows no other instance.
        /// </summary>
        public static JunctionRuntimeBlockFactory Instance = new JunctionRuntimeBlockFactory();
    }
}
