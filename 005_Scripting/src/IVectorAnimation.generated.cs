/*
 * Extends IRuntimeContentObject with a settable int Dimensions, shared by the linear and step
 * vector animations.
 */
namespace Scripting
{
    public  interface IVectorAnimation : Scripting.IRuntimeContentObject
    {
        int Dimensions { get; set; }
    }
}
