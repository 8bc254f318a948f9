using System.Timers;
using Torverex.Content.Model;
using Torverex.Content.Model.Animation;
using Torverex.Content.Model.Color;
using Torverex.Content.Model.Layer;
using Torverex.Content.Model.Location;
using Torverex.Content.Model.Sequence;
using Torverex.Content.Model.Transform;
using Torverex.Content.Model.PositionMappedEffects;

namespace Scripting
{
    /// <summary>
    /// Repeatedly shows a 2D effect horizontally or vertically in 1D effect.
    /// </summary>
    public interface ITilingIntensityEffect : IIntensity2DEffect, IIntensity2DRenderEffect, ITilingEffect
    {
    	/// <summary>
    	/// Number of rows the tiled intensity effect is repeated in, held as an integer.
    	/// </summary>
    	int Rows { get; set; }
    }
}
