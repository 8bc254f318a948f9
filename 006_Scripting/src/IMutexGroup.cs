/*
 * Groups an array of sequences behind playback controls: start, pause, continue and stop act on
 * the group, while the navigation calls move between its sequences.
 */
using Torverex.Content.Project;
using Torverex.Content.Model.Sequence;

namespace Scripting
{
    public interface IMutexGroup : IRuntimeContentObject
    {
        ISequence[] Sequences { get; set; }
        void Start();
        void Pause();
        void Continue();
        void Stop();
        void NextSequence();
        void PreviousSequence();
        void GotoSequence(int index);
    }
}
