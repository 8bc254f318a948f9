// Stand-in for the product's renderer (Torverex.OldRenderEngine): moves the playing sequences on
// with the engine's clock; rendering their output is not rebuilt here.
using System;
using System.Collections.Specialized;
using System.Linq;
using Torverex.Content.Model;

namespace Torverex.OldRenderEngine.Sequencer.Engine
{
    /// <summary>
    /// Holds the sequences of the show and moves the playing ones on.
    /// </summary>
    public sealed class Sequencer
    {
        private readonly RuntimeContent _content;

        public Sequencer(RuntimeContent content)
        {
            _content = content;
            if (content.DesignTimeContent != null)
            {
                content.DesignTimeContent.ElementsChanged += OnElementsChanged;
            }
        }

        /// <summary>
        /// Raised when sequences were added to or removed from the show.
        /// </summary>
        public event EventHandler SequenceListChanged;

        /// <summary>
        /// Raised when a sequence reached its end and stopped.
        /// </summary>
        public event EventHandler<SequenceEventArgs> SequenceCompleted;

        /// <summary>
        /// All sequences of the show, highest priority first.
        /// </summary>
        public SequenceImpl[] GetSequences()
        {
            if (_content.DesignTimeContent == null)
            {
                return _content.GetAllInstances(Torverex.Content.Model.Sequence.Class).OfType<SequenceImpl>().ToArray();
            }
            return _content.DesignTimeContent.GetElementsByClass(Torverex.Content.Model.Sequence.Class)
                .Select(s => _content.EnforceInstance(s)).OfType<SequenceImpl>()
                .OrderByDescending(s => s.GetPropertyValue(Torverex.Content.Model.Sequence.PropertyPriority)).ToArray();
        }

        /// <summary>
        /// Moves the playing sequences on by <paramref name="elapsed"/> microseconds.
        /// </summary>
        public void Update(long elapsed)
        {
            foreach (var sequence in _content.GetAllInstances(Torverex.Content.Model.Sequence.Class).OfType<SequenceImpl>())
            {
                bool active = sequence.IsActive;
                sequence.Update(elapsed);
                if (active && !sequence.IsActive)
                {
                    SequenceCompleted?.Invoke(this, new SequenceEventArgs(sequence));
                }
            }
        }

        private void OnElementsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            bool sequences = e.Action == NotifyCollectionChangedAction.Reset
                || (e.NewItems != null && e.NewItems.OfType<DesignTimeContentObject>().Any(o => o.Type.ContentClass.IsKindOf(Torverex.Content.Model.Sequence.Class)))
                || (e.OldItems != null && e.OldItems.OfType<DesignTimeContentObject>().Any(o => o.Type.ContentClass.IsKindOf(Torverex.Content.Model.Sequence.Class)));
            if (sequences)
            {
                SequenceListChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
