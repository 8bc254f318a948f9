/*
 * Combines IPolygonEffect and IRatioAdaptable for color polygons and adds a settable FillExterior
 * flag.
 */
namespace Scripting
{
    public  interface IPolygonColorEffect : Scripting.IPolygonEffect, Scripting.IRatioAdaptable
    {
        bool FillExterior { get; set; }
    }
}
