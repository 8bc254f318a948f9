/*
 * Combines ISpan2DTo3DEffect and IRatioAdaptable for intensity and adds a settable _2DEffect
 * runtime content object.
 */
namespace Scripting
{
    public  interface ISpan2DTo3DIntensityEffect : Scripting.ISpan2DTo3DEffect, Scripting.IRatioAdaptable
    {
        Torverex.Content.Model.RuntimeContentObject _2DEffect { get; set; }
    }
}
