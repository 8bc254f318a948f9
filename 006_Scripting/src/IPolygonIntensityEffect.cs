using Torverex.Content.Model;
using Torverex.Content.Model.Color;
using Torverex.Scripting.Compatibility;
using System.Timers;

namespace Scripting
{
    /// <summary>
    /// Renders a shape in a 2D intensity effect.
    /// </summary>
    public interface IPolygonIntensityEffect : IIntensity2DEffect, IIntensity2DRenderEffect, IPolygonEffect, IRatioAdaptable
    {
    	/// <summary>
    	/// When true, the area outside the polygon is filled instead of the inside.
    	/// </summary>
    	bool FillExterior { get; set; }
    }
}
