/*
 * Builds the editing model behind a Modbus device block's value settings, with one item per device
 * value holding its input/output switches, refresh interval and raw or scaled unit. The
 * constructor reads the device's values, overlays the setups stored on the block, and offers
 * preset groups ("<all>", "<individual>" and the device configuration's groups). Picking a group
 * rewrites every item's switches, and any later manual switch moves the selection back to
 * "<individual>". The mUpdateEnabled flag keeps these two paths from triggering each other.
 * UpdateBlock writes the result back as recorded commands, first to the block property and then,
 * when it differs, to the device's bus interface attribute.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Interfaces.Modbus.Topology;
using Torverex.Modbus.Configs;
using Torverex.Modbus.Devices.Values;
using Torverex.Modbus.Util;
using Sympholight.Commands.Devices;
using Sympholight.Commands.Workflow;
using SympholightCore.Modbus;
using SympholightCore.Workflow.Blocks.Modbus.Model;

namespace Sympholight.Workflow.ViewModel
{
    /// <summary>
    /// Holds a device byte, a command byte and a port name, and lets listeners subscribe to a
    /// selection notification.
    /// </summary>
    public class InfraredPort
    {
        public InfraredPort(byte device, byte command, string portName)
        {
            Device = device;
            Command = command;
            PortName = portName;
        }

        public byte Device { get; set; }
        public byte Command { get; set; }
        public string PortName { get; set; }

        public event EventHandler SelectionNotificationOccurred;

        public void FireSelectionNotificationOccurred()
        {
            // Raised with the port as sender and empty arguments, and only when at least one
            // handler is attached.
            if (SelectionNotificationOccurred != null)
            {
                SelectionNotificationOccurred(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Immutable pair of a unit text and an icon number; the setup item below fills the icon number
    /// by casting a MiniIconType member.
    /// </summary>
    public class ModbusUnit
    {
        private readonly string mUnit;
        private readonly int mIconNo;

        public ModbusUnit(string unit, int iconNo)
        {
            mUnit = unit;
            mIconNo = iconNo;
        }

        public string Unit { get { return mUnit; } }
        public int IconNo { get { return mIconNo; } }
    }

    /// <summary>
    /// View item for one Modbus value; it raises PropertyChanged for the active switches, the
    /// refresh interval and the unit selection, but not for the availability flags.
    /// </summary>
    public class ModbusBlockValueSetupItem :
        INotifyPropertyChanged
    {
        /// <summary>
        /// Index 0 always holds the raw unit; index 1 exists only when the item was built with
        /// scaled value support, so the list has one or two entries.
        /// </summary>
        private readonly List<ModbusUnit> mUnits;
        private bool mIsInputActive;
        private bool mIsOutputActive;
        private int mReadRefreshInterval;
        private bool mSupportScaledValue;
        private int mSelectedUnitIndex;
        private bool mIsInputAvailable;
        private bool mIsOutputAvailable;
        private string mIdentifier;

        public ModbusBlockValueSetupItem(string identifier, string unit, string scaledUnit,
                                         bool isInputActive, bool isOutputActive, bool isInputAvailable, bool isOutputAvailable,
                                         int readRefreshInterval, bool supportScaledValue)
        {
            mUnits = new List<ModbusUnit>();
            // These go through the setters, but no handler can be attached yet, so no change
            // events reach the view model here.
            this.IsInputActive = isInputActive;
            this.IsOutputActive = isOutputActive;
            this.mIsInputAvailable = isInputAvailable;
            this.mIsOutputAvailable = isOutputAvailable;
            this.mIdentifier = identifier;
            this.mSupportScaledValue = supportScaledValue;
            // Passing the refresh time through the setter applies its clamping, so a configured 3
            // is stored as 10.
            this.ReadRefreshInterval = readRefreshInterval;
            mUnits.Add(new ModbusUnit(unit, (int) MiniIconType.otBalken));
            if (mSupportScaledValue)
            {
                mUnits.Add(new ModbusUnit(scaledUnit, (int) MiniIconType.otSinus));
            }
            // Selects the raw unit; stored setups may switch to index 1 afterwards.
            mSelectedUnitIndex = 0;
        }

        public bool IsInputActive
        {
            get { return mIsInputActive; }
            set
            {
                if (mIsInputActive == value)
                {
                    return;
                }

                mIsInputActive = value;
                OnPropertyChanged("IsInputActive");
            }
        }

        public bool IsOutputActive
        {
            get { return mIsOutputActive; }
            set
            {
                if (mIsOutputActive == value)
                {
                    return;
                }

                mIsOutputActive = value;
                OnPropertyChanged("IsOutputActive");
            }
        }

        public int ReadRefreshInterval
        {
            get { return mReadRefreshInterval; }
            set
            {
                // Worked values: -5 becomes 0, 0 stays 0 and 25 stays 25; 0 is the only value
                // below 10 that is kept.
                if(value < 0)
                {
                    value = 0;
                }
                // If a value between 1 and 10 is set, RefreshInterval is set to 10 seconds.
                else if(value > 0 && value < 10)
                {
                    value = 10;
                }

                // Compared after clamping, so with 10 stored, setting 4 becomes 10 and raises no
                // event.
                if (mReadRefreshInterval == value)
                {
                    return;
                }

                mReadRefreshInterval = value;
                OnPropertyChanged("ReadRefreshInterval");
            }
        }

        public bool SupportScaledValue
        {
            get { return mSupportScaledValue; }
            // Only the flag changes; Units was built in the constructor and keeps its one or two
            // entries.
            set { mSupportScaledValue = value; }
        }

        public IList<ModbusUnit> Units { get { return mUnits; } }
        public bool IsInputAvailable { get { return mIsInputAvailable; } set { mIsInputAvailable = value; } }
        public bool IsOutputAvailable { get { return mIsOutputAvailable; } set { mIsOutputAvailable = value; } }

        public Visibility InputVisibility
        {
            get
            {
                // Derived on each read from the availability flag, which has no change
                // notification of its own.
                if (!IsInputAvailable)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        public Visibility OutputVisibility
        {
            get
            {
                if (!IsOutputAvailable)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }
        public string Identifier { get { return mIdentifier; } set { mIdentifier = value; } }

        public int SelectedUnitIndex
        {
            get { return mSelectedUnitIndex; }
            set
            {
                // Out-of-range values are dropped silently: with only the raw unit, setting 1
                // leaves the index at 0. An in-range value raises the event even if it equals the
                // current one.
                if (value >= mUnits.Count || value < 0)
                {
                    return;
                }
                mSelectedUnitIndex = value;
                OnPropertyChanged("SelectedUnitIndex");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is read and checked before invoking, so having no subscribers is a
            // no-op.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    public partial class ModbusDeviceConfigurationViewModel
        : AbstractModelBase, System.IDisposable
    {
        /// <summary>
        /// System model used by UpdateBlock to find the target device and to record the device
        /// attribute command.
        /// </summary>
        private readonly ISystemModel mSystemModel;
        private readonly Sympholight.Commands.CommandManager mCommandManager;
        private readonly ModbusDeviceDesignTimeBlock mDesignTimeBlock;
        private readonly Sympholight.Commands.CommandManager.FocusDelegate mFocus;
        /// <summary>
        /// While false, item changes do not switch the selection to the individual group; false
        /// during construction and while a preset group is applied.
        /// </summary>
        private bool mUpdateEnabled;

        public ModbusDeviceConfigurationViewModel(
            ISystemModel systemModel,
            Sympholight.Commands.CommandManager undoRedoManager,
            Sympholight.Commands.CommandManager.FocusDelegate focus,
            SympholightCore.Workflow.Model.IDesignTimeBlock block)
        {
            mSystemModel = systemModel;
            mCommandManager = undoRedoManager;
            // A direct cast, so a block of any other type throws InvalidCastException here.
            mDesignTimeBlock = (ModbusDeviceDesignTimeBlock)block;
            mFocus = focus;
            mUpdateEnabled = false;

            List<ModbusBlockValueSetupItem> valueSetupItems = new List<ModbusBlockValueSetupItem>();
            var presetModbusValueGroups = new List<ModbusPresetValueGroup>();
            // Group list order is "<all>", then "<individual>", then any device configuration
            // groups; the individual instance is kept in a field so it can be selected by
            // reference later.
            mIndividualValueGroup = new ModbusPresetValueGroup("<individual>", ModbusPresetGroupType.Individual);
            presetModbusValueGroups.Add(new ModbusPresetValueGroup("<all>", ModbusPresetGroupType.All));
            presetModbusValueGroups.Add(mIndividualValueGroup);
            var configProvider = mDesignTimeBlock.GetCurrentModbusDeviceConfig();
            var deviceInstance = mDesignTimeBlock.GetCurrentModbusDevice();
            if (deviceInstance != null)
            {
                for (int i = 0; i < deviceInstance.ModbusValues.Values.Count; i++)
                {
                    var modbusValue = deviceInstance.ModbusValues.Values[i];
                    if (modbusValue != null)
                    {
                        // Input is tied to IsWritable and output to IsReadable, both for the
                        // active switch and the availability, so every supported direction starts
                        // switched on.
                        ModbusBlockValueSetupItem valueSetupItem = new ModbusBlockValueSetupItem(modbusValue.Identifier,
                                                                                                 modbusValue.ValueConfig.Unit,
                                                                                                 modbusValue.ValueConfig.ScaledUnit,
                                                                                                 modbusValue.ValueConfig.IsWritable,
                                                                                                 modbusValue.ValueConfig.IsReadable,
                                                                                                 modbusValue.ValueConfig.IsWritable,
                                                                                                 modbusValue.ValueConfig.IsReadable,
                                                                                                 modbusValue.RefreshTimeInSeconds,
                                                                                                 modbusValue.ValueConfig.HasScaledValue);
                        valueSetupItems.Add(valueSetupItem);
                    }
                }
            }

            // load stored setup items
            var storedSetups = mDesignTimeBlock.GetProperty<ModbusDeviceBlockValueSetupList, ModbusDeviceBlockValueSetupList>(ModbusDeviceBlock.ModbusValueSetups);

            // Without a stored setup list, the items keep those defaults and no device
            // configuration groups are added to the list.
            if (storedSetups != null && storedSetups.Value != null)
            {
                for (int i = 0; i < storedSetups.Value.Count; ++i)
                {
                    var currentBlockSetup = storedSetups.Value[i];
                    if (currentBlockSetup == null)
                    {
                        continue;
                    }

                    // The first item with the same identifier takes the stored values; stored
                    // entries that match no current value are ignored.
                    for (int j = 0; j < valueSetupItems.Count; ++j)
                    {
                        var currentViewItem = valueSetupItems[j];
                        if (currentViewItem != null && currentBlockSetup.Identifier == currentViewItem.Identifier)
                        {
                            currentViewItem.IsInputActive = currentBlockSetup.IsInputActive;
                            currentViewItem.IsOutputActive = currentBlockSetup.IsOutputActive;
                            // If the value has no scaled unit, the setter rejects index 1 and the
                            // raw unit stays selected.
                            currentViewItem.SelectedUnitIndex = currentBlockSetup.UseScaledValue ? 1 : 0;
                            break;
                        }
                    }
                }

                // Any missing link in the configuration chain yields an empty list, so only the
                // two fixed groups remain.
                var configValueGroups = configProvider?.ValueConfigs?.Groups != null ? configProvider.ValueConfigs.Groups.Groups : new List<IValueConfigGroup>();
                foreach (var group in configValueGroups)
                {
                    ModbusPresetValueGroup valueSetup = new ModbusPresetValueGroup(group.Identifier, ModbusPresetGroupType.Modbus);
                    presetModbusValueGroups.Add(valueSetup);
                }
            }

            // Case-insensitive invariant ordering, so "Flow" and "flow" compare equal and keep no
            // defined relative order.
            valueSetupItems.Sort(delegate(ModbusBlockValueSetupItem a, ModbusBlockValueSetupItem b)
                                 {
                                     return string.Compare(a.Identifier, b.Identifier, StringComparison.InvariantCultureIgnoreCase);
                                 });

            foreach (ModbusBlockValueSetupItem modbusPresetValue in valueSetupItems)
            {
                // Subscribed only after stored setups are applied, so restoring them cannot
                // trigger a switch to the individual group.
                modbusPresetValue.PropertyChanged += PresetValue_PropertyChanged;
            }

            ModbusValueList = new ObservableCollection<ModbusBlockValueSetupItem>(valueSetupItems);
            ModbusValueGroups = new ObservableCollection<ModbusPresetValueGroup>(presetModbusValueGroups);

            // Set on the field rather than the property, which skips ApplySelectedValueGroup and
            // the change notification.
            mCurrentValueGroup = this.mIndividualValueGroup;

            mUpdateEnabled = true;
        }

        /// <summary>
        /// Detaches the handler from each item in the current ModbusValueList so the items no
        /// longer call back into this view model.
        /// </summary>
        public void Dispose()
        {
            foreach (ModbusBlockValueSetupItem modbusPresetValue in this.ModbusValueList)
            {
                modbusPresetValue.PropertyChanged -= PresetValue_PropertyChanged;
            }
        }

        private readonly ModbusPresetValueGroup mIndividualValueGroup;

        private ModbusPresetValueGroup mCurrentValueGroup;
        public ModbusPresetValueGroup SelectedValueGroup
        {
            get
            {
                return mCurrentValueGroup;
            }

            set
            {
                // Reference comparison: reselecting the same group object neither reapplies it nor
                // notifies.
                if (this.mCurrentValueGroup == value)
                {
                    return;
                }

                this.mCurrentValueGroup = value;
                this.ApplySelectedValueGroup();
                this.OnPropertyChanged("SelectedValueGroup");
            }
        }

        private ObservableCollection<ModbusPresetValueGroup> mValueGroups;
        public ObservableCollection<ModbusPresetValueGroup> ModbusValueGroups
        {
            get
            {
                return this.mValueGroups;
            }
            set
            {
                this.mValueGroups = value;
            }
        }

        private ObservableCollection<ModbusBlockValueSetupItem> mModbusValueList;
        public ObservableCollection<ModbusBlockValueSetupItem> ModbusValueList
        {
            get
            {
                return this.mModbusValueList;
            }

            set
            {
                this.mModbusValueList = value;
            }
        }

        /// <summary>
        /// Called by the item handler after a manual switch; applying the individual group returns
        /// early and leaves every switch as it is.
        /// </summary>
        public void SelectIndividualGroup()
        {
            this.SelectedValueGroup = this.mIndividualValueGroup;
        }

        /// <summary>
        /// "&lt;all&gt;" switches on every direction each value supports, a group of the device
        /// configuration those of its values and off those of the others; "&lt;individual&gt;"
        /// leaves the values as they are. mUpdateEnabled is cleared meanwhile, so these changes do not
        /// select the individual group.
        /// </summary>
        private void ApplySelectedValueGroup()
        {
            var group = this.mCurrentValueGroup;
            if (group == null || group.GroupType == ModbusPresetGroupType.Individual || this.ModbusValueList == null)
            {
                return;
            }

            IValueConfigGroup configGroup = null;
            if (group.GroupType == ModbusPresetGroupType.Modbus)
            {
                // The group is looked up again by identifier in the current device configuration;
                // if it is no longer found, configGroup stays null and every value is switched
                // off.
                var configGroups = mDesignTimeBlock.GetCurrentModbusDeviceConfig()?.ValueConfigs?.Groups?.Groups;
                configGroup = configGroups?.FirstOrDefault(g => g.Identifier == group.Identifier);
            }

            // The previous state is restored rather than forced to true, so applying a group while
            // the flag is already false leaves it false.
            bool updateEnabled = mUpdateEnabled;
            mUpdateEnabled = false;
            foreach (ModbusBlockValueSetupItem item in this.ModbusValueList)
            {
                // Example: a group containing "A" with input available and output not gives A
                // input on and output off; a value outside the group gets both off.
                bool inGroup = group.GroupType == ModbusPresetGroupType.All || (configGroup != null && configGroup.IsValueIdentifierInGroup(item.Identifier));
                item.IsInputActive = inGroup && item.IsInputAvailable;
                item.IsOutputActive = inGroup && item.IsOutputAvailable;
            }
            mUpdateEnabled = updateEnabled;
        }

        /// <summary>
        /// Copies the current item state into the block property and the device attribute through
        /// the command manager, so both changes go through its recorded commands.
        /// </summary>
        public void UpdateBlock()
        {
            var valueSetupList = new ModbusDeviceBlockValueSetupList();

            for (int i = 0; i < ModbusValueList.Count; i++)
            {
                var valueSetupItem = ModbusValueList[i];
                if (valueSetupItem == null)
                {
                    continue;
                }

                // The scaled unit text falls back to "" for items with one unit, and
                // UseScaledValue is true exactly when index 1 is selected.
                valueSetupList.Add(new ModbusDeviceBlockValueSetup(valueSetupItem.Identifier,
                                                                   valueSetupItem.Units[0].Unit,
                                                                   valueSetupItem.Units.Count > 1 ? valueSetupItem.Units[1].Unit : "",
                                                                   valueSetupItem.IsInputActive,
                                                                   valueSetupItem.IsOutputActive,
                                                                   valueSetupItem.IsInputAvailable,
                                                                   valueSetupItem.IsOutputAvailable,
                                                                   valueSetupItem.ReadRefreshInterval,
                                                                   valueSetupItem.SelectedUnitIndex > 0));
            }

            // The block setup list is recorded first, and it includes every non-null item, whether
            // or not it is output-available.
            mCommandManager.RecordCommand(new ChangeBlockPropertyCommand(mDesignTimeBlock.Owner,
                                                                         mDesignTimeBlock.Id,
                                                                         ModbusDeviceBlock.ModbusValueSetups.Identifier,
                                                                         valueSetupList,
                                                                         mFocus));

            Guid nTargetId;
            Guid.TryParse(mDesignTimeBlock.TargetId, out nTargetId);
            // The device attribute is only touched when the system model returns a device for the
            // parsed target id.
            var nDeviceInfo = mSystemModel.GetDevice(nTargetId);
            if (nDeviceInfo != null)
            {
                ModbusDeviceValueSetupList deviceValueSetupList = new ModbusDeviceValueSetupList();
                for (int i = 0; i < ModbusValueList.Count; i++)
                {
                    var valueSetupItem = ModbusValueList[i];
                    // Only items with IsOutputAvailable (built from IsReadable) go into the device
                    // setup.
                    if (valueSetupItem == null || !valueSetupItem.IsOutputAvailable)
                    {
                        continue;
                    }

                    // The device gets the selected unit text, raw or scaled, instead of both units
                    // and a flag.
                    string valueUnit = valueSetupItem.Units[valueSetupItem.SelectedUnitIndex].Unit;
                    deviceValueSetupList.Add(new ModbusDeviceValueSetup(valueSetupItem.Identifier, valueUnit, valueSetupItem.ReadRefreshInterval));
                }

                string valueSetupString = deviceValueSetupList.Serialize();
                string deviceSetups = string.Empty;
                var busInterface = nDeviceInfo.FindSoleInterface(ModbusBusGenericInterface.Type);
                if (busInterface != null)
                {
                    deviceSetups = busInterface.GetAttributeValue<string>(ModbusBusGenericInterface.AttributeValuesSetup);
                }

                // Recording only on a difference keeps a second command out of the command manager
                // when the serialized setup is already stored on the interface.
                if (deviceSetups != valueSetupString)
                {
                    mCommandManager.RecordCommand(new SetSystemDeviceStringAttributeCommand<string>(mSystemModel, nTargetId, ModbusBusGenericInterface.Type, ModbusBusGenericInterface.AttributeValuesSetup, valueSetupString, mFocus));
                }
            }
        }

        /// <summary>
        /// Switching an input or output back to the individual group only happens while
        /// mUpdateEnabled is true.
        /// </summary>
        private void PresetValue_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to the two active switches count; refresh interval or unit changes
            // leave the selected group alone.
            if (mUpdateEnabled)
            {
                if (e.PropertyName == "IsInputActive" || e.PropertyName == "IsOutputActive")
                {
                    this.SelectIndividualGroup();
                }
            }
        }
    }

    /// <summary>
    /// Immutable entry of the preset group list, made of an identifier and a group type.
    /// </summary>
    public class ModbusPresetValueGroup : INotifyPropertyChanged
    {
        private readonly string mIdentifier;
        private readonly ModbusPresetGroupType mGroupType;

        public ModbusPresetValueGroup()
        {
            // The parameterless form yields an individual-type group named "<empty>".
            mIdentifier = "<empty>";
            mGroupType = ModbusPresetGroupType.Individual;
        }

        public ModbusPresetValueGroup(string identifier, ModbusPresetGroupType groupType)
        {
            mIdentifier = identifier;
            mGroupType = groupType;
        }

        public string Identifier { get { return mIdentifier; } }
        public ModbusPresetGroupType GroupType { get { return mGroupType; } }

        public event PropertyChangedEventHandler PropertyChanged;

        public override string ToString()
        {
            // Returns the identifier, so converting the group to a string gives its name, for
            // example "<all>".
            return Identifier;
        }

        [Torverex.Dali.Annotations.NotifyPropertyChangedInvocatorAttribute]
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // CallerMemberName fills the property name when the caller omits it, and the
            // null-conditional call skips the event when no handler is attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
