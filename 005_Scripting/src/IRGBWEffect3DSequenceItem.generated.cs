/*
 * Adds a settable double Roll to the 3D channel-group sequence item contract for RGBW effects.
 */
namespace Scripting
{
    public  interface IRGBWEffect3DSequenceItem : Scripting.IChannelGroupEffect3DSequenceItem
    {
        double Roll { get; set; }
    }
}
