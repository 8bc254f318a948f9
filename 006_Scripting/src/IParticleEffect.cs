using Torverex.Content.Model;
using Torverex.Content.Model.Color;
using Torverex.Scripting.Compatibility;

namespace Scripting
{
    /// <summary>
    /// Displays a 2D effect of particles.
    /// </summary>
    public interface IParticleEffect : IColor2DRenderEffect, IColor2DEffect
    {
    	/// <summary>
    	/// Colors the particles can take, stored as a collection.
    	/// </summary>
    	CollectionPropertyValue<ProPhotoColor> Colors { get; set; }
    }
}
