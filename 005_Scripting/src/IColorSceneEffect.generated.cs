/*
 * Extends ISceneEffect for color scenes with a settable Scene runtime content object.
 */
namespace Scripting
{
    public  interface IColorSceneEffect : Scripting.ISceneEffect
    {
        Torverex.Content.Model.RuntimeContentObject Scene { get; set; }
    }
}
