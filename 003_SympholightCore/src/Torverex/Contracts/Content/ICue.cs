using System;

namespace Torverex.Contracts.Content
{
    /// <summary>
    /// A cue of a sequence, as clients see it.
    /// </summary>
    public interface ICue
    {
        string Identifier { get; }

        string DisplayName { get; }

        TimeSpan Length { get; }

        TimeSpan FadeInTime { get; }

        TimeSpan FadeOutTime { get; }

        bool UseSequenceFadeTime { get; }

        bool IsSkippedOnNext { get; }

        CueEndBehavior CueEndBehavior { get; }

        CueSkipBehavior CueSkipBehavior { get; }

        FadeBehavior FadeBehavior { get; }
    }
}
