/*
 * Extends IContentScene for RGBW scenes with a settable collection of Size3D values named
 * FunctionSizes.
 */
using Torverex.Scripting.Compatibility;


namespace Scripting
{
    public  interface IRgbwScene : Scripting.IContentScene
    {
        Torverex.Content.Model.CollectionPropertyValue<Size3D> FunctionSizes { get; set; }
    }
}
