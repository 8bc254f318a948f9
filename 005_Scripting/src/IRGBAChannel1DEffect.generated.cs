/*
 * Extends IRGBAChannelEffect for the 1D case with a settable Effect runtime content object.
 */
namespace Scripting
{
    public  interface IRGBAChannel1DEffect : Scripting.IRGBAChannelEffect
    {
        Torverex.Content.Model.RuntimeContentObject Effect { get; set; }
    }
}
