// Stand-in for the product's renderer (Torverex.OldRenderEngine): the runtime mutex group.
// The content model it works on is real.
using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Content.Model;
using Torverex.Contracts.Content;

namespace Torverex.OldRenderEngine.Sequencer.Engine
{
    /// <summary>
    /// The runtime object of a mutex group: it plays one of its sequences at a time and steps
    /// from one to the next. Its sequences are those listed in the group, or else the sequences
    /// naming the group's ID, ordered by their position in the group.
    /// </summary>
    public sealed class MutexGroupImpl : RuntimeContentObject, IMutexGroup
    {
        private readonly object _sync = new object();
        private int _current;

        public MutexGroupImpl(RuntimeContent owner, Guid id, object designTimeObjectIdentificator)
            : base(owner, Torverex.Content.Model.MutexGroup.Type, id, designTimeObjectIdentificator)
        {
        }

        public int MutexGroupId
        {
            get { return GetPropertyValue(Torverex.Content.Model.MutexGroup.PropertyDescriptorMutexId); }
        }

        public bool LoopGroup
        {
            get { return GetPropertyValue(Torverex.Content.Model.MutexGroup.PropertyLoopGroup); }
            set { SetPropertyValue(Torverex.Content.Model.MutexGroup.PropertyLoopGroup, value); }
        }

        /// <summary>
        /// When set, a sequence of the group that runs to its end is followed by the next one.
        /// </summary>
        public bool ContinueWithNextSequence { get; set; }

        public IList<SequenceImpl> SequenceList
        {
            get
            {
                var listed = GetPropertyValue(Torverex.Content.Model.MutexGroup.PropertySequences);
                if (listed != null && listed.Count > 0)
                {
                    return listed.OfType<SequenceImpl>().ToList();
                }

                int id = MutexGroupId;
                if (id == 0 || Owner == null || Owner.DesignTimeContent == null)
                {
                    return new List<SequenceImpl>();
                }
                return Owner.DesignTimeContent.GetElementsByClass(Torverex.Content.Model.Sequence.Class)
                    .Select(s => Owner.EnforceInstance(s)).OfType<SequenceImpl>()
                    .Where(s => s.MutexGroupId == id).OrderBy(s => s.MutexGroupIndex).ToList();
            }
        }

        public int SequenceCount
        {
            get { return SequenceList.Count; }
        }

        public int CurrentSequenceIndex
        {
            get
            {
                lock (_sync)
                {
                    return _current;
                }
            }
        }

        public SequenceImpl CurrentSequence
        {
            get
            {
                var sequences = SequenceList;
                int index = CurrentSequenceIndex;
                return index >= 0 && index < sequences.Count ? sequences[index] : null;
            }
        }

        public void Play()
        {
            var sequence = CurrentSequence;
            if (sequence != null)
            {
                Play(sequence);
            }
        }

        public void Pause()
        {
            CurrentSequence?.Pause();
        }

        public void Continue()
        {
            CurrentSequence?.Resume();
        }

        public void Stop()
        {
            CurrentSequence?.Stop();
        }

        /// <summary>
        /// Stops the current sequence and plays the next; past the last one the group goes on
        /// with the first when it loops, else stays at the last.
        /// </summary>
        public void NextSequence()
        {
            int count = SequenceCount;
            int index = CurrentSequenceIndex + 1;
            if (index >= count)
            {
                if (!LoopGroup)
                {
                    return;
                }
                index = 0;
            }
            GotoSequence(index);
        }

        /// <summary>
        /// Stops the current sequence and plays the previous; before the first one the group goes
        /// on with the last when it loops, else stays at the first.
        /// </summary>
        public void PreviousSequence()
        {
            int count = SequenceCount;
            int index = CurrentSequenceIndex - 1;
            if (index < 0)
            {
                if (!LoopGroup || count == 0)
                {
                    return;
                }
                index = count - 1;
            }
            GotoSequence(index);
        }

        /// <summary>
        /// Stops the current sequence and plays the one at <paramref name="index"/>; an index
        /// outside the group changes nothing.
        /// </summary>
        public void GotoSequence(int index)
        {
            var sequences = SequenceList;
            if (index < 0 || index >= sequences.Count)
            {
                return;
            }

            var current = CurrentSequence;
            if (current != null && current != sequences[index])
            {
                current.Stop();
            }
            lock (_sync)
            {
                _current = index;
            }
            Play(sequences[index]);
        }

        private void Play(SequenceImpl sequence)
        {
            sequence.Completed -= OnSequenceCompleted;
            sequence.Completed += OnSequenceCompleted;
            sequence.Play();
        }

        /// <summary>A sequence that is no longer the current one is not followed.</summary>
        private void OnSequenceCompleted(object sender, EventArgs e)
        {
            if (ContinueWithNextSequence && sender == CurrentSequence)
            {
                NextSequence();
            }
        }

        ISequence[] IMutexGroup.Sequences
        {
            get { return SequenceList.Cast<ISequence>().ToArray(); }
        }

        void IMutexGroup.GoToSequence(ISequence sequence)
        {
            GotoSequence(SequenceList.IndexOf(sequence as SequenceImpl));
        }

        protected override object OnInvokeMethod(ContentObjectMethodDescriptor method, object[] arguments)
        {
            if (method == Torverex.Content.Model.MutexGroup.MethodStart)
            {
                Play();
            }
            else if (method == Torverex.Content.Model.MutexGroup.MethodPause)
            {
                Pause();
            }
            else if (method == Torverex.Content.Model.MutexGroup.MethodContinue)
            {
                Continue();
            }
            else if (method == Torverex.Content.Model.MutexGroup.MethodStop)
            {
                Stop();
            }
            else if (method == Torverex.Content.Model.MutexGroup.MethodNextSequence)
            {
                NextSequence();
            }
            else if (method == Torverex.Content.Model.MutexGroup.MethodPreviousSequence)
            {
                PreviousSequence();
            }
            else if (method == Torverex.Content.Model.MutexGroup.MethodGotoSequence)
            {
                GotoSequence((int)arguments[0]);
            }
            else
            {
                return base.OnInvokeMethod(method, arguments);
            }
            return null;
        }
    }
}
