namespace Scripting
{
    using System;
    
    /// <summary>
    /// Interface for managing ColorEffect2DSequenceItem runtime objects.
    /// </summary>
    /// <remarks>
    /// This object is an extension of the ColorEffect2DSequenceItem but with rotation settings.
    /// </remarks>
    [CLSCompliant(true)]
    public interface IColorEffect2DSequenceItem : IChannelGroupEffectSequenceItem, IChannelGroupEffect2DSequenceItem
    {
        /// <summary>
        /// Gets or sets the Angle of the content instance.
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        double Angle { get; set; }
    }
}
