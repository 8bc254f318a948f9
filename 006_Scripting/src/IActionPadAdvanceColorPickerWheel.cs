namespace Scripting
{
    using System;
    using System.Linq;

    /// <summary>
    /// Interface for managing ProAdvanceColorPickerWheel runtime objects.
    /// </summary>
    /// <remarks>
    /// An advanced color picker wheel (hue ring) is a palette that is usually mapped to one (or multiple) color-based effect(s) in an ActionPad (effect layer, sequence, color preset or scene).
    /// The hue ring (wheel) allows users to change the hue color setting of the mapped effect in the form of a xy coordinate pairing and an intensity defined by the intensity of the z setting which ranges from 0.0 to 1.0.
    /// Note that the Content uses the word "Pro" instated of "Advanced" to refer to this element.
    /// </remarks>
    [CLSCompliant(true)]
    public interface IActionPadAdvanceColorPickerWheel : IRuntimeContentObject
    {
        /// <summary>
        /// Gets or sets a ring width.
        /// </summary>
        /// <remarks>
        /// This property, when set by the mouse is not saved. It's only the representation of the required width at a time T.
        /// </remarks>
        int RingWidth { get; set; }
    }
}
