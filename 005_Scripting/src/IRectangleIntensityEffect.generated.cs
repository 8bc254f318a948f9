/*
 * Combines IRectangleEffect and IRatioAdaptable for intensity rectangles and adds a settable
 * FillExterior flag.
 */
namespace Scripting
{
    public  interface IRectangleIntensityEffect : Scripting.IRectangleEffect, Scripting.IRatioAdaptable
    {
        bool FillExterior { get; set; }
    }
}
