/*
 * Extends IIntensityAsWEffect for the 3D case with a settable Effect runtime content object.
 */
namespace Scripting
{
    public  interface IIntensityAsW3DEffect : Scripting.IIntensityAsWEffect
    {
        Torverex.Content.Model.RuntimeContentObject Effect { get; set; }
    }
}
