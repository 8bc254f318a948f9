/*
 * Extends IRGBWAChannelEffect for the 2D case with a settable Effect runtime content object.
 */
namespace Scripting
{
    public  interface IRGBWAChannel2DEffect : Scripting.IRGBWAChannelEffect
    {
        Torverex.Content.Model.RuntimeContentObject Effect { get; set; }
    }
}
