/*
 * Extends IColor2DRenderEffect for particles with a settable collection of ProPhotoColor values
 * named Colors.
 */
using Torverex.Scripting.Compatibility;


namespace Scripting
{
    public  interface IParticleEffect : Scripting.IColor2DRenderEffect
    {
        Torverex.Content.Model.CollectionPropertyValue<ProPhotoColor> Colors { get; set; }
    }
}
