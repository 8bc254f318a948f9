/*
 * Adds a settable double Angle to the 2D channel-group sequence item contract for RGBW effects.
 */
namespace Scripting
{
    public  interface IRGBWEffect2DSequenceItem : Scripting.IChannelGroupEffect2DSequenceItem
    {
        double Angle { get; set; }
    }
}
