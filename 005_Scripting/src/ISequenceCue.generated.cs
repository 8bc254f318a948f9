/*
 * Extends IRuntimeContentObject for sequence cues with a settable IsSkipStopPosition flag.
 */
namespace Scripting
{
    public  interface ISequenceCue : Scripting.IRuntimeContentObject
    {
        bool IsSkipStopPosition { get; set; }
    }
}
