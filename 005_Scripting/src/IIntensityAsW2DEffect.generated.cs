/*
 * Extends IIntensityAsWEffect for the 2D case with a settable Effect runtime content object.
 */
namespace Scripting
{
    public  interface IIntensityAsW2DEffect : Scripting.IIntensityAsWEffect
    {
        Torverex.Content.Model.RuntimeContentObject Effect { get; set; }
    }
}
