using System;

namespace Torverex.Contracts.Content
{
    /// <summary>
    /// A sequence of the running show, as clients control it.
    /// </summary>
    public interface ISequence
    {
        bool IsLooping { get; set; }

        bool IsPaused { get; }

        bool IsActive { get; }

        bool IsStopping { get; }

        float Opacity { get; set; }

        TimeSpan Length { get; }

        TimeSpan Position { get; }

        string CurrentCueName { get; }

        string Identifier { get; }

        ICue CurrentCue { get; }

        ICue[] Cues { get; }

        int MutexGroupId { get; }

        int MutexGroupIndex { get; }

        IMutexGroup MutexGroup { get; }

        ICue GetCueByDisplayName(string displayName);

        ICue GetCueByIdentifier(string identifier);

        void Play();

        void Finish();

        void Stop();

        void Pause();

        void Resume();

        void GoToCue(ICue cue);

        void GoToNextCue();

        void GoToPreviousCue();
    }
}
