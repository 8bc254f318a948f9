using System.ComponentModel;

namespace SympholightCore.Workflow.Blocks.Misc.Model
{
    /// <summary>
    /// Defines the port type
    /// </summary>
    public enum InputType
    {
        /// <summary>
        /// Specialized port interface the allows for linking with another port, like a pixel or fader.
        /// </summary>
        [Description("Port")]
        Port,

        /// <summary>
        /// Specialized input interface that allows for linking with a property or port.
        /// </summary>
        [Description("Port Or Property")]
        Input,

        /// <summary>
        /// This allows for data entry that must come from a property
        /// </summary>
        [Description("Property")]
        Property
    }
}
