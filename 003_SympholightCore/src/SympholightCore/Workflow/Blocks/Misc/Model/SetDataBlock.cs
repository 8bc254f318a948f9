/*
 * Models a design-time block, built on SetEventBlock.Type, that switches between a data-port form
 * and an event-port form. In data form it can carry one extra value property whose type follows
 * the data port. OnPropertyChanged reacts to changes of the port type and input type properties.
 * OnPortDataTypeChanged replaces the value property when the port's data type changes, and both
 * use the GetPropertyByType overloads to build its descriptor. Loading runs OnPreBlockLoading and
 * then OnBlockLoaded, which share _legacyProperty to bring back a stored value of any supported
 * type. DisplayName and the hidden display-name property are kept equal in both directions.
 */
using System;
using System.Collections.Generic;
using A;
using Torverex.Contracts.Internal.EventArgs;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Persistence;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    /// <summary>
    /// Represents the implementation of the design-time SetEvent block.
    /// </summary>
    internal sealed class SetDataBlock : DesignTimeBlock
    {
        /// <summary>
        /// Represents the transient indication of whether the block represents an event or a value.
        /// </summary>
        private readonly EnumDesignTimeBlockProperty<InputType> _inputType;

        /// <summary>
        /// Represents the transient persistent information used when
        /// the block is loaded from a beta-version model.
        /// </summary>
        private IPersistentWorkflowProperty _legacyProperty;

        /// <summary>
        /// Constructs a <see cref="SetDataBlock"/>.
        /// </summary>
        /// <param name="workflow">The parent workflow.</param>
        /// <param name="locationX">The X-coordinate of the block.</param>
        /// <param name="locationY">The Y-coordinate of the block.</param>
        /// <param name="immutableIdentifier">The block's immutable identifier.</param>
        /// <param name="runtimeIdentifier">The block's runtime identifier.</param>
        /// <param name="schedule">The scheduling mode for this block.</param>
        /// <param name="scheduleEvent">The event which will schedule this block, if used.</param>
        public SetDataBlock(IDesignTimeWorkflowModel workflow,
                            double locationX,
                            double locationY,
                            Guid immutableIdentifier,
                            Guid runtimeIdentifier,
                            WorkflowScheduleModes schedule,
                            Guid scheduleEvent)
            : base(workflow,
                   SetEventBlock.Type,
                   locationX,
                   locationY,
                   immutableIdentifier,
                   runtimeIdentifier,
                   schedule,
                   scheduleEvent,
                   80)
        {
            // Fetched once, so OnPropertyChanged and OnPortDataTypeChanged can read the current
            // input type from _inputType.Value without looking the property up again.
            this._inputType= (EnumDesignTimeBlockProperty<InputType>)(object)this.GetProperty<InputType, InputType>(SetEventBlock.PropertyInputType);
            // Makes the hidden display-name property equal to the block's name before the rename
            // handler is attached. From then on, HandleDisplayNameChanged copies each rename into
            // it.
            this.SetPropertyValue<string, string>(SetEventBlock.PropertyDisplayName, this.DisplayName);
            this.DisplayNameChanged += this.HandleDisplayNameChanged;
        }

        /// <summary>
        /// Represents the fixed identifier for this particular property.
        /// This must never change.
        /// </summary>
        public static readonly string Identifier = "4EAD73F7-A214-4B38-ADAF-47F364810EE4";

        /// <summary>
        /// See <see cref="DesignTimeBlock.OnDestroy"/>.
        /// </summary>
        protected override void OnDestroy()
        {
            // Detaches the handler attached in the constructor before base teardown, so the
            // destroyed block stops reacting to renames.
            this.DisplayNameChanged -= this.HandleDisplayNameChanged;
            base.OnDestroy();
        }

        /// <summary>
        /// Handles changes to the property.
        /// </summary>
        /// <param name="property">The updated property.</param>
        protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
        {
            // Base handling runs first. The branches below form an else-if chain, so one change
            // enters at most one of them.
            base.OnPropertyChanged(property);
            if (property.Descriptor == SetEventBlock.PropertyDisplayName)
            {
                // This is the reverse direction of HandleDisplayNameChanged: editing the hidden
                // property renames the block.
                this.DisplayName = this.GetPropertyValue<string, string>(SetEventBlock.PropertyDisplayName);
            }
            else if (property.Descriptor == SetEventBlock.PropertyPortType)
            {
                // Any value other than Data selects the event form. Each conversion first checks
                // for the opposite port, so asking for the form the block already has changes
                // nothing.
                if ((PortType)property.Value == PortType.Data)
                {
                    this.ConvertToDataBlock();
                }
                else
                {
                    this.ConvertToEventBlock();
                }
            }
            else if (property.Descriptor == SetEventBlock.PropertyInputType)
            {
                // Every value property uses SetDataBlock.Identifier, whatever its data type, so a
                // single lookup finds the current one. It is removed first, so at most one exists
                // after this branch.
                IDesignTimeBlockProperty previousValueProperty = this.FindPropertyByIdentifier(SetDataBlock.Identifier);

                if (null != previousValueProperty)
                {
                    this.RemoveProperties(new List<IDesignTimeBlockProperty>() { previousValueProperty });
                }

                // Only Property and Input get a value property. With any other input type, such as
                // the Port default, the block is left with none after the removal above.
                if ((this._inputType.Value == InputType.Property) ||
                    (this._inputType.Value == InputType.Input))
                {
                    // The value property's type follows the data type currently on the data port.
                    // For example, a port carrying BoolBlockDataType yields a Boolean property
                    // that defaults to false.
                    var port = (IDesignTimeDataPort)this.GetPort(SetEventBlock.DataPort);

                    BlockPropertyDescriptor descriptor = GetPropertyByType(port.CurrentDataType);

                    // GetPropertyByType returns null for any data type other than Bool, Double,
                    // Int64 and String. In that case no value property is added.
                    if (null != descriptor)
                    {
                        var properties = this.CreateDesignTimeProperties(new[]
                        {
                            descriptor
                        });

                        this.AddProperties(properties);
                    }
                }
            }
        }

        /// <summary>
        /// Overrides the default behavior for providing the appropriate block property when the data type is changed.
        /// </summary>
        /// <param name="port">The data port which changed.</param>
        protected override void OnPortDataTypeChanged(IDesignTimeDataPort port)
        {
            base.OnPortDataTypeChanged(port);

            // Does the same replace step as the input-type branch of OnPropertyChanged, but with
            // the port passed in. When the input type is Port, the properties are left as they
            // are.
            if ((this._inputType.Value == InputType.Property) ||
                (this._inputType.Value == InputType.Input))
            {
                IDesignTimeBlockProperty previousValueProperty = this.FindPropertyByIdentifier(SetDataBlock.Identifier);

                if (null != previousValueProperty)
                {
                    this.RemoveProperties(new List<IDesignTimeBlockProperty>() { previousValueProperty });
                }

                // Example: switching the port from Int64 to String drops the Int64 value property
                // and adds a String one with an empty default. The earlier value is not carried
                // over.
                BlockPropertyDescriptor descriptor = GetPropertyByType(port.CurrentDataType);

                if (null != descriptor)
                {
                    IList<IDesignTimeBlockProperty> properties = this.CreateDesignTimeProperties(new[]
                    {
                        descriptor
                    });

                    this.AddProperties(properties);
                }
            }
        }

        /// <summary>
        /// See <see cref="DesignTimeBlock.OnPreBlockLoading"/>.
        /// </summary>
        protected override void OnPreBlockLoading(IPersistentWorkflowBlock source)
        {
            // The base pre-load handling runs before the stored properties are scanned.
            base.OnPreBlockLoading(source);

            int count = source.Properties.Count;
            for (int p = 0; p < count; p++)
            {
                IPersistentWorkflowProperty property = source.Properties[p];
                // Only the first entry with the value property's identifier is handled, because
                // the loop breaks after it. A full copy goes into _legacyProperty before the entry
                // is changed, so OnBlockLoaded still sees the original value and type.
                if (property.Identifier == SetDataBlock.Identifier)
                {
                    // Save a copy, if needed, to restore the specific property type after the new property is added.
                    this._legacyProperty = new ShowManagement.Persistence.WorkflowModel.PersistentWorkflowProperty((ShowManagement.Persistence.WorkflowModel.PersistentWorkflowProperty)property);

                    // Convert to a Boolean.
                    property.Value = bool.FalseString;
                    // The source entry now claims the Boolean type with the false string. Its real
                    // type survives only in _legacyProperty until OnBlockLoaded restores it. If no
                    // entry matches, _legacyProperty is left unassigned.
                    property.ValueType = BoolBlockDataType.Instance.Name;
                    break;
                }
            }
        }

        /// <summary>
        /// See <see cref="DesignTimeBlock.OnBlockLoaded"/>.
        /// </summary>
        protected override void OnBlockLoaded()
        {
            base.OnBlockLoaded();

            // Restoring needs both a value property on the loaded block and a saved legacy copy.
            // If either is missing, this step is skipped.
            IDesignTimeBlockProperty property = this.FindPropertyByIdentifier(SetDataBlock.Identifier);
            if ((null != property) && 
                (null != this._legacyProperty))
            {
                // Types are compared by name. Example: a stored Int64 value loads as the Boolean
                // placeholder, the names differ, and the Boolean property is replaced by an Int64
                // one built from the saved type name.
                if (property.CurrentDataType.Name != this._legacyProperty.ValueType)
                {
                    this.RemoveProperties(new List<IDesignTimeBlockProperty>() { property });

                    BlockPropertyDescriptor descriptor = GetPropertyByType(this._legacyProperty.ValueType);

                    property = this.CreateDesignTimeProperties(new[]
                    {
                            descriptor
                    })[0];

                    this.AddProperties(new[] { property });
                }

                // Loads the saved original value in both cases: after a replacement, or when the
                // loaded type already matched.
                property.LoadPersistentValue(this._legacyProperty);
            }

            // Synchronize the newly named block and port name if a difference exists.
            IDesignTimePort port = this.GetPort(SetEventBlock.DataPort.Identifier);
            // Both the data port and the event port are checked, and the null checks skip
            // whichever one is absent. Because the comparison is ordinal, even a difference only
            // in letter case copies the block's name onto the port.
            if ((null != port) && 
                (string.Compare(port.DisplayName, this.DisplayName, StringComparison.Ordinal) != 0))
            {
                port.DisplayName = this.DisplayName;
            }
            port = this.GetPort(SetEventBlock.EventPort.Identifier);
            if ((null != port) && 
                (string.Compare(port.DisplayName, this.DisplayName, StringComparison.Ordinal) != 0))
            {
                port.DisplayName = this.DisplayName;
            }
        }

        /// <summary>
        /// Handles changes to the name property of the block.
        /// </summary>
        /// <param name="sender">The block that the display name changed on.</param>
        /// <param name="e">The event arguments containing the new and old display names.</param>
        private void HandleDisplayNameChanged(object sender, ValueChangedEventArgs<string> e)
        {
            // Copies the new DisplayName into the hidden property. If that write throws, the name
            // is set back to the old value and the exception is rethrown to whoever renamed the
            // block.
            try
            {
                // Update the setting property.
                this.SetPropertyValue<string, string>(SetEventBlock.PropertyDisplayName, this.DisplayName);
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
            // The event port's presence marks the event form; without it the call has no effect.
            // RemovePorts(0, 1) expects that port to be the block's only port, at index 0.
            if (null != this.GetPort(SetEventBlock.EventPort))
            {
                // Remove the event port
                this.RemovePorts(0, 1);

                // Add the data port
                this.AddPorts(this.CreateDesignTimePorts(new[] { SetEventBlock.DataPort }));

                // Any leftover value property is dropped. The data form then starts with just the
                // input type and port mode properties, which are re-created from their descriptors
                // below.
                IDesignTimeBlockProperty previousValueProperty = this.FindPropertyByIdentifier(SetDataBlock.Identifier);

                if (null != previousValueProperty)
                {
                    this.RemoveProperties(new List<IDesignTimeBlockProperty>() { previousValueProperty });
                }

                var properties = new List<IDesignTimeBlockProperty>();
                // Appends InputType and then PortMode after DisplayName and PortType. This
                // restores the order at indexes 2 and 3 that ConvertToEventBlock counts on.
                properties.AddRange(
                    this.CreateDesignTimeProperties(new BlockPropertyDescriptor[]
                    {
                        SetEventBlock.PropertyInputType,
                        SetEventBlock.PropertyPortMode
                    }));

                this.AddProperties(properties);
            }
        }

        /// <summary>
        /// Transforms block from DataBlock to EventBlock.
        /// </summary>
        private void ConvertToEventBlock()
        {
            // Mirrors ConvertToDataBlock. It runs only when the data port is present, and
            // RemovePorts(0, 1) expects that port to be the only one.
            if (null != this.GetPort(SetEventBlock.DataPort))
            {
                // Remove the data port
                this.RemovePorts(0, 1);

                // Add the event port
                this.AddPorts(this.CreateDesignTimePorts(new [] { SetEventBlock.EventPort }));

                // Remove the value property.
                IDesignTimeBlockProperty previousValueProperty = this.FindPropertyByIdentifier(SetDataBlock.Identifier);

                // The value property must be removed first. The range removal below counts on the
                // list being exactly DisplayName, PortType, InputType and PortMode.
                if(null != previousValueProperty)
                {
                    this.RemoveProperties(new List<IDesignTimeBlockProperty>() { previousValueProperty });
                }

                // Remove the non-used properties. 
                var properties = new List<IDesignTimeBlockProperty>(this.Properties);
                // Removes indexes 2 and 3, the InputType and PortMode entries, and keeps
                // DisplayName and PortType. A four-entry list becomes two.
                properties.RemoveRange(2, 2);
                this.SetProperties(properties);
            }
        }

        /// <summary>
        /// Gets the BlockPropertyDescriptor for the supplied type.
        /// </summary>
        /// <param name="dataType"></param>
        /// <returns></returns>
        private static BlockPropertyDescriptor GetPropertyByType(IBlockDataType dataType)
        {
            // Chooses the descriptor by comparing the data type instance by reference. Each result
            // shares SetDataBlock.Identifier, so it replaces the previous value property
            // regardless of type. Defaults are false, 0, 0 and the empty string respectively.
            BlockPropertyDescriptor descriptor = null;

            if (dataType == BoolBlockDataType.Instance)
            {
                descriptor = new BoolBlockPropertyDescriptor(SetDataBlock.Identifier,
                    WorkflowViewModelRes.SetEventBlock_Value,
                    false,
                    WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                    WorkflowViewModelRes.SetEventBlock_Value_Description,
                    SetEventBlock.DefaultName);
            }
            else if (dataType == DoubleBlockProperty.Type)
            {
                descriptor = new DoubleBlockPropertyDescriptor(SetDataBlock.Identifier,
                    WorkflowViewModelRes.SetEventBlock_Value,
                    0d,
                    WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                    WorkflowViewModelRes.SetEventBlock_Value_Description,
                    SetEventBlock.DefaultName);
            }
            else if (dataType == Int64BlockDataType.Instance)
            {
                descriptor = new Int64BlockPropertyDescriptor(SetDataBlock.Identifier,
                     WorkflowViewModelRes.SetEventBlock_Value,
                     0L,
                     WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                     WorkflowViewModelRes.SetEventBlock_Value_Description,
                     SetEventBlock.DefaultName);
            }
            else if (dataType == StringBlockDataType.Instance)
            {
                descriptor = new StringBlockPropertyDescriptor(SetDataBlock.Identifier,
                    WorkflowViewModelRes.SetEventBlock_Value,
                    string.Empty,
                    WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                    WorkflowViewModelRes.SetEventBlock_Value_Description,
                    SetEventBlock.DefaultName);
            }

            // Null for any unmatched data type; the data-port callers skip adding a property in
            // that case.
            return descriptor;
        }

        /// <summary>
        /// Gets the BlockPropertyDescriptor for the supplied type.
        /// </summary>
        /// <param name="dataType"></param>
        /// <returns></returns>
        private static BlockPropertyDescriptor GetPropertyByType(string dataType)
        {
            // Gives the same mapping as the overload above, but keyed by type name. OnBlockLoaded
            // uses it because it only knows the saved ValueType string. The match uses
            // string.Equals, which is ordinal and case-sensitive, and a null name throws at the
            // first Equals call.
            BlockPropertyDescriptor descriptor = null;

            if (dataType.Equals(BoolBlockDataType.Instance.Name))
            {
                descriptor = new BoolBlockPropertyDescriptor(SetDataBlock.Identifier,
                    WorkflowViewModelRes.SetEventBlock_Value,
                    false,
                    WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                    WorkflowViewModelRes.SetEventBlock_Value_Description,
                    SetEventBlock.DefaultName);
            }
            else if (dataType.Equals(DoubleBlockProperty.Type.Name))
            {
                descriptor = new DoubleBlockPropertyDescriptor(SetDataBlock.Identifier,
                    WorkflowViewModelRes.SetEventBlock_Value,
                    0d,
                    WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                    WorkflowViewModelRes.SetEventBlock_Value_Description,
                    SetEventBlock.DefaultName);
            }
            else if (dataType.Equals(Int64BlockDataType.Instance.Name))
            {
                descriptor = new Int64BlockPropertyDescriptor(SetDataBlock.Identifier,
                     WorkflowViewModelRes.SetEventBlock_Value,
                     0L,
                     WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                     WorkflowViewModelRes.SetEventBlock_Value_Description,
                     SetEventBlock.DefaultName);
            }
            else if (dataType.Equals(StringBlockDataType.Instance.Name))
            {
                descriptor = new StringBlockPropertyDescriptor(SetDataBlock.Identifier,
                    WorkflowViewModelRes.SetEventBlock_Value,
                    string.Empty,
                    WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                    WorkflowViewModelRes.SetEventBlock_Value_Description,
                    SetEventBlock.DefaultName);
            }

            return descriptor;
        }
    }
}
