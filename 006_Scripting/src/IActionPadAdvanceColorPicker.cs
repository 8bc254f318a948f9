namespace Scripting
{
    using System;
    using Torverex.Content.ActionPad.Controls.ContentModel;
    using Torverex.Content.ActionPad.Controls.Data;
    using Torverex.Content.Model;

    /// <summary>
    /// Interface for managing ProAdvanceColorPicker runtime objects.
    /// </summary>
    /// <remarks>
    /// An advanced color picker is a palette that is usually mapped to one (or multiple) color-based effect(s) in an ActionPad (effect layer, sequence, color preset or scene).
    /// The advanced color picker allows users to change the color settings of the mapped effect in the form of a xy coordinate pairing and an intensity defined by the intensity of the z setting which ranges from 0.0 to 1.0.
    /// Note that the Content uses the word "Pro" instated of "Advanced" to refer to this element.
    /// </remarks>
    [CLSCompliant(true)]
    public interface IActionPadAdvanceColorPicker : IRuntimeContentObject
    {

        /// <summary>
        /// Gets or sets the advanced color picker mapping.
        /// </summary>
        /// <remarks>
        /// The advanced color picker is a palette that is usually mapped to one (or multiple) color-based effect(s) in an ActionPad (effect layer, sequence, color preset or scene).
        /// The advanced color picker allows users to change the color settings of the mapped effect in the form of a xy coordinate pairing and an intensity defined by the intensity of the z setting which ranges from 0.0 to 1.0.
        /// In addition, the coordinates are usually transformed behind the scenes if a color plane transofmration is specified on the advanced color mapping (e.g. can forced back to color primaries). Picking the color on the design surface with the advanced color picker with respect to a transformed yz plane is usually preferred.
        /// </remarks>
        ColorActionObject MappingTo { get; set; }
    }
}
