/*
 * Lets the user pick a command library and one of its commands at design time, then turns each
 * item of the chosen command into an interchangeable input, which pairs a block property with an
 * input data port. The constructor fills the library choice list from the library manager.
 * OnPropertyChanged sends library changes to OnLibraryChanged, which refills the command list
 * through FillCommands, and sends command changes to OnCommandChanged, which rebuilds the inputs
 * through BuildCommandInputs. TryAddItemProperty picks a descriptor pair for each item type, with
 * help from AddFieldProperty and AddComboboxProperty. Combobox choice lists are kept in
 * _comboboxValues so OnInterchangeableInputTypeChanged can restore them when an input returns to
 * property mode.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using SympholightCore.Workflow.Model;

#endregion

namespace A
{
    /// <summary>
    /// Design-time block whose inputs are not fixed. They are rebuilt from whichever command
    /// template the library and command properties select.
    /// </summary>
    internal sealed class PersistentRdmCommandBlock : TriggerPortDesignTimeBlock
    {
        /// <summary>
        /// Source of the available libraries and their command templates. It is queried again on
        /// each library or command change rather than cached.
        /// </summary>
        private readonly Torverex.Contracts.Internal.RdmCommand.IRdmCommandTemplateLibraryManager _libraryManager;
        /// <summary>
        /// Choice lists for combobox-backed properties, keyed by the descriptor instances made in
        /// the latest BuildCommandInputs run. Lookups match only those instances, so the map is
        /// cleared before each rebuild. OnInterchangeableInputTypeChanged reads it later.
        /// </summary>
        private readonly Dictionary<SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor, List<Torverex.Base.Data.ValueDescriptionPair>> _comboboxValues = new Dictionary<SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor, List<Torverex.Base.Data.ValueDescriptionPair>>();

        /// <summary>
        /// Passes the block type and a fixed resource string to the base block, then keeps the
        /// library manager.
        /// </summary>
        public PersistentRdmCommandBlock(SympholightCore.Workflow.Model.IDesignTimeWorkflowModel owner, double posX, double posY, Guid tabView, Guid blockId, SympholightCore.Workflow.Model.WorkflowScheduleModes scheduleMode, Guid scheduleInstance, Torverex.Contracts.Internal.RdmCommand.IRdmCommandTemplateLibraryManager libraryManager) : base(owner, SympholightCore.Workflow.Blocks.Rdm.PersistentCommand.RdmPersistentCommandBlockDescriptors.ManufacturedBlockType, posX, posY, tabView, blockId, scheduleMode, scheduleInstance, OPS.K(46550))
        {
            _libraryManager = libraryManager;
            // Forces the outer trigger port on for every new block of this type.
            SetPropertyValue(TriggerPortDescriptors.UseOuterPort, true);
            // Must run after _libraryManager is assigned, because InitializeLibraries reads its
            // Libraries collection.
            InitializeLibraries();
        }

        /// <summary>
        /// Lets the base handle the change first, then compares the changed property's descriptor
        /// by reference against the library and command descriptors. Any other property needs
        /// nothing extra here.
        /// </summary>
        protected override void OnPropertyChanged(SympholightCore.Workflow.Model.IDesignTimeBlockProperty property)
        {
            base.OnPropertyChanged(property);
            if (property.Descriptor == SympholightCore.Workflow.Blocks.Rdm.PersistentCommand.RdmPersistentCommandBlockDescriptors.CommandLibraryDescriptor)
            {
                // The cast goes through object because the parameter is the interface type. A
                // library property of any other class would throw InvalidCastException here.
                OnLibraryChanged(
                    (ValueDescriptionPairDesignTimeBlockProperty<Torverex.Base.Data.GuidDescriptionPair>)(object)property);
            }
            else
            {
                // Command changes are handled only when the change was not a library change. A
                // single call never does both.
                if (property.Descriptor == SympholightCore.Workflow.Blocks.Rdm.PersistentCommand.RdmPersistentCommandBlockDescriptors.CommandDescriptor)
                {
                    OnCommandChanged(
                        (ValueDescriptionPairDesignTimeBlockProperty<
                            Torverex.Base.Data.GuidDescriptionPair>)(object)property);
                }
            }
        }

        /// <summary>
        /// When an input switches back to property mode, its new property content does not carry
        /// the combobox restrictions. This override puts back the fixed choice list, read-only text
        /// and required value for combobox items, then resets the value.
        /// </summary>
        protected override void OnInterchangeableInputTypeChanged(SympholightCore.Workflow.Model.IDesignTimeInterchangeableInput interchangeableInput, SympholightCore.Workflow.Model.IInterchangeableInputContent oldContent)
        {
            base.OnInterchangeableInputTypeChanged(interchangeableInput, oldContent);
            if (interchangeableInput.CurrentContentType == InterchangeableInputType.Property)
            {
                // A direct cast is used, so content that is not a DesignTimeBlockProperty throws.
                // BuildCommandInputs uses a safe "as" instead.
                SympholightCore.Workflow.Model.DesignTimeBlockProperty property = (SympholightCore.Workflow.Model.DesignTimeBlockProperty)(object)interchangeableInput.CurrentContent;
                if (_comboboxValues.TryGetValue(interchangeableInput.InputDescriptor.PropertyDescriptor, out List<Torverex.Base.Data.ValueDescriptionPair> values))
                {
                    // Combobox properties may only take one of the listed values: no free text and
                    // no unset state.
                    property.CanEditText = false;
                    property.CanUnsetValue = false;
                    // The element type of the stored list follows AddComboboxProperty: numeric
                    // comboboxes store IndexDescriptionPair and string comboboxes store
                    // StringDescriptionPair. The matching property type is tried first.
                    ValueDescriptionPairDesignTimeBlockProperty<Torverex.Base.Data.IndexDescriptionPair> indexProperty = property as ValueDescriptionPairDesignTimeBlockProperty<Torverex.Base.Data.IndexDescriptionPair>;
                    if (indexProperty != null)
                    {
                        // Cast<T> throws InvalidCastException if the list holds any pair of
                        // another type. Each list is built from a single T, so it is uniform.
                        indexProperty.UpdateAvailableValues(
                            values.Cast<Torverex.Base.Data.IndexDescriptionPair>()
                                .ToList());
                    }
                    else
                    {
                        ValueDescriptionPairDesignTimeBlockProperty<Torverex.Base.Data.StringDescriptionPair> stringProperty = property
                            as ValueDescriptionPairDesignTimeBlockProperty<Torverex.Base.Data.StringDescriptionPair>;
                        if (stringProperty != null)
                        {
                            stringProperty.UpdateAvailableValues(
                                values.Cast<Torverex.Base.Data.StringDescriptionPair>()
                                    .ToList());
                        }
                    }
                }

                // Runs for every input switched to property mode, combobox or not. Whatever value
                // the property held before the switch is replaced by the descriptor's initial
                // value, for a combobox the default chosen in AddComboboxProperty.
                property.SetValue(interchangeableInput.InputDescriptor.PropertyDescriptor.GetInitialValue());
            }
        }

        /// <summary>
        /// Makes sure a library is selected and, if one is, refills the command list from it.
        /// </summary>
        private void OnLibraryChanged(
            ValueDescriptionPairDesignTimeBlockProperty<Torverex.Base.Data.GuidDescriptionPair> libraryProperty)
        {
            // A cleared selection is replaced by the first available library. First throws
            // InvalidOperationException when the list is empty. This branch does not fill commands
            // itself.
            if (libraryProperty.Value == null)
            {
                libraryProperty.Value =
                    libraryProperty.AvailableValues
                        .First();
            }
            else
            {
                // The selected pair's Id is matched against the manager's current libraries.
                Guid libraryId = libraryProperty.Value.Id;
                Torverex.Contracts.
                    Internal.
                        RdmCommand.IRdmCommandTemplateLibrary library = _libraryManager
                            .Libraries
                            .FirstOrDefault(
                                b => b.Id == libraryId
                            );
                // An Id the manager no longer knows leaves the command list unchanged, with no
                // error.
                if (library != null)
                {
                    // FillCommands also replaces the selected command with the library's first
                    // command.
                    FillCommands(library);
                }
            }
        }

        /// <summary>
        /// Mirrors OnLibraryChanged for the command property: a null selection falls back to the
        /// first available command, and any other selection rebuilds the block's inputs.
        /// </summary>
        private void OnCommandChanged(
            ValueDescriptionPairDesignTimeBlockProperty<Torverex.Base.Data.GuidDescriptionPair> commandProperty)
        {
            if (commandProperty.Value == null)
            {
                // First throws InvalidOperationException if the command list is empty.
                commandProperty.Value =
                    commandProperty.AvailableValues
                        .First();
            }
            else
            {
                // The library Id comes from the block's current library property value, not from
                // the command pair. The two must match for the lookup in BuildCommandInputs to
                // succeed.
                Guid libraryId =
                    GetPropertyValue<Torverex.Base.Data.GuidDescriptionPair, Torverex.Base
                            .Data.GuidDescriptionPair>(SympholightCore.Workflow.Blocks.Rdm.PersistentCommand.RdmPersistentCommandBlockDescriptors.CommandLibraryDescriptor)
                        .Id;
                Guid commandId = commandProperty.Value.Id;
                // Rebuilds all item inputs for the selected command and replaces the existing
                // ones.
                BuildCommandInputs(libraryId, commandId);
            }
        }

        /// <summary>
        /// Replaces the block's interchangeable inputs with one input per supported item of the
        /// given command, in item order. Combobox restrictions are applied to each input created in
        /// property mode.
        /// </summary>
        private void BuildCommandInputs(Guid libraryId, Guid commandId)
        {
            // First throws InvalidOperationException when no library has this Id, unlike the
            // FirstOrDefault lookup in OnLibraryChanged.
            Torverex.Contracts.
                Internal.RdmCommand.IRdmCommandTemplateLibrary library = this._libraryManager.Libraries
                    .First(b => b.Id == libraryId);
            // An unknown command Id gives null, and the rest of the method then passes an empty
            // input list.
            Torverex.Contracts.
                Internal.RdmCommand.IRdmCommandTemplate command =
                library?.RdmCommands.FirstOrDefault(c => c.Id == commandId);
            // The inputs are collected here and set in one call at the end of the method.
            var inputs = new List<SympholightCore.Workflow.Model.IDesignTimeInterchangeableInput>();
            if (command != null)
            {
                List<SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor> properties
                    = new List<SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor>();
                List<SympholightCore.Workflow.Model.Descriptors.DataPortDescriptor> ports
                    = new List<SympholightCore.Workflow.Model.Descriptors.DataPortDescriptor>();
                // Cleared only when a command was found. If no command is found, the choice lists
                // from the previous build stay in the map.
                _comboboxValues.Clear();
                foreach (Torverex.Contracts.Internal.RdmCommand.IRdmCommandTemplateItem item in
                    command.RdmItems)
                {
                    // An item that cannot be mapped is reported through the notifier and skipped,
                    // and the remaining items are still processed. A failed item adds no
                    // descriptors, so the two lists stay in step.
                    if (!TryAddItemProperty(item, properties, ports, _comboboxValues))
                    {
                        _notifier.Error(OPS.K(46374) + item.DisplayName + OPS.K(46481) + DisplayName + OPS.K(46524));
                    }
                }

                // The properties and ports lists are parallel: entry i of each describes the same
                // item, and both go into one interchangeable input descriptor that starts in
                // property mode.
                for (int index = 0; index < properties.Count; index++)
                {
                    inputs.AddRange(
                        CreateDesignTimeInterchangableInputs(new[] {
                            new SympholightCore.Workflow.Model.Descriptors.InterchangeableInputDescriptor(
                                ports[index], properties[index],
                                SympholightCore.Workflow.Model.InterchangeableInputType.Property) }));
                    // Takes the input just appended for this descriptor, so that the combobox
                    // setup below applies to the right item.
                    SympholightCore.Workflow.Model.IDesignTimeInterchangeableInput input = inputs.Last();
                    // Only property-mode inputs whose descriptor has a stored choice list need
                    // this treatment. Plain fields keep the defaults from their descriptors.
                    if (input.CurrentContentType == InterchangeableInputType.Property &&
                        _comboboxValues.TryGetValue(properties[index], out List<Torverex.Base.Data.ValueDescriptionPair> values))
                    {
                        var property =
                            input.CurrentContent
                                as
                                SympholightCore.Workflow.Model.DesignTimeBlockProperty;
                        // A safe cast here: content of another class is left as it is instead of
                        // throwing.
                        if (property != null)
                        {
                            // Same restrictions as in OnInterchangeableInputTypeChanged, but the
                            // value is not reset, so the descriptor's default stays selected.
                            property.CanEditText = false;
                            property.CanUnsetValue = false;
                            ValueDescriptionPairDesignTimeBlockProperty<Torverex.Base.Data.IndexDescriptionPair> indexProperty = property
                                as ValueDescriptionPairDesignTimeBlockProperty<Torverex.Base.Data.IndexDescriptionPair>;
                            if (indexProperty != null)
                            {
                                indexProperty.UpdateAvailableValues(
                                    values.Cast<Torverex.Base.Data.IndexDescriptionPair>()
                                        .ToList());
                            }
                            else
                            {
                                ValueDescriptionPairDesignTimeBlockProperty<Torverex.Base.Data.StringDescriptionPair> stringProperty = property
                                    as ValueDescriptionPairDesignTimeBlockProperty<Torverex.Base.Data.StringDescriptionPair>;
                                if (stringProperty != null)
                                {
                                    stringProperty.UpdateAvailableValues(
                                        values.Cast<Torverex.Base.Data.StringDescriptionPair>()
                                            .ToList());
                                }
                            }
                        }
                    }
                }
            }

            // Called even when the command was not found. In that case the list is empty.
            SetInterchangeableInputs(inputs);
        }

        /// <summary>
        /// Builds a choice-list property from a combobox item whose entries hold values of type T.
        /// Only string, byte and ushort are passed in. Strings become StringDescriptionPair values
        /// with a string port, and numbers become IndexDescriptionPair values with an Int64 port.
        /// The full list is stored in comboboxValues under the new descriptor.
        /// </summary>
        private static void AddComboboxProperty<T>(Torverex.Contracts.Internal.RdmCommand.IRdmCommandTemplateItemCombobox<T> combobox,
            List<SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor> properties,
            List<SympholightCore.Workflow.Model.Descriptors.DataPortDescriptor> ports,
            Dictionary<SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor,
                List<Torverex.Base.Data.ValueDescriptionPair>> comboboxValues,
            string name, string displayName, string description, string groupName = null) where T : IComparable<T>
        {
            // Sized to the entry count; one pair is added per entry.
            var values = new List<Torverex.Base.Data.ValueDescriptionPair>(combobox.RdmEntries.Count);
            Torverex.Base.Data.ValueDescriptionPair defaultValue = null;
            var isFirstDescription = true;
            // Trailing newlines are removed before entry descriptions are appended. For example,
            // "Mode\n" becomes "Mode". TrimEnd throws NullReferenceException if the item has no
            // description.
            description = description.TrimEnd('\n');
            foreach (Torverex.Contracts.Internal.RdmCommand.IRdmCommandTemplateItemComboboxEntry entry in combobox.RdmEntries)
            {
                // A direct cast, so an entry whose value type is not T throws
                // InvalidCastException.
                Torverex.Contracts.Internal.RdmCommand.IRdmCommandTemplateItemComboboxEntry<T> typedEntry =
                    (Torverex.Contracts.Internal.RdmCommand.IRdmCommandTemplateItemComboboxEntry<T>)entry;
                // T is fixed per call, so every entry of a combobox takes the same branch and the
                // stored list holds only one pair type.
                if (typeof(T) == typeof(string))
                {
                    Torverex.Base.Data.StringDescriptionPair stringPair =
                        new Torverex.Base.Data.StringDescriptionPair(typedEntry.Value as string, typedEntry.DisplayName);
                    // Matched by string equality with the default, which is null if the default is
                    // not a string. Several matches leave the last one as the default.
                    if (stringPair.Id == combobox.Default as string)
                    {
                        defaultValue = stringPair;
                    }

                    values.Add(stringPair);
                }
                else
                {
                    // Numeric values are widened to int. With a byte combobox whose entries are 1,
                    // 3 and 5 and whose default is 3, the pair with index 3 becomes the default.
                    Torverex.Base.Data.IndexDescriptionPair indexPair =
                        new Torverex.Base.Data.IndexDescriptionPair(Convert.ToInt32(typedEntry.Value), typedEntry.DisplayName);
                    if (indexPair.Index == Convert.ToInt32(combobox.Default))
                    {
                        defaultValue = indexPair;
                    }

                    values.Add(indexPair);
                }

                // Entries with an empty description add nothing. The first entry that has one gets
                // a different leading separator from the later ones. With entries A("x"), B("")
                // and C("z"), only A and C are appended, in that order.
                if (!string.IsNullOrEmpty(entry.Description))
                {
                    description += (isFirstDescription ? OPS.K(46529) : OPS.K(6290)) + entry.DisplayName + OPS.K(46534) + entry.Description;
                    isFirstDescription = false;
                }
            }

            // If no entry matches the default, the first entry is used. First throws
            // InvalidOperationException when the combobox has no entries.
            if (defaultValue == null)
            {
                defaultValue = values.First();
            }

            SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor property;
            if (typeof(T) == typeof(string))
            {
                // The property label uses the combobox's own DisplayName, while the port below
                // uses the item display name passed in.
                property =
                    new SympholightCore.Workflow.Model.Descriptors.StringDescriptionPairBlockPropertyDescriptor(
                        name, combobox.DisplayName, defaultValue as Torverex.Base.Data.StringDescriptionPair,
                        SympholightCore.Workflow.Model.WorkflowPropertyAccess.DesignTimeRuntimeReadable, description, groupName);
                ports.Add(
                    new SympholightCore.Workflow.Model.Descriptors.StringPortDescriptor(name, displayName,
                        SympholightCore.Workflow.Model.PortDirection.In,
                        SympholightCore.Workflow.Model.AllowedPortModes.Both, groupName));
            }
            else
            {
                // Numeric comboboxes are shown as index choices, and their port carries Int64
                // values.
                property = new SympholightCore.Workflow.Model.Descriptors.IndexDescriptionPairBlockPropertyDescriptor(
                    name, combobox.DisplayName, defaultValue as Torverex.Base.Data.IndexDescriptionPair,
                    SympholightCore.Workflow.Model.WorkflowPropertyAccess.DesignTimeRuntimeReadable, description, groupName);
                ports.Add(
                    new SympholightCore.Workflow.Model.Descriptors.Int64PortDescriptor(name, displayName,
                        SympholightCore.Workflow.Model.PortDirection.In,
                        SympholightCore.Workflow.Model.AllowedPortModes.Both, groupName));
            }

            // The property and its port are appended together, which keeps the two lists parallel
            // for BuildCommandInputs.
            properties.Add(property);
            // The indexer replaces any list already stored for this descriptor instead of
            // throwing.
            comboboxValues[property] = values;
        }

        /// <summary>
        /// Adds an integer property and port for a numeric field item. A field that occurs more
        /// than once becomes an int array with the default repeated and an object port. A single
        /// field becomes an Int64 property with an Int64 port.
        /// </summary>
        private static void AddFieldProperty<T>(Torverex.Contracts.Internal.RdmCommand.IRdmCommandTemplateItemField<T> field,
            List<SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor> properties,
            List<SympholightCore.Workflow.Model.Descriptors.DataPortDescriptor> ports,
            string name,
            string displayName, string description, string groupName = null) where T : IComparable<T>, IComparable
        {
            if (field.Occurrence > 1)
            {
                // The array length is the occurrence count. Occurrence 3 with Default 7 gives [7,
                // 7, 7]. Convert.ToInt32 throws OverflowException for a default outside the int
                // range, for example a uint default above int.MaxValue.
                int[] defaults = Enumerable.Repeat(Convert.ToInt32(field.Default), (int)field.Occurrence)
                    .ToArray();
                properties.Add(
                    new SympholightCore.Workflow.Model.Descriptors.IntArrayBlockPropertyDescriptor(name, displayName, defaults,
                        SympholightCore.Workflow.Model.WorkflowPropertyAccess.DesignTimeRuntimeReadable, description, groupName));
                ports.Add(
                    new SympholightCore.Workflow.Model.Descriptors.ObjectPortDescriptor(name, displayName,
                        SympholightCore.Workflow.Model.PortDirection.In,
                        SympholightCore.Workflow.Model.AllowedPortModes.Both, groupName));
            }
            else
            {
                // A single value is widened to long, which holds every sbyte, byte, short, ushort,
                // int and uint default without loss.
                properties.Add(
                    new SympholightCore.Workflow.Model.Descriptors.Int64BlockPropertyDescriptor(name, displayName,
                        Convert.ToInt64(field.Default),
                        SympholightCore.Workflow.Model.WorkflowPropertyAccess.DesignTimeRuntimeReadable, description, groupName));
                ports.Add(
                    new SympholightCore.Workflow.Model.Descriptors.Int64PortDescriptor(name, displayName,
                        SympholightCore.Workflow.Model.PortDirection.In,
                        SympholightCore.Workflow.Model.AllowedPortModes.Both, groupName));
            }

            // Equal bounds, such as Min 0 and Max 0, mean the field has no range limit, so no
            // range attribute is added.
            if (!field.Min.Equals(field.Max))
            {
                // Last() is the property added just above in this call. For array properties the
                // range is attached as Int64 bounds as well.
                properties.Last()
                    .AddAttributes(new SympholightCore.Workflow.Model.BlockPropertyValueRangeAttribute(
                        Convert.ToInt64(field.Min), Convert.ToInt64(field.Max)));
            }
        }

        /// <summary>
        /// Maps one template item to a property descriptor and a matching port descriptor by
        /// testing its concrete type in a fixed order. It returns false for an unknown type or for
        /// a non-numeric item that occurs more than once, and in those cases nothing is added.
        /// </summary>
        private static bool TryAddItemProperty(Torverex.Contracts.Internal.RdmCommand.IRdmCommandTemplateItem item,
            List<SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor> properties,
            List<SympholightCore.Workflow.Model.Descriptors.DataPortDescriptor> ports,
            Dictionary<SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor,
                List<Torverex.Base.Data.ValueDescriptionPair>> comboboxValues)
        {
            // The property name takes the next 1-based position among the properties added so far.
            // Failed items add nothing, so the numbering has no gaps: with items A, B (fails) and
            // C, A gets 1 and C gets 2.
            string name = SympholightCore.Workflow.Blocks.Rdm.PersistentCommand.RdmPersistentCommandBlockDescriptors.PropertyId(OPS.K(46539), properties.Count + 1);
            string displayName = item.DisplayName;
            var description = item.Description;
            // Recorded so the final check can confirm that this item actually added a property.
            var countBefore = properties.Count;
            SympholightCore.Workflow.Blocks.Rdm.PersistentCommand.RdmCommandTemplateItemBitfield bitfield =
                item as SympholightCore.Workflow.Blocks.Rdm.PersistentCommand.RdmCommandTemplateItemBitfield;
            // A bitfield becomes a bit-array property with an object port. Repeated bitfields are
            // not supported.
            if (bitfield != null)
            {
                if (bitfield.Occurrence > 1)
                {
                    return false;
                }

                // The default comes from the bitfield's DefaultValueInternal rather than a Default
                // property.
                properties.Add(
                    new SympholightCore.Workflow.Model.Descriptors.BitArrayBlockPropertyDescriptor(name, displayName,
                        bitfield.DefaultValueInternal,
                        SympholightCore.Workflow.Model.WorkflowPropertyAccess.DesignTimeRuntimeReadable, description));
                ports.Add(
                    new SympholightCore.Workflow.Model.Descriptors.ObjectPortDescriptor(name, displayName,
                        SympholightCore.Workflow.Model.PortDirection.In,
                        SympholightCore.Workflow.Model.AllowedPortModes.Both));
            }
            else
            {
                SympholightCore.Workflow.Blocks.Rdm.PersistentCommand.RdmCommandTemplateItemBoolField boolField =
                    item as SympholightCore.Workflow.Blocks.Rdm.PersistentCommand.RdmCommandTemplateItemBoolField;
                if (boolField != null)
                {
                    // Repeated bool fields are rejected in the same way as repeated bitfields.
                    if (boolField.Occurrence > 1)
                    {
                        return false;
                    }

                    properties.Add(
                        new SympholightCore.Workflow.Model.Descriptors.BoolBlockPropertyDescriptor(name, displayName,
                            boolField.Default,
                            SympholightCore.Workflow.Model.WorkflowPropertyAccess.DesignTimeRuntimeReadable, description));
                    ports.Add(new SympholightCore.Workflow.Model.Descriptors.BoolPortDescriptor(name, displayName,
                        SympholightCore.Workflow.Model.PortDirection.In,
                        SympholightCore.Workflow.Model.AllowedPortModes.Both));
                }
                else
                {
                    // Date-time fields get an object port and an optional range attribute, added
                    // only when Min and Max differ.
                    SympholightCore.Workflow.Blocks.Rdm.PersistentCommand.RdmCommandTemplateItemDateTimeField dateTimeField =
                        item as SympholightCore.Workflow.Blocks.Rdm.PersistentCommand.RdmCommandTemplateItemDateTimeField;
                    if (dateTimeField != null)
                    {
                        if (dateTimeField.Occurrence > 1)
                        {
                            return false;
                        }

                        properties.Add(
                            new SympholightCore.Workflow.Model.Descriptors.DateTimeBlockPropertyDescriptor(name, displayName,
                                dateTimeField.Default,
                                SympholightCore.Workflow.Model.WorkflowPropertyAccess.DesignTimeRuntimeReadable, description));
                        ports.Add(
                            new SympholightCore.Workflow.Model.Descriptors.ObjectPortDescriptor(name, displayName,
                                SympholightCore.Workflow.Model.PortDirection.In,
                                SympholightCore.Workflow.Model.AllowedPortModes.Both));
                        if (!dateTimeField.Min.Equals(dateTimeField.Max))
                        {
                            // Unlike the numeric fields, the range here keeps the DateTime bounds
                            // as they are instead of converting them to long.
                            properties.Last()
                                .AddAttributes(
                                    new SympholightCore.Workflow.Model.BlockPropertyValueRangeAttribute(dateTimeField.Min,
                                        dateTimeField.Max)
                                );
                        }
                    }
                    else
                    {
                        SympholightCore.Workflow.Blocks.Rdm.PersistentCommand.RdmCommandTemplateItemStringField stringField =
                            item as SympholightCore.Workflow.Blocks.Rdm.PersistentCommand.RdmCommandTemplateItemStringField;
                        // Plain string fields get a free-text string property and a string port.
                        // Repeated string fields are rejected.
                        if (stringField != null)
                        {
                            if (stringField.Occurrence > 1)
                            {
                                return false;
                            }

                            properties.Add(
                                new SympholightCore.Workflow.Model.Descriptors.StringBlockPropertyDescriptor(name, displayName,
                                    stringField.Default,
                                    SympholightCore.Workflow.Model.WorkflowPropertyAccess.DesignTimeRuntimeReadable,
                                    description));
                            ports.Add(new SympholightCore.Workflow.Model.Descriptors.StringPortDescriptor(name, displayName,
                                SympholightCore.Workflow.Model.PortDirection.In,
                                SympholightCore.Workflow.Model.AllowedPortModes.Both));
                        }
                        else
                        {
                            SympholightCore.Workflow.Blocks.Rdm.PersistentCommand.RdmCommandTemplateItemInt16Field int16Field =
                                item as SympholightCore.Workflow.Blocks.Rdm.PersistentCommand.RdmCommandTemplateItemInt16Field;
                            // The numeric field types all go through AddFieldProperty, which
                            // handles repeated occurrences itself, so they are never rejected here
                            // for occurring more than once.
                            if (int16Field != null)
                            {
                                AddFieldProperty<short>(int16Field, properties, ports, name, displayName, description);
                            }
                            else
                            {
                                SympholightCore.Workflow.Blocks.Rdm.PersistentCommand.RdmCommandTemplateItemInt32Field int32Field =
                                    item as SympholightCore.Workflow.Blocks.Rdm.PersistentCommand.RdmCommandTemplateItemInt32Field;
                                if (int32Field != null)
                                {
                                    AddFieldProperty<int>(int32Field, properties, ports, name, displayName, description);
                                }
                                else
                                {
                                    SympholightCore.Workflow.Blocks.Rdm.PersistentCommand.RdmCommandTemplateItemUInt16Field uint16Field =
                                        item as SympholightCore.Workflow.Blocks.Rdm.PersistentCommand.RdmCommandTemplateItemUInt16Field;
                                    if (uint16Field != null)
                                    {
                                        AddFieldProperty<ushort>(uint16Field, properties, ports, name, displayName, description);
                                    }
                                    else
                                    {
                                        SympholightCore.Workflow.Blocks.Rdm.PersistentCommand.RdmCommandTemplateItemUInt16Combobox uint16Combobox =
                                            item as SympholightCore.Workflow.Blocks.Rdm.PersistentCommand.RdmCommandTemplateItemUInt16Combobox;
                                        // Numeric comboboxes and the string combobox go through
                                        // AddComboboxProperty, which also records their choice
                                        // lists.
                                        if (uint16Combobox != null)
                                        {
                                            AddComboboxProperty<ushort>(uint16Combobox, properties, ports, comboboxValues, name, displayName, description);
                                        }
                                        else
                                        {
                                            SympholightCore.Workflow.Blocks.Rdm.PersistentCommand.RdmCommandTemplateItemUInt32Field uint32Field =
                                                item as SympholightCore.Workflow.Blocks.Rdm.PersistentCommand.RdmCommandTemplateItemUInt32Field;
                                            if (uint32Field != null)
                                            {
                                                AddFieldProperty<uint>(uint32Field, properties, ports, name, displayName, description);
                                            }
                                            else
                                            {
                                                SympholightCore.Workflow.Blocks.Rdm.PersistentCommand.RdmCommandTemplateItemSByteField sbyteField =
                                                    item as SympholightCore.Workflow.Blocks.Rdm.PersistentCommand.RdmCommandTemplateItemSByteField;
                                                if (sbyteField != null)
                                                {
                                                    AddFieldProperty<sbyte>(sbyteField, properties, ports, name, displayName, description);
                                                }
                                                else
                                                {
                                                    SympholightCore.Workflow.Blocks.Rdm.PersistentCommand.RdmCommandTemplateItemByteField byteField =
                                                        item as SympholightCore.Workflow.Blocks.Rdm.PersistentCommand.RdmCommandTemplateItemByteField;
                                                    if (byteField != null)
                                                    {
                                                        AddFieldProperty<byte>(byteField, properties, ports, name, displayName, description);
                                                    }
                                                    else
                                                    {
                                                        SympholightCore.Workflow.Blocks.Rdm.PersistentCommand.RdmCommandTemplateItemByteCombobox
                                                            byteCombobox = item as
                                                                SympholightCore.Workflow.Blocks.Rdm.PersistentCommand
                                                                    .RdmCommandTemplateItemByteCombobox;
                                                        if (byteCombobox != null)
                                                        {
                                                            AddComboboxProperty<byte>(byteCombobox, properties, ports, comboboxValues, name, displayName, description);
                                                        }
                                                        else
                                                        {
                                                            SympholightCore.Workflow.Blocks.Rdm.PersistentCommand.
                                                                    RdmCommandTemplateItemStringCombobox stringCombobox
                                                                =
                                                                    item as
                                                                        SympholightCore.Workflow.Blocks.Rdm.PersistentCommand
                                                                            .RdmCommandTemplateItemStringCombobox;
                                                            // None of the supported types matched, so nothing is
                                                            // added and the caller reports the item.
                                                            if (stringCombobox == null)
                                                            {
                                                                return false;
                                                            }

                                                            AddComboboxProperty<string>(stringCombobox, properties, ports, comboboxValues, name, displayName, description);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Success means the parallel lists still have equal length and this call added at
            // least one property.
            return properties.Count == ports.Count && properties.Count > countBefore;
        }

        /// <summary>
        /// Fills the library choice list from the manager and locks it to listed values. A
        /// selection that is already set is kept.
        /// </summary>
        private void InitializeLibraries()
        {
            var libraries = new List<Torverex.Base.Data.GuidDescriptionPair>();
            foreach (Torverex.Contracts.Internal.RdmCommand.IRdmCommandTemplateLibrary library in _libraryManager.Libraries)
            {
                libraries.Add(new Torverex.Base.Data.GuidDescriptionPair(library.Id, library.DisplayName));
            }

            // If the property is not the expected generic type, the "as" gives null and the
            // library list is left untouched.
            ValueDescriptionPairDesignTimeBlockProperty<Torverex.Base.Data.GuidDescriptionPair> libraryProperty =
                GetProperty<Torverex.Base.Data.GuidDescriptionPair, Torverex.Base.Data.GuidDescriptionPair>(
                    SympholightCore.Workflow.Blocks.Rdm.PersistentCommand.RdmPersistentCommandBlockDescriptors.CommandLibraryDescriptor) as ValueDescriptionPairDesignTimeBlockProperty<Torverex.Base.Data.GuidDescriptionPair>;
            if (libraryProperty != null)
            {
                libraryProperty.CanUnsetValue = false;
                libraryProperty.CanEditText = false;
                // Every library currently known to the manager is offered, in the manager's order.
                libraryProperty.UpdateAvailableValues(libraries);
                if (libraryProperty.Value == null)
                {
                    // A block that has no selection yet prefers the library with a fixed Id, or
                    // else the first library. First throws InvalidOperationException when the
                    // manager has no libraries.
                    libraryProperty.Value = libraries.Find(f => f.Id == Guid.Parse(OPS.K(24194))) ?? libraries.First();
                }
            }
        }

        /// <summary>
        /// Offers every command of the given library and always selects its first command,
        /// replacing any earlier choice.
        /// </summary>
        private void FillCommands(Torverex.Contracts.Internal.RdmCommand.IRdmCommandTemplateLibrary library)
        {
            var commands = new List<Torverex.Base.Data.GuidDescriptionPair>();
            foreach (Torverex.Contracts.Internal.RdmCommand.IRdmCommandTemplate command in library.RdmCommands)
            {
                commands.Add(new Torverex.Base.Data.GuidDescriptionPair(command.Id, command.DisplayName));
            }

            ValueDescriptionPairDesignTimeBlockProperty<Torverex.Base.Data.GuidDescriptionPair> commandProperty =
                GetProperty<Torverex.Base.Data.GuidDescriptionPair, Torverex.Base.Data.GuidDescriptionPair>(
                    SympholightCore.Workflow.Blocks.Rdm.PersistentCommand.RdmPersistentCommandBlockDescriptors.CommandDescriptor) as ValueDescriptionPairDesignTimeBlockProperty<Torverex.Base.Data.GuidDescriptionPair>;
            if (commandProperty != null)
            {
                commandProperty.CanUnsetValue = false;
                commandProperty.CanEditText = false;
                commandProperty.UpdateAvailableValues(commands);
                // First throws InvalidOperationException for a library with no commands. This also
                // replaces a previously chosen command whenever the library changes.
                commandProperty.Value = commands.First();
            }
        }
    }
}
