/*
 * Defines the block type for a twelve-button touch switch. It reuses the port and property
 * descriptors from GlassTouchBlock and generates one copy per button, numbered 1 to 12. Ports are
 * grouped by kind, with all twelve press ports, then all twelve short-press ports, and so on,
 * rather than by button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Endpoints.Model
{
    public static class GlassTouchT12Block
    {
        /// <summary>
        /// Index 0 is null so the button number can index directly. The ranges start at 1, so that
        /// slot is never read, and button 5 maps to "5".
        /// </summary>
        private static readonly string[] IomNames = { null, "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "11", "12" };

        /// <summary>
        /// The ports are EnabledIn and ButtonOnOffIsPressed, then five groups of twelve, then the
        /// two LED toggle inputs, giving 64 ports in that order.
        /// </summary>
        public static readonly IBlockType Type = new BlockType(
            "GlassTouchT12",
            "Touch Switch 12 (CB Vtouch)",
            false,
            new List<IPortDescriptor>
            {
                CommonPortDescriptors.EnabledIn,
                GlassTouchBlock.ButtonOnOffIsPressed
            }
                // Button short, double, long etc. pressed
                .Concat(Enumerable.Range(1, 12).Select(iom => GlassTouchBlock.ButtonIsPressed(iom.ToString(), IomNames[iom]))).Concat(
                    Enumerable.Range(1, 12).Select(iom => GlassTouchBlock.ButtonIsShortPress(iom.ToString(), IomNames[iom])))
                .Concat(
                    Enumerable.Range(1, 12).Select(iom => GlassTouchBlock.ButtonIsDoublePress(iom.ToString(), IomNames[iom])))
                .Concat(
                    Enumerable.Range(1, 12).Select(iom => GlassTouchBlock.ButtonIsLongPress(iom.ToString(), IomNames[iom])))
                .Concat(
                    Enumerable.Range(1, 12).Select(iom => GlassTouchBlock.ButtonSwitchState(iom.ToString(), IomNames[iom])))
                // ON,OFF inputs for LEDs
                .Concat(new IPortDescriptor[]
                {
                    GlassTouchBlock.ButtonOnOffToggleOn,
                    GlassTouchBlock.ButtonOnOffToggleOff
                })
                .ToArray(),
            new List<BlockPropertyDescriptor>
            {
                GlassTouchBlock.BeepOnChange,
                GlassTouchBlock.LongPushThreshold,
                GlassTouchBlock.LedOnOffRepresentsInternalButtonState
            }
                .Concat(
                    Enumerable.Range(1, 12).Aggregate(new List<BlockPropertyDescriptor>(), (list, iom) =>
                    {
                        // Each button adds two properties in order: its toggle-button setting,
                        // then its LED setting, giving 24 properties after the three common ones.
                        var descriptor = GlassTouchBlock.GetIsToggleButtonDescriptor(iom.ToString(), IomNames[iom]);
                        // The toggle-button property is marked with a property-grid visibility
                        // attribute set to false, while the LED property is left without one.
                        descriptor.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));
                        list.Add(descriptor);
                        descriptor = GlassTouchBlock.GetLedRepresentsInternalButtonStateDescriptor(iom.ToString(), IomNames[iom]);
                        list.Add(descriptor);
                        return list;
                    })).ToArray(),
            null);
    }
}
