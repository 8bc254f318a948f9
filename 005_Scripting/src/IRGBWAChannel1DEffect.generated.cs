/*
 * Extends IRGBWAChannelEffect for the 1D case with a settable Effect runtime content object.
 */
namespace Scripting
{
    public  interface IRGBWAChannel1DEffect : Scripting.IRGBWAChannelEffect
    {
        Torverex.Content.Model.RuntimeContentObject Effect { get; set; }
    }
}
