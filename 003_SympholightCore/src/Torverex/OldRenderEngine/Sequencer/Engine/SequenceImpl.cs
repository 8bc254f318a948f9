// Stand-in for the product's renderer (Torverex.OldRenderEngine): the runtime sequence plays,
// pauses, stops and steps through its cues on the engine's clock; rendering its items is not
// rebuilt here. The content model it works on is real.
using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Content.Model;
using Torverex.Contracts.Content;
using Torverex.Contracts.Internal.Common;

namespace Torverex.OldRenderEngine.Sequencer.Engine
{
    /// <summary>
    /// The runtime object of a sequence. Its position runs in microseconds while it plays; at the
    /// end of a cue it holds until the next cue is called, unless the cue goes on by itself. A
    /// sequence that starts stops the other sequences of its mutex group.
    /// </summary>
    public sealed class SequenceImpl : RuntimeContentObject, ISequence
    {
        private readonly object _sync = new object();
        private long _position;
        private int _currentCue = -1;
        private bool _holding;

        public SequenceImpl(RuntimeContent owner, Guid id, object designTimeObjectIdentificator)
            : base(owner, Torverex.Content.Model.Sequence.Type, id, designTimeObjectIdentificator)
        {
        }

        /// <summary>
        /// Raised with the index of the cue that became current.
        /// </summary>
        public event EventHandler<ValueEventArgs<int>> CueChanged;

        /// <summary>
        /// Raised when the sequence reached the end of a cue and holds there.
        /// </summary>
        public event EventHandler CueCompleted;

        /// <summary>
        /// Raised when the sequence starts from its start position (not when a pause ends).
        /// </summary>
        public event EventHandler Started;

        /// <summary>
        /// Raised when an active (playing or paused) sequence is stopped.
        /// </summary>
        public event EventHandler Stopped;

        public event EventHandler Paused;

        public event EventHandler Resumed;

        /// <summary>
        /// Raised when the sequence ran to its end, or to the end of its cue while finishing, and
        /// stops there by itself.
        /// </summary>
        public event EventHandler Completed;

        public PlaybackState PlaybackState
        {
            get { return GetPropertyValue(Torverex.Content.Model.Sequence.PropertyPlaybackState); }
        }

        public bool IsPlaying
        {
            get { return PlaybackState == PlaybackState.Playing; }
        }

        public bool IsPaused
        {
            get { return PlaybackState == PlaybackState.Paused; }
        }

        /// <summary>
        /// True while the sequence plays or is paused.
        /// </summary>
        public bool IsActive
        {
            get { return PlaybackState != PlaybackState.NotPlaying; }
        }

        public bool IsStopping
        {
            get { return GetPropertyValue(Torverex.Content.Model.Sequence.PropertyIsStopping); }
        }

        public bool IsLooping
        {
            get { return GetPropertyValue(Torverex.Content.Model.Sequence.PropertyLoop); }
            set { SetPropertyValue(Torverex.Content.Model.Sequence.PropertyLoop, value); }
        }

        /// <summary>
        /// Sequences of higher priority are rendered over those of lower priority.
        /// </summary>
        public int Priority
        {
            get { return GetPropertyValue(Torverex.Content.Model.Sequence.PropertyPriority); }
            set { SetPropertyValue(Torverex.Content.Model.Sequence.PropertyPriority, value); }
        }

        /// <summary>
        /// Where the sequence starts playing, in microseconds.
        /// </summary>
        public long StartPosition
        {
            get { return GetPropertyValue(Torverex.Content.Model.Sequence.PropertyStart); }
            set { SetPropertyValue(Torverex.Content.Model.Sequence.PropertyStart, value); }
        }

        public float Opacity
        {
            get { return GetPropertyValue(Torverex.Content.Model.Sequence.PropertyOpacity); }
            set { SetPropertyValue(Torverex.Content.Model.Sequence.PropertyOpacity, value); }
        }

        /// <summary>
        /// The cues in playing order.
        /// </summary>
        public IList<SequenceCueImpl> CueList
        {
            get
            {
                var cues = GetPropertyValue(Torverex.Content.Model.Sequence.PropertyCues);
                return cues == null ? new List<SequenceCueImpl>() : cues.OfType<SequenceCueImpl>().ToList();
            }
        }

        /// <summary>
        /// The length in microseconds: the cues' lengths added up, or, without cues, the end of
        /// the last item.
        /// </summary>
        public long Length
        {
            get
            {
                var cues = CueList;
                if (cues.Count > 0)
                {
                    return cues.Sum(c => c.LengthMicroseconds);
                }

                var items = GetPropertyValue(Torverex.Content.Model.Sequence.PropertyItems);
                return items == null || items.Count == 0 ? 0L
                    : items.Where(i => i != null).Select(i => i.GetPropertyValue(SequenceItem.PropertyStart) + i.GetPropertyValue(SequenceItem.PropertyLength)).DefaultIfEmpty(0L).Max();
            }
        }

        /// <summary>
        /// The position in the sequence in microseconds; setting it seeks.
        /// </summary>
        public long Position
        {
            get
            {
                lock (_sync)
                {
                    return _position;
                }
            }
            set
            {
                lock (_sync)
                {
                    _position = Math.Max(0L, Math.Min(value, Length));
                    _holding = false;
                }
                UpdatePositionProperties();
                UpdateCurrentCue();
            }
        }

        /// <summary>
        /// The index of the current cue, -1 when the sequence doesn't play.
        /// </summary>
        public int CurrentCueIndex
        {
            get
            {
                lock (_sync)
                {
                    return _currentCue;
                }
            }
        }

        public SequenceCueImpl CurrentCueObject
        {
            get
            {
                var cues = CueList;
                int index = CurrentCueIndex;
                return index >= 0 && index < cues.Count ? cues[index] : null;
            }
        }

        public string CueName
        {
            get
            {
                var cue = CurrentCueObject;
                return cue == null ? string.Empty : cue.DisplayName ?? cue.Identifier;
            }
        }

        /// <summary>
        /// Starts the sequence from its start position, or continues it when it is paused.
        /// </summary>
        public void Play()
        {
            if (IsPaused)
            {
                Resume();
                return;
            }

            StopOtherSequencesOfMutexGroup();
            lock (_sync)
            {
                _position = Math.Min(GetPropertyValue(Torverex.Content.Model.Sequence.PropertyStart), Length);
                _holding = false;
                _currentCue = -1;
            }
            SetPropertyValueInternal(Torverex.Content.Model.Sequence.PropertyFinishing, false);
            SetPropertyValueInternal(Torverex.Content.Model.Sequence.PropertyIsStopping, false);
            SetPropertyValueInternal(Torverex.Content.Model.Sequence.PropertyPlaybackState, PlaybackState.Playing);
            UpdatePositionProperties();
            UpdateCurrentCue();
            Started?.Invoke(this, EventArgs.Empty);
        }

        public void Pause()
        {
            if (IsPlaying)
            {
                SetPropertyValueInternal(Torverex.Content.Model.Sequence.PropertyPlaybackState, PlaybackState.Paused);
                Paused?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Resume()
        {
            if (IsPaused)
            {
                StopOtherSequencesOfMutexGroup();
                SetPropertyValueInternal(Torverex.Content.Model.Sequence.PropertyPlaybackState, PlaybackState.Playing);
                Resumed?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Stop()
        {
            bool wasActive = IsActive;
            lock (_sync)
            {
                _position = 0L;
                _holding = false;
                _currentCue = -1;
            }
            SetPropertyValueInternal(Torverex.Content.Model.Sequence.PropertyFinishing, false);
            SetPropertyValueInternal(Torverex.Content.Model.Sequence.PropertyIsStopping, false);
            SetPropertyValueInternal(Torverex.Content.Model.Sequence.PropertyPlaybackState, PlaybackState.NotPlaying);
            UpdatePositionProperties();
            if (wasActive)
            {
                Stopped?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Sets whether the sequence stops at the end of the current cue.
        /// </summary>
        public void SetFinish(bool finish)
        {
            SetPropertyValueInternal(Torverex.Content.Model.Sequence.PropertyFinishing, finish);
        }

        public void GoToCue(RuntimeContentObject cue)
        {
            int index = CueList.IndexOf(cue as SequenceCueImpl);
            if (index >= 0)
            {
                GoToCueIndex(index);
            }
        }

        public void GoToNextCue()
        {
            int index = CurrentCueIndex;
            if (index + 1 < CueList.Count)
            {
                GoToCueIndex(index + 1);
            }
            else if (IsLooping && CueList.Count > 0)
            {
                GoToCueIndex(0);
            }
        }

        public void GoToPreviousCue()
        {
            int index = CurrentCueIndex;
            if (index > 0)
            {
                GoToCueIndex(index - 1);
            }
        }

        /// <summary>
        /// Goes back to the start of the current cue, or to the previous cue when the current one
        /// started less than <paramref name="threshold"/> microseconds ago.
        /// </summary>
        public void PreviousCue(long threshold)
        {
            int index = CurrentCueIndex;
            if (index < 0)
            {
                return;
            }
            if (Position - GetCueStart(index) < threshold && index > 0)
            {
                GoToCueIndex(index - 1);
            }
            else
            {
                GoToCueIndex(index);
            }
        }

        /// <summary>
        /// Moves a playing sequence on by <paramref name="elapsed"/> microseconds; called by the
        /// sequencer on each engine cycle.
        /// </summary>
        internal void Update(long elapsed)
        {
            if (!IsPlaying || elapsed <= 0)
            {
                return;
            }

            var cues = CueList;
            long length = Length;
            bool completed = false;
            bool stop = false;
            lock (_sync)
            {
                if (_holding)
                {
                    return;
                }

                long target = _position + elapsed;
                int cue = cues.Count == 0 ? -1 : IndexOfCueAt(cues, Math.Min(_position, Math.Max(0L, length - 1)));
                if (cue >= 0)
                {
                    long cueEnd = GetCueStart(cues, cue) + cues[cue].LengthMicroseconds;
                    if (target >= cueEnd && (!cues[cue].IsSkippedOnNext || GetPropertyValue(Torverex.Content.Model.Sequence.PropertyFinishing)))
                    {
                        // Holds at the end of the cue; a finishing sequence stops there.
                        _position = cueEnd;
                        _holding = true;
                        completed = true;
                        stop = GetPropertyValue(Torverex.Content.Model.Sequence.PropertyFinishing);
                        target = cueEnd;
                    }
                }

                if (!_holding && target >= length)
                {
                    if (IsLooping && length > 0)
                    {
                        target %= length;
                    }
                    else
                    {
                        target = length;
                        stop = true;
                    }
                }
                _position = target;
            }

            UpdatePositionProperties();
            UpdateCurrentCue();
            if (completed)
            {
                CueCompleted?.Invoke(this, EventArgs.Empty);
            }
            if (stop)
            {
                Stop();
                Completed?.Invoke(this, EventArgs.Empty);
            }
        }

        protected override object OnInvokeMethod(ContentObjectMethodDescriptor method, object[] arguments)
        {
            if (method == Torverex.Content.Model.Sequence.MethodStart)
            {
                Play();
            }
            else if (method == Torverex.Content.Model.Sequence.MethodPause)
            {
                Pause();
            }
            else if (method == Torverex.Content.Model.Sequence.MethodContinue)
            {
                Resume();
            }
            else if (method == Torverex.Content.Model.Sequence.MethodStop)
            {
                Stop();
            }
            else if (method == Torverex.Content.Model.Sequence.MethodSetFinish)
            {
                SetFinish((bool)arguments[0]);
            }
            else if (method == Torverex.Content.Model.Sequence.MethodGoToPreviousCue)
            {
                GoToPreviousCue();
            }
            else if (method == Torverex.Content.Model.Sequence.MethodGoToNextCue)
            {
                GoToNextCue();
            }
            else if (method == Torverex.Content.Model.Sequence.MethodGoToCue)
            {
                GoToCue((RuntimeContentObject)arguments[0]);
            }
            else if (method == Torverex.Content.Model.Sequence.MethodStartCue)
            {
                if (!IsActive)
                {
                    Play();
                }
                GoToCue((RuntimeContentObject)arguments[0]);
            }
            else
            {
                return base.OnInvokeMethod(method, arguments);
            }
            return null;
        }

        #region ISequence

        TimeSpan ISequence.Length
        {
            get { return TimeSpan.FromTicks(Length * 10); }
        }

        TimeSpan ISequence.Position
        {
            get { return TimeSpan.FromTicks(Position * 10); }
        }

        string ISequence.CurrentCueName
        {
            get { return CueName; }
        }

        ICue ISequence.CurrentCue
        {
            get { return CurrentCueObject; }
        }

        ICue[] ISequence.Cues
        {
            get { return CueList.Cast<ICue>().ToArray(); }
        }

        public int MutexGroupId
        {
            get { return GetPropertyValue(Torverex.Content.Model.Sequence.PropertyExcludeCollection); }
        }

        public int MutexGroupIndex
        {
            get { return GetPropertyValue(Torverex.Content.Model.Sequence.PropertyMutexPosition); }
        }

        IMutexGroup ISequence.MutexGroup
        {
            get
            {
                int id = MutexGroupId;
                return id == 0 || Owner == null ? null
                    : Owner.GetAllInstances(Torverex.Content.Model.MutexGroup.Class).OfType<MutexGroupImpl>().FirstOrDefault(g => g.MutexGroupId == id);
            }
        }

        public ICue GetCueByDisplayName(string displayName)
        {
            return CueList.FirstOrDefault(c => c.DisplayName == displayName);
        }

        public ICue GetCueByIdentifier(string identifier)
        {
            return CueList.FirstOrDefault(c => c.Identifier == identifier);
        }

        void ISequence.Finish()
        {
            SetFinish(true);
        }

        void ISequence.GoToCue(ICue cue)
        {
            GoToCue(cue as RuntimeContentObject);
        }

        #endregion

        private void GoToCueIndex(int index)
        {
            var cues = CueList;
            lock (_sync)
            {
                _position = GetCueStart(cues, index);
                _holding = false;
            }
            UpdatePositionProperties();
            UpdateCurrentCue();
        }

        private long GetCueStart(int index)
        {
            return GetCueStart(CueList, index);
        }

        private static long GetCueStart(IList<SequenceCueImpl> cues, int index)
        {
            long start = 0L;
            for (int i = 0; i < index && i < cues.Count; i++)
            {
                start += cues[i].LengthMicroseconds;
            }
            return start;
        }

        private static int IndexOfCueAt(IList<SequenceCueImpl> cues, long position)
        {
            long start = 0L;
            for (int i = 0; i < cues.Count; i++)
            {
                start += cues[i].LengthMicroseconds;
                if (position < start)
                {
                    return i;
                }
            }
            return cues.Count - 1;
        }

        private void UpdateCurrentCue()
        {
            var cues = CueList;
            int index;
            bool changed;
            lock (_sync)
            {
                index = !IsActive || cues.Count == 0 ? -1 : IndexOfCueAt(cues, _holding ? Math.Max(0L, _position - 1) : _position);
                changed = index != _currentCue;
                _currentCue = index;
            }
            if (changed && index >= 0)
            {
                CueChanged?.Invoke(this, new ValueEventArgs<int>(index));
            }
        }

        private void UpdatePositionProperties()
        {
            long position = Position;
            SetPropertyValueInternal(Torverex.Content.Model.Sequence.PropertySequencePosition, position);
            SetPropertyValueInternal(Torverex.Content.Model.Sequence.PropertyPlayerPosition, position);
        }

        private void StopOtherSequencesOfMutexGroup()
        {
            int group = MutexGroupId;
            if (group == 0 || Owner == null)
            {
                return;
            }

            foreach (var other in Owner.GetAllInstances(Torverex.Content.Model.Sequence.Class).OfType<SequenceImpl>())
            {
                if (other != this && other.MutexGroupId == group && other.IsActive)
                {
                    other.Stop();
                }
            }
        }
    }
}
