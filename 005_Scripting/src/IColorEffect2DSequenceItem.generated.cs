/*
 * Adds a settable double Angle to the 2D channel-group sequence item contract for color effects.
 */
namespace Scripting
{
    public  interface IColorEffect2DSequenceItem : Scripting.IChannelGroupEffect2DSequenceItem
    {
        double Angle { get; set; }
    }
}
