/*
 * Represents a converter block on the design canvas and keeps its ports and optional properties in
 * step with the chosen input and output types. It starts with the string ports from
 * ConverterBlock.Type and lets either side pick any type. When a type property changes,
 * OnPropertyChanged replaces that side's port with one matching the new type. It then narrows the
 * other property's choices through the forward or backward table, clears the other value if it is
 * no longer allowed, and restores the old connections the new port accepts. The private helpers
 * add or remove the rounding, date-order and date-format properties around this.
 */
using System;
using System.Collections.Generic;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Model.Runtime;
using SympholightCore.Workflow.Persistence;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    #region Design Time Model

    /// <summary>
    /// Converter block describing a generic design-time data conversion.
    /// </summary>
    public sealed class ConverterDesignTimeBlock : DesignTimeBlock
    {
        #region Instance
        /// <summary>
        /// Refers to the port currently used for the input side. It is replaced each time a new
        /// input port is created.
        /// </summary>
        private IDesignTimeDataPort InputPort;
        /// <summary>
        /// Refers to the port currently used for the output side, replaced the same way as
        /// InputPort.
        /// </summary>
        private IDesignTimeDataPort OutputPort;

        #endregion Instance
        
        #region Constructors
        /// <summary>
        /// Create a new Converter block.
        /// </summary>
        /// <param name="owner">The owning design-time workflow model.</param>
        /// <param name="posX">The left boundary position on the canvas.</param>
        /// <param name="posY">The top boundary position on the canvas.</param>
        /// <param name="tabView">Identifier of the tab view containing this block.</param>
        /// <param name="blockId">Identifier of this block.</param>
        /// <param name="scheduleMode">The Schedule Mode of this block.</param>
        /// <param name="scheduleInstance">The workflow object to which this block is scheduled.</param>
        public ConverterDesignTimeBlock(IDesignTimeWorkflowModel owner,
            double posX, double posY,
            Guid tabView, Guid blockId,
            WorkflowScheduleModes scheduleMode, Guid scheduleInstance)
            : base(owner, ConverterBlock.Type, posX,
                        posY, tabView, blockId,
                        scheduleMode, scheduleInstance,
                        80.0)
        {
            // The block type's only ports at creation are the string pair, so these lookups find
            // them.
            this.InputPort = (IDesignTimeDataPort)this.GetPort(ConverterBlock.StringPortIn);
            this.OutputPort = (IDesignTimeDataPort)this.GetPort(ConverterBlock.StringPortOut);
            // The input and output data type names joined by an arrow; this is recomputed after
            // every property change.
            this.TargetDisplayName = this.InputPort.CurrentDataType.Name + " -> " + this.OutputPort.CurrentDataType.Name;
            var inputDescr = ((DesignTimeBlockProperty<string>)this.GetProperty(ConverterBlock.InputPortTypes));
            // Passing null yields every type, so neither side is restricted until one of them
            // changes.
            inputDescr.UpdateAvailableValues(ConverterBlock.CreateBackwardConversionList(null));

            var outputDescr = ((DesignTimeBlockProperty<string>)this.GetProperty(ConverterBlock.OutputPortTypes));
            outputDescr.UpdateAvailableValues(ConverterBlock.CreateForwardConversionList(null));
            
            this.IsValid = true;
        }
        #endregion Constructors

        #region Persistence
        /// <summary>
        /// Used to add the Math rounding rules properties in case they exist.
        /// </summary>
        protected override void OnPreBlockLoading(IPersistentWorkflowBlock source)
        {
            base.OnPreBlockLoading(source);

            // Scans the saved properties for the rounding rule. If it is found, the property is
            // added before loading so the saved entry has a matching property, and the early
            // return adds it only once.
            for (int index = 0; index < source.Properties.Count; ++index)
            {
                if (source.Properties[index].Identifier == ConverterBlock.MathRoundingRules.Identifier)
                {
                    this.AddMathProperties();
                    return;
                }
            }
        }
        #endregion Persistence

        #region Property changed
        /// <summary>
        /// Handle the dynamic addition of ports.
        /// </summary>
        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            base.OnPropertyChanged(property);

            // Only the two type properties change the block's ports; other properties just reach
            // the display-name update at the end.
            if (property.Descriptor == ConverterBlock.InputPortTypes)
            {
                // Get all the connections.  The ones that are now obsolete will be filtered by
                // the ports that remains.
                List<IDesignTimeConnection> connections = new List<IDesignTimeConnection>(this.InputPort.Connections);
                // The connection copy is taken first because removing the port drops its
                // connections. The date-order and date-format properties are removed here and
                // added back below only if the new type pair needs them.
                this.RemoveDataFormatProperties();
                this.RemoveDateProperties();

                this.RemovePorts(new List<IDesignTimePort>() { this.InputPort });

                var selectedInput = (DesignTimeBlockProperty<string>)property;
                var outProp = (DesignTimeBlockProperty<string>)this.GetProperty(ConverterBlock.OutputPortTypes);

                List<IDesignTimePort> dtPorts = null;
                // Null, ObjectType and AnyType all map to the object input port. If no branch
                // matches, dtPorts stays null and no new port is added.
                if (selectedInput.Value == null || selectedInput.Value == typeof(ObjectType).Name || selectedInput.Value == typeof(AnyType).Name)
                {
                    // Any state.
                    dtPorts = this.CreateDesignTimePorts(new List<IPortDescriptor>() { ConverterBlock.ObjectPortIn });
                    this.RemoveMathProperties();
                }
                else if (selectedInput.Value == typeof(Int64Type).Name)
                {
                    dtPorts = this.CreateDesignTimePorts(new List<IPortDescriptor>() { ConverterBlock.Int64PortIn });
                    this.RemoveMathProperties();
                }
                else if (selectedInput.Value == typeof(DoubleType).Name)
                {
                    dtPorts = this.CreateDesignTimePorts(new List<IPortDescriptor>() { ConverterBlock.DoublePortIn });
                    // Double is the only input type that keeps the rounding rule; every other
                    // branch removes it.
                    this.AddMathProperties();
                }
                else if (selectedInput.Value == typeof(StringType).Name)
                {
                    dtPorts = this.CreateDesignTimePorts(new List<IPortDescriptor>() { ConverterBlock.StringPortIn });
                    this.RemoveMathProperties();
                    // A String-to-DateTime pair needs the date-order property. The output branch
                    // makes the same check, so the property appears whichever side is set last.
                    if (outProp.Value == typeof(DateTimeType).Name)
                    {
                        // Add the format descriptors.
                        this.AddDataFormatProperties();
                    }
                }
                else if (selectedInput.Value == typeof(BoolType).Name)
                {
                    dtPorts = this.CreateDesignTimePorts(new List<IPortDescriptor>() { ConverterBlock.BoolPortIn });
                    this.RemoveMathProperties();
                }
                else if (selectedInput.Value == typeof(DateTimeType).Name)
                {
                    // A DateTime input has no dedicated port and uses the object input port. A
                    // DateTime-to-String pair needs the format property.
                    dtPorts = this.CreateDesignTimePorts(new List<IPortDescriptor>() { ConverterBlock.ObjectPortIn });
                    if (outProp.Value == typeof(StringType).Name)
                    {
                        // Add the format descriptors.
                        this.AddDateProperties();
                    }
                    this.RemoveMathProperties();
                }

                if (dtPorts != null)
                {
                    this.InputPort = (IDesignTimeDataPort)dtPorts[0];
                    // The output choices are narrowed to what the new input may convert to.
                    outProp.UpdateAvailableValues(ConverterBlock.CreateForwardConversionList(selectedInput.Value));

                    this.AddPorts(dtPorts);

                    // Example: switching the input to Int64Type while the output is DoubleType.
                    // The Int64 list has no Double, so the output choice is set to null.
                    if(!outProp.AvailableValues.Contains(outProp.Value) )
                    {
                        outProp.Value = null;
                    }

                    // Each saved connection is tried against the new port. Connections it reports
                    // as not connectable are left dropped.
                    for (int connectionIndex = 0; connectionIndex < connections.Count; ++connectionIndex)
                    {
                        var connection = connections[connectionIndex];
                        if (this.InputPort.CheckConnect(connection.OutPort) == Connectable.Yes)
                        {
                            this.InputPort.Connect(connection.OutPort);
                        }
                    }
                }
            }
            else if (property.Descriptor == ConverterBlock.OutputPortTypes)
            {
                // Get all the connections.  The ones that are now obsolete will be filtered by
                // the ports that remains.
                List<IDesignTimeConnection> connections = new List<IDesignTimeConnection>(this.OutputPort.Connections);
                // Same clean-up as the input branch; the pair-specific properties are re-added
                // below only when the new pair calls for them.
                this.RemoveDataFormatProperties();
                this.RemoveDateProperties();

                // Signal flags held by the old output port are removed from the owning workflow
                // model before the port itself is removed.
                for (int connectionIndex = 0; connectionIndex < this.OutputPort.SignalFlags.Count; ++connectionIndex)
                {
                    this.Owner.RemoveSignalFlag(this.OutputPort.SignalFlags[connectionIndex]);
                }

                this.RemovePorts(new List<IDesignTimePort>() { this.OutputPort });

                var inProp = (DesignTimeBlockProperty<string>)this.GetProperty(ConverterBlock.InputPortTypes);
                var selectedOutput = (DesignTimeBlockProperty<string>)property;

                List<IDesignTimePort> dtPorts = null;
                // Null, ObjectType and AnyType map to the object output port, and DateTimeType
                // below uses it too.
                if (selectedOutput.Value == null|| selectedOutput.Value == typeof(ObjectType).Name || selectedOutput.Value == typeof(AnyType).Name)
                {
                    dtPorts = this.CreateDesignTimePorts(new List<IPortDescriptor>() { ConverterBlock.ObjectPortOut });
                }
                else if (selectedOutput.Value == typeof(DateTimeType).Name)
                {
                    dtPorts = this.CreateDesignTimePorts(new List<IPortDescriptor>() { ConverterBlock.ObjectPortOut });
                    // Same String-to-DateTime check as the input branch, so the date-order
                    // property does not depend on which side was chosen first.
                    if (inProp.Value == typeof(StringType).Name)
                    {
                        // Add the format descriptors.
                        this.AddDataFormatProperties();
                    }
                }
                else if (selectedOutput.Value == typeof(Int64Type).Name)
                {
                    dtPorts = this.CreateDesignTimePorts(new List<IPortDescriptor>() { ConverterBlock.Int64PortOut });
                }
                else if (selectedOutput.Value == typeof(DoubleType).Name)
                {
                    dtPorts = this.CreateDesignTimePorts(new List<IPortDescriptor>() { ConverterBlock.DoublePortOut });
                }
                else if (selectedOutput.Value == typeof(StringType).Name)
                {
                    dtPorts = this.CreateDesignTimePorts(new List<IPortDescriptor>() { ConverterBlock.StringPortOut });
                    if (inProp.Value == typeof(DateTimeType).Name)
                    {
                        // Add the format descriptors.
                        this.AddDateProperties();
                    }
                }
                else if (selectedOutput.Value == typeof(BoolType).Name)
                {
                    dtPorts = this.CreateDesignTimePorts(new List<IPortDescriptor>() { ConverterBlock.BoolPortOut });
                }

                if (dtPorts != null)
                {
                    this.OutputPort = (IDesignTimeDataPort)dtPorts[0];
                    // Example: choosing a BoolType output leaves Bool, Int64, Double and String as
                    // inputs. A DateTime input is then no longer allowed and is cleared below.
                    inProp.UpdateAvailableValues(ConverterBlock.CreateBackwardConversionList(selectedOutput.Value));

                    this.AddPorts(dtPorts);

                    if (!inProp.AvailableValues.Contains(inProp.Value))
                    {
                        inProp.Value = null;
                    }

                    for (int connectionIndex = 0; connectionIndex < connections.Count; ++connectionIndex)
                    {
                        var connection = connections[connectionIndex];
                        if (this.OutputPort.CheckConnect(connection.InPort) == Connectable.Yes)
                        {
                            // Reconnecting keeps each connection's signal flag id.
                            this.OutputPort.Connect(connection.InPort, connection.SignalFlagId);
                        }
                    }
                }
            }
            // Runs for every property change, including those that are neither type property.
            this.TargetDisplayName = this.InputPort.CurrentDataType.Name + " -> " + this.OutputPort.CurrentDataType.Name;
        }

        /// <summary>
        /// Builds a new list from the current properties plus a freshly created rounding property,
        /// and installs it with SetProperties.
        /// </summary>
        private void AddMathProperties()
        {
            List<IDesignTimeBlockProperty> currProperties = new List<IDesignTimeBlockProperty>(this.Properties);
            currProperties.AddRange(this.CreateDesignTimeProperties(new List<BlockPropertyDescriptor>() { ConverterBlock.MathRoundingRules }));
            this.SetProperties(currProperties);
        }
        /// <summary>
        /// Works on a copy, removes only the first rounding property found, and calls SetProperties
        /// only if something was removed.
        /// </summary>
        private void RemoveMathProperties()
        {
            List<IDesignTimeBlockProperty> currProperties = new List<IDesignTimeBlockProperty>(this.Properties);
            bool needsUpdate = false;
            for (int index = 0; index < currProperties.Count; ++index)
            {
                if (currProperties[index].Descriptor == ConverterBlock.MathRoundingRules)
                {
                    currProperties.RemoveAt(index);
                    needsUpdate = true;
                    break;
                }
            }
            if (needsUpdate)
            {
                this.SetProperties(currProperties);
            }
        }
        /// <summary>
        /// Same pattern as AddMathProperties, but for the date-order property.
        /// </summary>
        private void AddDataFormatProperties()
        {
            List<IDesignTimeBlockProperty> currProperties = new List<IDesignTimeBlockProperty>(this.Properties);
            currProperties.AddRange(this.CreateDesignTimeProperties(new List<BlockPropertyDescriptor>() { ConverterBlock.InputDateOrder }));
            this.SetProperties(currProperties);
        }
        /// <summary>
        /// Same pattern as RemoveMathProperties, but for the date-order property.
        /// </summary>
        private void RemoveDataFormatProperties()
        {
            List<IDesignTimeBlockProperty> currProperties = new List<IDesignTimeBlockProperty>(this.Properties);
            bool needsUpdate = false;
            for (int index = 0; index < currProperties.Count; ++index)
            {
                if (currProperties[index].Descriptor == ConverterBlock.InputDateOrder)
                {
                    currProperties.RemoveAt(index);
                    needsUpdate = true;
                    break;
                }
            }
            if (needsUpdate)
            {
                this.SetProperties(currProperties);
            }
        }
        private void AddDateProperties()
        {
            List<IDesignTimeBlockProperty> currProperties = new List<IDesignTimeBlockProperty>(this.Properties);
            currProperties.AddRange(this.CreateDesignTimeProperties(new List<BlockPropertyDescriptor>() { ConverterBlock.DateTimeFormat }));
            this.SetProperties(currProperties);
        }
        private void RemoveDateProperties()
        {
            List<IDesignTimeBlockProperty> currProperties = new List<IDesignTimeBlockProperty>(this.Properties);
            bool needsUpdate = false;
            // Scans from the end, so the last matching format property is the one removed.
            for (int index = currProperties.Count - 1; index >= 0; --index)
            {
                if (currProperties[index].Descriptor == ConverterBlock.DateTimeFormat)
                {
                    currProperties.RemoveAt(index);
                    needsUpdate = true;
                    break;
                }
            }
            if (needsUpdate)
            {
                this.SetProperties(currProperties);
            }
        }
        #endregion
    }
    #endregion Design Time Model
}
