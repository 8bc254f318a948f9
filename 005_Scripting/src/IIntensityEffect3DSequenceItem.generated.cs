/*
 * Adds a settable double Roll to the 3D channel-group sequence item contract for intensity
 * effects.
 */
namespace Scripting
{
    public  interface IIntensityEffect3DSequenceItem : Scripting.IChannelGroupEffect3DSequenceItem
    {
        double Roll { get; set; }
    }
}
