/*
 * Combines ISpiralEffect and IRatioAdaptable for intensity spirals and adds a settable double
 * Radius.
 */
namespace Scripting
{
    public  interface IIntensitySpiralEffect : Scripting.ISpiralEffect, Scripting.IRatioAdaptable
    {
        double Radius { get; set; }
    }
}
