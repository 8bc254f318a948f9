/*
 * Extends IPropertyAnimator with a settable SequenceBlendMode and playback commands: start, pause,
 * continue and stop, a boolean finish setter, and cue navigation either by step (previous or next)
 * or by a given ISequenceCue, which can be gone to or started.
 */
namespace Scripting
{
    public  interface ISequence : Scripting.IPropertyAnimator
    {
        Torverex.Content.Model.SequenceBlendMode SequenceBlendMode { get; set; }
        void Start();
        void Pause();
        void Continue();
        void Stop();
        void SetFinish(bool finish);
        void GoToPreviousCue();
        void GoToNextCue();
        void GoToCue(Scripting.ISequenceCue cue);
        void StartCue(Scripting.ISequenceCue cue);
    }
}
