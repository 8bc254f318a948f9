/*
 * Design-time keypad lighting block whose port list grows or shrinks with the number of keypad
 * buttons. The count comes from the target's relay bus interface: one button per Boolean attribute
 * whose identifier starts with "SwitchBit". It is recounted when the block is created and whenever
 * its target changes. When a saved block loads, the count is instead derived from its stored port
 * count. Each button owns two event-in ports, an off port and an LED port.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Torverex.Devices.Configuration;
using Torverex.Devices.Interfaces.Relay.Topology;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Persistence;

namespace SympholightCore.Configuration
{
    internal sealed class KeypadLighting : TargetBasedDesignTimeBlock
    {
        private readonly TargetBasedProvider _provider;

        private readonly int _parentPortCount;

        private int _numButton;

        public KeypadLighting(IDesignTimeWorkflowModel model,
            string id,
            string systemId,
            TargetBasedProvider provider,
            double x,
            double y,
            Guid blockID,
            Guid targetID,
            WorkflowScheduleModes scheduleMode,
            Guid initialState)
            : base(model, KeypadLightingRelayBlock.BlockTypeInstance, id, systemId, x, y, blockID, targetID,
                scheduleMode, initialState)
        {
            _provider = provider;
            // Read before UpdatePortCons adds any button ports, so it holds only the ports from
            // the block type itself; the load path subtracts it to find the button ports.
            _parentPortCount = Ports.Count;
            UpdatePortCons(id);
        }

        public int NumButton
        {
            get
            {
                return _numButton;
            }

            private set
            {
                // Assigning the current count is a no-op, so the ports are not rebuilt.
                if (_numButton != value)
                {
                    var newPorts = new List<IDesignTimePort>(Ports.Where(p => !p.PortDescriptor.Identifier.StartsWith("Btn", StringComparison.Ordinal)));

                    // Keeps the first two Btn ports per surviving button, which relies on ports
                    // being created in button order. Going from 4 to 1 keeps Btn1EnO and Btn1Led
                    // and drops the rest.
                    newPorts.AddRange(Ports.Where(p => p.PortDescriptor.Identifier.StartsWith("Btn", StringComparison.Ordinal)).Take(2 * Math.Min(_numButton, value)));

                    var descriptors =
                        new List<IPortDescriptor>();

                    // Adds only the buttons beyond the old count: going from 2 to 4 creates
                    // Btn3EnO, Btn3Led, Btn4EnO and Btn4Led.
                    for (var i = _numButton; i < value; i++)
                    {
                        descriptors.Add(
                            new EventInPortDescriptor(
                                "Btn" + (i + 1) + "EnO", "Btn" + (i + 1) + " Off",
                                null));
                        descriptors.Add(
                            new EventInPortDescriptor(
                                "Btn" + (i + 1) + "Led", "Btn" + (i + 1) + " LED",
                                null));
                    }

                    _numButton = value;
                    newPorts.AddRange(CreateDesignTimePorts(descriptors));
                    SetPorts(newPorts);
                }
            }
        }

        protected override void OnPreBlockLoading(IPersistentWorkflowBlock source)
        {
            base.OnPreBlockLoading(source);

            // Two ports per button sit on top of the base ports: 10 saved ports with 2 base ports
            // gives 4 buttons. Integer division drops an odd leftover port.
            NumButton = (source.Ports.Count - _parentPortCount) / 2;
        }

        protected override void OnTargetIdChanged(string oldTargetId, string newTargetId)
        {
            base.OnTargetIdChanged(oldTargetId, newTargetId);

            if (_provider != null)
            {
                UpdatePortCons(newTargetId);
            }
        }

        private void UpdatePortCons(string newTargetId)
        {
            var numButton = 0;

            // Without a relay bus interface the count stays 0, and every button port is removed.
            var relayBusInterface = _provider.GetTargetBusInterface(newTargetId, RelayBusInterface.Type);
            if (relayBusInterface != null)
            {
                for (var i = 0; i < relayBusInterface.Attributes.Count; i++)
                {
                    var attr = relayBusInterface.Attributes[i] as BoolAttribute;
                    if (attr?.Descriptor.Identifier.StartsWith("SwitchBit", StringComparison.Ordinal) == true)
                    {
                        ++numButton;
                    }
                }
            }

            NumButton = numButton;
        }
    }
}
