/*
 * Combines ITangentialEffect and IRatioAdaptable for intensity and adds a settable FillExterior
 * flag.
 */
namespace Scripting
{
    public  interface ITangentialIntensityEffect : Scripting.ITangentialEffect, Scripting.IRatioAdaptable
    {
        bool FillExterior { get; set; }
    }
}
