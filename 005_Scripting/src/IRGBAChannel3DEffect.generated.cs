/*
 * Extends IRGBAChannelEffect for the 3D case with a settable Effect runtime content object.
 */
namespace Scripting
{
    public  interface IRGBAChannel3DEffect : Scripting.IRGBAChannelEffect
    {
        Torverex.Content.Model.RuntimeContentObject Effect { get; set; }
    }
}
