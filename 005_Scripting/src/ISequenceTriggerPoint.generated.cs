/*
 * Extends IRuntimeContentObject for sequence trigger points with a settable long Position.
 */
namespace Scripting
{
    public  interface ISequenceTriggerPoint : Scripting.IRuntimeContentObject
    {
        long Position { get; set; }
    }
}
