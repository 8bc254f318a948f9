/*
 * Describes the six-button GlassTouch T6 as a single block type built from shared GlassTouchBlock
 * descriptors, with no per-instance state. Each button number from 1 to 6 and its PortIndex label
 * go through the same factories, so the ports come in groups of six by kind. Every button also
 * gets a pair of per-button properties.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Endpoints.Model
{
    public static class GlassTouchT6Block
    {
        /// <summary>
        /// Index 0 is null so that the button numbers 1–6 from Enumerable.Range index the array
        /// directly; the entry for number i is passed as the second argument to every per-button
        /// factory.
        /// </summary>
        private static readonly string[] PortIndex = {null, "Ein ", "Zwei ", "Drei ", "Vier ", "Fünf ", "Sechs "};
        /// <summary>
        /// Ports in order: the on/off pressed port, then six each of pressed, LED input, short
        /// push, long-push start, long-push stop and double press, then the two on/off toggle
        /// events (39 in total). The casts give Concat a common IPortDescriptor element type.
        /// </summary>
        public static readonly IBlockType Type = new BlockType(
                "1e24cf28-a471-48b6-9685-dc777bff1b8d",
                "GlassTouch T6 (1-6)", false,
            new IPortDescriptor[] { GlassTouchBlock.ButtonOnOffIsPressed }
            .Concat(Enumerable.Range(1, 6).Select(i => (IPortDescriptor) GlassTouchBlock.ButtonIsPressed(i.ToString(), PortIndex[i])))
            .Concat(Enumerable.Range(1, 6).Select(i => GlassTouchBlock.LedIsOnInput(i.ToString(), PortIndex[i])))
            .Concat(Enumerable.Range(1, 6).Select(i => (IPortDescriptor) GlassTouchBlock.ButtonShortPush(i.ToString(), PortIndex[i])))
            .Concat(Enumerable.Range(1, 6).Select(i => (IPortDescriptor) GlassTouchBlock.ButtonLongPushStart(i.ToString(), PortIndex[i])))
            .Concat(Enumerable.Range(1, 6).Select(i => (IPortDescriptor) GlassTouchBlock.ButtonLongPushStop(i.ToString(), PortIndex[i])))
            .Concat(Enumerable.Range(1, 6).Select(i => (IPortDescriptor) GlassTouchBlock.ButtonDoublePress(i.ToString(), PortIndex[i])))
            .Concat(new IPortDescriptor[] { GlassTouchBlock.ButtonOnOffToggleOn,
                GlassTouchBlock.ButtonOnOffToggleOff }).ToList(),
            new BlockPropertyDescriptor[] {
                GlassTouchBlock.BeepOnChange,
                GlassTouchBlock.LongPushThreshold,
                GlassTouchBlock.LedOnOffRepresentsInternalButtonState }
            .Concat(Enumerable.Range(1, 6).SelectMany(i =>
            {
                // The toggle descriptor is hidden from the property grid. The LED descriptor
                // returned with it keeps whatever attributes the factory gave it, giving 3 + 6×2 =
                // 15 properties.
                var res = GlassTouchBlock.GetIsToggleButtonDescriptor(i.ToString(), PortIndex[i]);
                res.AddAttributes(new BlockPropertyPropertyGridVisibleAttribute(false));
                return new BlockPropertyDescriptor[]
                {
                    res,
                    GlassTouchBlock.GetLedRepresentsInternalButtonStateDescriptor(i.ToString(), PortIndex[i])
                };
            })).ToList());
    }
}
