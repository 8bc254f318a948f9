/*
 * Extends IRGBAChannelEffect for the 2D case with a settable Effect runtime content object.
 */
namespace Scripting
{
    public  interface IRGBAChannel2DEffect : Scripting.IRGBAChannelEffect
    {
        Torverex.Content.Model.RuntimeContentObject Effect { get; set; }
    }
}
