/*
 * Extends IRGBWAChannelEffect for the 3D case with a settable Effect runtime content object.
 */
namespace Scripting
{
    public  interface IRGBWAChannel3DEffect : Scripting.IRGBWAChannelEffect
    {
        Torverex.Content.Model.RuntimeContentObject Effect { get; set; }
    }
}
