/*
 * Adds a settable double Angle to the 2D channel-group sequence item contract for intensity
 * effects.
 */
namespace Scripting
{
    public  interface IIntensityEffect2DSequenceItem : Scripting.IChannelGroupEffect2DSequenceItem
    {
        double Angle { get; set; }
    }
}
