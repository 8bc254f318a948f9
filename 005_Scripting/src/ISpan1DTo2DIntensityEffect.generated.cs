/*
 * Combines ISpan1DTo2DEffect and IRatioAdaptable for intensity and adds a settable _1DEffect
 * runtime content object.
 */
namespace Scripting
{
    public  interface ISpan1DTo2DIntensityEffect : Scripting.ISpan1DTo2DEffect, Scripting.IRatioAdaptable
    {
        Torverex.Content.Model.RuntimeContentObject _1DEffect { get; set; }
    }
}
