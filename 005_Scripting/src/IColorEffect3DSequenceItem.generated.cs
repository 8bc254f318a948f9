/*
 * Adds a settable double Roll to the 3D channel-group sequence item contract for color effects.
 */
namespace Scripting
{
    public  interface IColorEffect3DSequenceItem : Scripting.IChannelGroupEffect3DSequenceItem
    {
        double Roll { get; set; }
    }
}
