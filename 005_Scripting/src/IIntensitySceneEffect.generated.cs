/*
 * Extends ISceneEffect for intensity scenes with a settable Scene runtime content object.
 */
namespace Scripting
{
    public  interface IIntensitySceneEffect : Scripting.ISceneEffect
    {
        Torverex.Content.Model.RuntimeContentObject Scene { get; set; }
    }
}
