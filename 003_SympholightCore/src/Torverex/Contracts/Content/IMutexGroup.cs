namespace Torverex.Contracts.Content
{
    /// <summary>
    /// A mutex group of the running show: sequences of which one plays at a time.
    /// </summary>
    public interface IMutexGroup
    {
        bool LoopGroup { get; set; }

        int MutexGroupId { get; }

        ISequence[] Sequences { get; }

        int SequenceCount { get; }

        int CurrentSequenceIndex { get; }

        void Play();

        void Pause();

        void Continue();

        void Stop();

        void NextSequence();

        void PreviousSequence();

        void GoToSequence(ISequence sequence);
    }
}
