/*
 * Holds a settable array of ISequence objects and adds group playback commands: start, pause,
 * continue and stop, plus next, previous and go-to by integer index.
 */
namespace Scripting
{
    public  interface IMutexGroup : Scripting.IRuntimeContentObject
    {
        Scripting.ISequence[] Sequences { get; set; }
        void Start();
        void Pause();
        void Continue();
        void Stop();
        void NextSequence();
        void PreviousSequence();
        void GotoSequence(int index);
    }
}
