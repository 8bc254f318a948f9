namespace Scripting
{
    using System;

    /// <summary>
    /// Interface for managing ProBasicColorPicker runtime objects.
    /// </summary>
    /// <remarks>
    /// A basic color picker is a palette that is usually mapped to one (or multiple) color-based effect(s) in an ActionPad (effect layer, sequence, color preset or scene).
    /// The basic color picker allows users to change the color setting of the mapped effect in the form of a xy coordinate pairing. Z is not accessible is this case and is always equal to one.
    /// Note that the Content uses the word "Pro" instated of "Basic" to refer to this element.
    /// </remarks>
    [CLSCompliant(true)]
    public interface IActionPadBasicColorPicker : IRuntimeContentObject
    {
        /// <summary>
        /// Gets or sets the Hsv of the content instance.
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        string Hsv { get; set; }
    }
}
