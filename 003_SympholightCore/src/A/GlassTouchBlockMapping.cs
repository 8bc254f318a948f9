/*
 * Builds, once in its static constructor, the single block type that the design-time block and the
 * block host both pass to their base classes, so every glass touch block shares these port and
 * property descriptors.
 */
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

// ReSharper disable once CheckNamespace
namespace A
{
    /// <summary>
    /// Represents the runtime mapping of the <see cref="GlassTouchBlock"/>.
    /// </summary>
    internal static class GlassTouchBlockMapping
    {
        #region Fields

        /// <summary>
        /// Contains the singleton block type.
        /// </summary>
        internal static readonly SympholightCore.Workflow.Model.IBlockType BlockTypeInstance;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes the <see cref="GlassTouchBlockMapping"/> class.
        /// </summary>
        static GlassTouchBlockMapping()
        {
            // Six port descriptors; the design-time block shows or hides the axb and axf ports
            // among them when its properties change.
            var lPortDescriptors = new PortDescriptor[]
                                       {
                                           USS.axb, USS.axc, USS.axd, USS.axe, USS.axf, USS.axg
                                       };

            var lBlockPropertyDescriptors = new BlockPropertyDescriptor[]
            {
                USS.awy,
                USS.awz,
                USS.axa
            };

            // An empty array, so the block type offers no interchangeable inputs.
            var lInterchangeableInputDescriptors = new InterchangeableInputDescriptor[0];

            // Set here, so the readonly field is ready before the class is first used.
            BlockTypeInstance =
                new BlockType(OPS.K(122353),
                    OPS.K(122388),
                    false,
                    false,
                    lPortDescriptors,
                    lBlockPropertyDescriptors,
                    lInterchangeableInputDescriptors);
        }

        #endregion
    }
}
