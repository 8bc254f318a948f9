namespace Scripting
{
    using System;

    /// <summary>
    /// Interface for managing ColorEffect3DSequenceItem runtime objects.
    /// </summary>
    /// <remarks>
    /// This object is an extension of the ColorEffect3DSequenceItem but with rotation settings.
    /// </remarks>
    [CLSCompliant(true)]
    public interface IColorEffect3DSequenceItem : IChannelGroupEffectSequenceItem, IChannelGroupEffect3DSequenceItem
    {
        /// <summary>
        /// Gets or sets the Roll of the content instance.
        /// </summary>
        /// <remarks>
        /// If you do not see the identifier that you are expecting, right-click the content instance in the Manager and select Properties to reveal its PropertyNames.
        /// </remarks>
        /// 
        double Roll { get; set; }
    }
}
