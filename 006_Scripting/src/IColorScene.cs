namespace Scripting
{
    using System;
    

    using Torverex.Content.Model;
    using Torverex.Content.Model.Scene;
    using Torverex.Content.Model.SceneEffect;
    using Torverex.Scripting.Compatibility;
    
    /// <summary>
    /// Interface for managing ProColorScene runtime objects.
    /// </summary>
    /// <remarks>
    /// Changing the scene selected in a "Color Scene" rendering effect or sequence item is another way of adjusting what device and function are being triggered.
    /// The "Color Scene" defines which color capable devices and which color (sub-channel) channel of each device should fire each z plane. 
    /// The traditional use of a color scene is to specify and zone-based mapping of color devices (there is no "All Zones" option if you were curious).
    /// </remarks>
    [CLSCompliant(true)]
    public interface IColorScene : IContentScene
    {
        /// <summary>
        /// Gets or sets the FunctionSizes of the content instance.
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        CollectionPropertyValue<Size3D> FunctionSizes { get; set; }
    }
}
