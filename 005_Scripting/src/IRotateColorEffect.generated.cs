/*
 * Extends IRotateEffect for color rotation with a settable double Angle.
 */
namespace Scripting
{
    public  interface IRotateColorEffect : Scripting.IRotateEffect
    {
        double Angle { get; set; }
    }
}
