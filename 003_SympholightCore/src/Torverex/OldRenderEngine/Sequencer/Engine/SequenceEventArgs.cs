using System;

namespace Torverex.OldRenderEngine.Sequencer.Engine
{
    /// <summary>
    /// Names the sequence an event of the <see cref="Sequencer"/> is about.
    /// </summary>
    public sealed class SequenceEventArgs : EventArgs
    {
        public SequenceEventArgs(SequenceImpl sequence)
        {
            Sequence = sequence;
        }

        public SequenceImpl Sequence { get; }
    }
}
