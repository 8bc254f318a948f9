using System;
using System.Collections.Generic;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using Torverex.Contracts.Internal.EventArgs;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    /// <summary>
    /// Represents the <see cref="DesignTimeBlock"/> for getting an event.
    /// </summary>
    internal sealed class GetDataBlock : DesignTimeBlock
    {
        /// <summary>
        /// Constructs a <see cref="GetDataBlock"/>.
        /// </summary>
        /// <param name="workflow">The parent workflow.</param>
        /// <param name="locationX">The X-coordinate of the block.</param>
        /// <param name="locationY">The Y-coordinate of the block.</param>
        /// <param name="immutableIdentifier">The block's immutable identifier.</param>
        /// <param name="runtimeIdentifier">The block's runtime identifier.</param>
        /// <param name="schedule">The scheduling mode for this block.</param>
        /// <param name="scheduleEvent">The event which will schedule this block, if used.</param>
        public GetDataBlock(IDesignTimeWorkflowModel workflow,
                            double locationX,
                            double locationY,
                            Guid immutableIdentifier,
                            Guid runtimeIdentifier,
                            WorkflowScheduleModes schedule,
                            Guid scheduleEvent)
            : base(workflow,
                   GetEventBlock.Type,
                   locationX,
                   locationY,
                   immutableIdentifier,
                   runtimeIdentifier,
                   schedule,
                   scheduleEvent,
                   80)
        {
            // Copied before the handler is attached so this first write does not run through it.
            this.SetPropertyValue<string, string>(GetEventBlock.PropertyDisplayName, this.DisplayName);
            this.DisplayNameChanged += this.HandleDisplayNameChanged;
        }

        /// <summary>
        /// See <see cref="DesignTimeBlock.OnDestroy"/>.
        /// </summary>
        protected override void OnDestroy()
        {
            this.DisplayNameChanged -= this.HandleDisplayNameChanged;
            base.OnDestroy();
        }

        /// <summary>
        /// Handles changes to the property.
        /// </summary>
        /// <param name="property">The updated property.</param>
        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            base.OnPropertyChanged(property);
            if (property.Descriptor == GetEventBlock.PropertyDisplayName)
            {
                this.DisplayName = this.GetPropertyValue<string, string>(GetEventBlock.PropertyDisplayName);
            }
            // Not an else-if: both checks run on each change, though at most one descriptor can
            // match.
            if (property.Descriptor == GetEventBlock.PropertyPortType)
            {
                if ((PortType)property.Value == PortType.Data)
                {
                    this.ConvertToDataBlock();
                }
                else
                { 
                    this.ConvertToEventBlock();
                }
            }
        }

        /// <summary>
        /// Handles changes to the name property of the block.
        /// </summary>
        /// <param name="sender">The block that the display name changed on.</param>
        /// <param name="e">The event arguments containing the new and old display names.</param>
        private void HandleDisplayNameChanged(object sender, ValueChangedEventArgs<string> e)
        {
            try
            {
                this.SetPropertyValue<string, string>(GetEventBlock.PropertyDisplayName, this.DisplayName);
            }
            catch (Exception)
            {
                // Revert.
                DisplayName = e.OldValue;
                throw;
            }
        }

        /// <summary>
        /// Transforms block from EventBlock to DataBlock.
        /// </summary>
        private void ConvertToDataBlock()
        {
            // Only converts when the event port is present, so repeated calls do nothing.
            if (null != this.GetPort(GetEventBlock.EventPort))
            {
                // Remove the event port
                this.RemovePorts(0, 1);

                // Add the data port
                this.AddPorts(this.CreateDesignTimePorts(new[] { GetEventBlock.DataPort }));

                // Add the port mode property.
                var properties = new List<IDesignTimeBlockProperty>();
                properties.AddRange(
                    this.CreateDesignTimeProperties(new BlockPropertyDescriptor[]
                    {
                        GetEventBlock.PropertyPortMode
                    }));

                this.AddProperties(properties);
            }
        }

        /// <summary>
        /// Transforms block from DataBlock to EventBlock.
        /// </summary>
        private void ConvertToEventBlock()
        {
            if (null != this.GetPort(GetEventBlock.DataPort))
            {
                // Remove the data port
                this.RemovePorts(0, 1);

                // Add the event port
                this.AddPorts(this.CreateDesignTimePorts(new IPortDescriptor[] { GetEventBlock.EventPort }));

                // Remove the non-used properties. 
                var properties = new List<IDesignTimeBlockProperty>(this.Properties);
                // Drops the port-mode property at index 2, which relies on the descriptor order in
                // GetEventBlock.
                properties.RemoveRange(2, 1);
                this.SetProperties(properties);
            }
        }
    }
}
