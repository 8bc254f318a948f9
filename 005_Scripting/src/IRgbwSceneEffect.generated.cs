/*
 * Extends ISceneEffect for RGBW scenes with a settable Scene runtime content object.
 */
namespace Scripting
{
    public  interface IRgbwSceneEffect : Scripting.ISceneEffect
    {
        Torverex.Content.Model.RuntimeContentObject Scene { get; set; }
    }
}
