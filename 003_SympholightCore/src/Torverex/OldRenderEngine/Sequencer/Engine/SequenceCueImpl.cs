// Stand-in for the product's renderer (Torverex.OldRenderEngine): the runtime cue of a sequence.
// The content model it works on is real; the renderer's own maths are not rebuilt here.
using System;
using Torverex.Content.Model;
using Torverex.Contracts.Content;

namespace Torverex.OldRenderEngine.Sequencer.Engine
{
    /// <summary>
    /// The runtime object of a sequence cue.
    /// </summary>
    public sealed class SequenceCueImpl : RuntimeContentObject, ICue
    {
        public SequenceCueImpl(RuntimeContent owner, Guid id, object designTimeObjectIdentificator)
            : base(owner, SequenceCue.Type, id, designTimeObjectIdentificator)
        {
        }

        /// <summary>
        /// The length of the cue in microseconds.
        /// </summary>
        public long LengthMicroseconds
        {
            get { return GetPropertyValue(SequenceCue.PropertyLength); }
        }

        TimeSpan ICue.Length
        {
            get { return TimeSpan.FromTicks(LengthMicroseconds * 10); }
        }

        public TimeSpan FadeInTime
        {
            get { return TimeSpan.FromTicks(GetPropertyValue(SequenceCue.PropertyFadeInTime) * 10); }
        }

        public TimeSpan FadeOutTime
        {
            get { return TimeSpan.FromTicks(GetPropertyValue(SequenceCue.PropertyFadeOutTime) * 10); }
        }

        public bool UseSequenceFadeTime
        {
            get { return GetPropertyValue(SequenceCue.PropertyUseSequenceFadeTimes); }
        }

        public bool IsSkippedOnNext
        {
            get { return GetPropertyValue(SequenceCue.PropertyIsSkipStopPosition); }
        }

        public CueEndBehavior CueEndBehavior
        {
            get { return IsSkippedOnNext ? CueEndBehavior.Continue : CueEndBehavior.Stop; }
        }

        public CueSkipBehavior CueSkipBehavior
        {
            get { return GetPropertyValue(SequenceCue.PropertySkipFadeOutMode) == SequenceFadeMode.Cut ? CueSkipBehavior.Cut : CueSkipBehavior.FadeOut; }
        }

        public FadeBehavior FadeBehavior
        {
            get { return UseSequenceFadeTime ? FadeBehavior.Sequence : FadeBehavior.Cue; }
        }
    }
}
