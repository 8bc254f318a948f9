/*
 * Supplies relay-based keypad lighting blocks to the workflow designer, handing the relay block
 * type and a static menu hierarchy to the base provider. CreateTargetInstance wraps each managed
 * device as a selectable target named after its system device and keeps that name in step when it
 * changes. CreateDesignTimeBlock builds a KeypadLighting block bound to the target found for the
 * system id.
 */
using System;
using Torverex.Contracts.Internal.Threading;
using Torverex.Devices.Configuration;
using Torverex.Devices.DeviceManagement;
using SympholightCore.Workflow.Model;

namespace SympholightCore.Configuration
{
    internal sealed class KeypadLightingProvider : TargetBasedProvider
    {
        public KeypadLightingProvider(DevicesManager dm,
            KeypadLightingBusInterfaceDescriptor busInterfaceDescriptor,
            SystemDeviceType[] systemDeviceTypes,
            IDesignTimeWorkflowModel model,
            ISynchronizationTarget target)
            : base(KeypadLightingRelayBlock.BlockTypeInstance, dm, busInterfaceDescriptor, systemDeviceTypes, model, target, BlockHierarchy)
        {
        }

        /// <summary>
        /// Static hierarchy entry passed to the base constructor; it shares its category, title and
        /// identifier string with the value-block provider's entry.
        /// </summary>
        private static readonly HierarchyElement BlockHierarchy =
            new HierarchyElement(
                "Input / Output",
                "Keypad LED and Button Control",
                100,
                6,
                string.Empty,
                "54B337BF-A89D-4A87-84ED-F314F74EA02A",
                true,
                true,
                false);

        protected override IDesignTimeBlock CreateDesignTimeBlock(
            IDesignTimeWorkflowModel model,
            string systemId,
            double x,
            double y,
            Guid blockId,
            Guid targetId,
            WorkflowScheduleModes scheduleMode,
            Guid initialState)
        {
            return new KeypadLighting(model, systemId, GetTargetBySystemId(systemId), this, x, y, blockId, targetId,
                scheduleMode,
                initialState);
        }

        protected override TargetInstance CreateTargetInstance(IManagedDevice md)
        {
            // Stays null when the device has no live counterpart, so a device without one still
            // gets a target.
            string uid = null;
            if (md.LiveDevice != null)
            {
                uid = md.LiveDevice.GetIdentifierString();
            }

            var sd = md.SystemDevice;
            // Copies the provider's visual hierarchy and overrides only the display name, so each
            // target shows its own device name.
            var hierarchy = new HierarchyElement(VisualHierarchy) {DisplayName = sd.Name};
            var ti = new TargetInstance(sd.ID.ToString(), uid, sd.Name, sd.Type.DisplayName, ManufacturedType,
                hierarchy,
                md.SystemDeviceID);
            ti.DisplayNameChanged += OnDisplayNameChanged;

            return ti;
        }

        private static void OnDisplayNameChanged(object sender, Torverex.Base.Utils.ValueChangedEventArgs<string> e)
        {
            var instance = (TargetInstance) sender;

            // Replaces the hierarchy with a fresh copy carrying the new name instead of changing
            // the existing element in place.
            instance.TreeHierarchy = new HierarchyElement(instance.TreeHierarchy) {DisplayName = e.NewValue};
        }
    }
}
