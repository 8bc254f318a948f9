/*
 * Declares the cue object that ISequence passes to GoToCue and StartCue, with one settable flag.
 */
using Torverex.Content.Project;
using Torverex.Content.Model.Sequence;
using Torverex.Content.Model;

namespace Scripting
{
    public interface ISequenceCue : IRuntimeContentObject
    {
    	bool IsSkipStopPosition { get; set; }
    }
}
