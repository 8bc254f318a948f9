/*
 * Extends IContentScene for intensity scenes with a settable collection of Size3D values named
 * FunctionSizes.
 */
using Torverex.Scripting.Compatibility;


namespace Scripting
{
    public  interface IIntensityScene : Scripting.IContentScene
    {
        Torverex.Content.Model.CollectionPropertyValue<Size3D> FunctionSizes { get; set; }
    }
}
