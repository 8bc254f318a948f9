/*
 * Keeps a pin-container block's ports in step with its two properties: an output port whose kind
 * follows the port-class property, and a run of inputs of the same kind whose number follows the
 * input-count property. UpdateOutputPort runs before UpdateInputPorts, because new data inputs
 * copy their data type from the data output. OnPortDataTypeChanged then keeps all data ports on
 * one data type, with updatingDataTypes guarding the rewrite.
 */
using A;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using System;
using System.Collections.Generic;

namespace SympholightCore.SharedBlocks.Misc.Model
{
    internal sealed class DataTypeAnyPinContainerDesignTimeBlock : DesignTimeBlock
    {
        /// <summary>
        /// Set only while OnPortDataTypeChanged rewrites the other ports' types; a nested call that
        /// arrives in that window returns after the base call without looping again.
        /// </summary>
        private bool updatingDataTypes;

        public DataTypeAnyPinContainerDesignTimeBlock(IDesignTimeWorkflowModel model, double x, double y, Guid blockId, Guid parentId, WorkflowScheduleModes scheduleModes, Guid ownerId)
            : base(model, DataTypeAnyPinContainerBlockType.Type, x, y, blockId, parentId, scheduleModes, ownerId)
        {
            int inputCount = (int)GetPropertyValue<long, long>(DataTypeAnyPinContainerBlockType.InputCountProperty);
            updatingDataTypes = false;
            UpdateOutputPort();
            UpdateInputPorts(inputCount);
        }

        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            if (property.Descriptor == DataTypeAnyPinContainerBlockType.InputCountProperty)
            {
                int count = (int)GetPropertyValue<long, long>(DataTypeAnyPinContainerBlockType.InputCountProperty);

                // A count below 2 is written back as 2 (for example, 1 or 0 becomes 2), and the
                // ports are not rebuilt in this branch; a count of 2 or more resizes the inputs.
                if (count < 2)
                {
                    SetPropertyValue(DataTypeAnyPinContainerBlockType.InputCountProperty, 2L);
                }
                else
                {
                    UpdateInputPorts(count);
                }
            }
            else if (property.Descriptor == DataTypeAnyPinContainerBlockType.PortClassProperty)
            {
                // Switching the port class first removes every input (a count of 0 keeps none),
                // then swaps the output, then recreates the stored number of inputs in the new
                // class, so no input of the old class survives.
                UpdateInputPorts(0);
                UpdateOutputPort();
                UpdateInputPorts((int)GetPropertyValue<long, long>(DataTypeAnyPinContainerBlockType.InputCountProperty));
            }
        }

        protected override void OnPortDataTypeChanged(IDesignTimeDataPort port)
        {
            base.OnPortDataTypeChanged(port);

            if (!updatingDataTypes)
            {
                updatingDataTypes = true;

                for (int i = 0; i < Ports.Count; ++i)
                {
                    IDesignTimeDataPort dataPort = Ports[i] as IDesignTimeDataPort;
                    // Only data ports other than the changed one are touched, and only when their
                    // type differs; ports that are not IDesignTimeDataPort are skipped.
                    if (dataPort != null && dataPort != port && dataPort.CurrentDataType != port.CurrentDataType)
                        dataPort.CurrentDataType = port.CurrentDataType;
                }

                updatingDataTypes = false;
            }
        }

        private void UpdateOutputPort()
        {
            var portClass = GetPropertyValue<PortClass, PortClass>(DataTypeAnyPinContainerBlockType.PortClassProperty);

            // Each branch first removes the output port of the other class and then sets an output
            // of its own class; a data output is an object port that allows both port modes.
            if (portClass == PortClass.DataPort)
            {
                RemovePorts(new[] { GetPort(EHC.H(88287)) });
                List<IDesignTimePort> dataPorts = CreateDesignTimePorts(new IPortDescriptor[]
                                                                 {
                                                                     new ObjectPortDescriptor(EHC.H(105905),EHC.H(25067),
                                                                                              PortDirection.Out,
                                                                                              AllowedPortModes.Both)
                                                                 });
                SetPorts(dataPorts);
            }
            else if (portClass == PortClass.EventPort)
            {
                RemovePorts(new[] { GetPort(EHC.H(105905)) });
                List<IDesignTimePort> eventPorts = CreateDesignTimePorts(new IPortDescriptor[]
                                                                 {
                                                                     new EventOutPortDescriptor(EHC.H(88287), EHC.H(25067))
                                                                 });
                SetPorts(eventPorts);
            }
        }

        private void UpdateInputPorts(int count)
        {
            if (count < 0)
                count = 0;

            List<IDesignTimePort> inputPorts = new List<IDesignTimePort>();

            foreach (IDesignTimePort port in Ports)
                if (port.Direction == PortDirection.In)
                    inputPorts.Add(port);

            // Shrink example: with 3 inputs and a count of 2, RemoveRange drops the first 2 from
            // the list and only the third is removed, so the earliest inputs are kept.
            if (inputPorts.Count >= count)
            {
                inputPorts.RemoveRange(0, count);
                RemovePorts(inputPorts);
            }
            else
            {
                List<IPortDescriptor> descriptors = new List<IPortDescriptor>();

                PortClass portClass = GetPropertyValue<PortClass, PortClass>(DataTypeAnyPinContainerBlockType.PortClassProperty);

                if (portClass == PortClass.DataPort)
                {
                    // New ports are numbered from the current input count, so growing from 2 to 4
                    // creates ports for indexes 2 and 3 and leaves the existing ports in place.
                    for (int i = inputPorts.Count; i < count; i++)
                        descriptors.Add(new ObjectPortDescriptor(GenerateInputChar.InputName(i), GenerateInputChar.InputName(i), PortDirection.In, AllowedPortModes.Both));
                }
                else if (portClass == PortClass.EventPort)
                {
                    for (int i = inputPorts.Count; i < count; i++)
                        descriptors.Add(new EventInPortDescriptor(GenerateInputChar.InputName(i), GenerateInputChar.InputName(i)));
                }

                List<IDesignTimePort> newPorts = CreateDesignTimePorts(descriptors);

                if (portClass == PortClass.DataPort)
                {
                    // New data inputs take the output's current data type, which is why the output
                    // port has to exist before inputs are added.
                    IDesignTimeDataPort outputPort = (IDesignTimeDataPort)GetPort(EHC.H(105905));

                    for (int i = 0; i < newPorts.Count; i++)
                        ((IDesignTimeDataPort)newPorts[i]).CurrentDataType = outputPort.CurrentDataType;
                }

                AddPorts(newPorts);
            }
        }
    }
}
