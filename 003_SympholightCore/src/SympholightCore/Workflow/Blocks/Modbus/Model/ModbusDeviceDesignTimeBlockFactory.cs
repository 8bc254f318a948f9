/*
 * Keeps the workflow model's Modbus device targets in step with the external Modbus manager and
 * builds a design-time block for a selected device. The constructor subscribes to the manager's
 * added and removed events. An added device is registered as a target instance keyed by its id
 * string, and its PropertyChanged event is watched so later display-name changes rename that
 * instance and its tree entry. A removed device is dropped from the model by the same id string.
 */
using System.ComponentModel;
using SympholightCore.Modbus;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Properties;

namespace SympholightCore.Workflow.Blocks.Modbus.Model
{
    internal sealed class ModbusDeviceDesignTimeBlockFactory : DesignTimeBlockFactory
    {
        private readonly IDesignTimeWorkflowModel _owner;
        private readonly ExternalModbusManager _modbusManager;

        public ModbusDeviceDesignTimeBlockFactory(IDesignTimeWorkflowModel owner, ExternalModbusManager modbusManager)
            : base(ModbusDeviceBlock.Type, Hierarchy)
        {
            _owner = owner;
            _modbusManager = modbusManager;

            _modbusManager.ModbusDeviceAdded += OnModbusDeviceAdded;
            _modbusManager.ModbusDeviceRemoved += OnModbusDeviceRemoved;
        }

        /// <summary>
        /// Although declared after the constructor, this static field is set before any instance
        /// exists, so the base constructor call receives an initialized hierarchy.
        /// </summary>
        private static readonly HierarchyElement Hierarchy = new HierarchyElement(
            Strings.HierarchyBlocksModbus, Strings.HierarchyBlocksModbusDevice, 110, 8, string.Empty, Strings.HierarchyBlockDataFlow, true, true, false);

        /// <summary>
        /// Instance based Blocks
        /// </summary>
        public override bool CreatesInstanceBasedBlocks => true;

        internal override IDesignTimeBlock CreateBlockCore(IDesignTimeWorkflowModel model, string targetIdentifier, double positionX, double positionY, System.Guid tabView, System.Guid blockId, WorkflowScheduleModes scheduleMode, System.Guid scheduleInstance)
        {
            // 260 is passed through as the block's minimum connector-name width.
            return new ModbusDeviceDesignTimeBlock(model, targetIdentifier, positionX, positionY, tabView, blockId, scheduleMode, scheduleInstance, 260, _modbusManager);
        }

        private void OnModbusDeviceRemoved(object sender, ExternalModbusDeviceEventArgs e)
        {
            // The key must be the same id string used in OnModbusDeviceAdded, or the target
            // instance is not found for removal.
            _owner.RemoveTargetInstance(ManufacturedType, e.ModbusDevice.Id.ToString());
        }

        private void OnModbusDeviceAdded(object sender, ExternalModbusDeviceEventArgs e)
        {
            var hierarchyElement = new HierarchyElement(Hierarchy) { DisplayName = e.ModbusDevice.DisplayName };
            _owner.AddTargetInstance(ManufacturedType, new TargetInstance(e.ModbusDevice.Id.ToString(), e.ModbusDevice.DisplayName, string.Empty, ManufacturedType, hierarchyElement));
            // This subscription is what makes later device renames reach the target list.
            e.ModbusDevice.PropertyChanged += HandleExternalModbusdevicePropertyChanged;
        }

        private void HandleExternalModbusdevicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only DisplayName changes are handled, and nothing happens if the model has no target
            // instances registered for this block type.
            if (sender is ExternalModbusDevice externalModbusDevice && e.PropertyName == nameof(externalModbusDevice.DisplayName) &&
                _owner.AvailableTargetInstances.TryGetValue(ManufacturedType, out var targetInstances))
            {
                var id = externalModbusDevice.Id.ToString();

                foreach (var targetInstance in targetInstances)
                {
                    if (id == targetInstance.Id)
                    {
                        // A null device name falls back to the default block name, so neither the
                        // instance nor its tree entry is left unnamed.
                        var name = externalModbusDevice.DisplayName ?? Strings.DefaultModbusBlockName;
                        // A copy of the existing hierarchy with the new name is assigned, rather
                        // than changing the shared element in place.
                        var hierarchy = new HierarchyElement(targetInstance.TreeHierarchy) { DisplayName = name };
                        targetInstance.DisplayName = name;
                        targetInstance.TreeHierarchy = hierarchy;
                        // Only the first instance with a matching id is renamed.
                        break;
                    }
                }
            }
        }
    }
}
