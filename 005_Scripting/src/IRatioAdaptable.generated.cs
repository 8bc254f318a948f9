/*
 * Extends IRuntimeContentObject with a settable Ratio of type RatioUsages, which several shape and
 * span effects inherit.
 */
namespace Scripting
{
    public  interface IRatioAdaptable : Scripting.IRuntimeContentObject
    {
        Torverex.Content.Model.PositionMappedEffects.RatioUsages Ratio { get; set; }
    }
}
