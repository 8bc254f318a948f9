/*
 * Combines ISpiralEffect and IRatioAdaptable for color spirals and adds a settable double Radius.
 */
namespace Scripting
{
    public  interface IColorSpiralEffect : Scripting.ISpiralEffect, Scripting.IRatioAdaptable
    {
        double Radius { get; set; }
    }
}
