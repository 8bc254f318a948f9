/*
 * Declares playback for a sequence with animatable properties: start, pause, continue and stop
 * drive playback, while the cue methods step to the previous or next cue or jump to and start a
 * given cue.
 */
using Torverex.Content.Project;
using Torverex.Content.Model;
using Torverex.Content.Model.Animation;
using Torverex.Content.Model.Sequence;

namespace Scripting
{
    public interface ISequence : IPropertyAnimator
    {
    	SequenceBlendMode SequenceBlendMode { get; set; }
        void Start();
        void Pause();
        void Continue();
        void Stop();
        void SetFinish(bool finish);
        void GoToPreviousCue();
        void GoToNextCue();
        void GoToCue(ISequenceCue cue);
        void StartCue(ISequenceCue cue);
    }
}
