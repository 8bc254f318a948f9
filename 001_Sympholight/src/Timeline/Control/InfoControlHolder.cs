using System;
using System.Linq;
using Torverex.Content.Model;
using Torverex.Content.Model.Scenes;

namespace Sympholight.Timeline.Control
{
    /// <summary>
    /// Holds the sequence the timeline's info area shows; the timeline clone editor follows it.
    /// </summary>
    internal sealed class InfoControlHolder
    {
        private readonly DesignTimeContent _content;

        internal InfoControlHolder(DesignTimeContent content)
        {
            _content = content;
        }

        internal event EventHandler ContentChanged;

        internal DesignTimeContentObject CurrentSequence { get; private set; }

        /// <summary>
        /// Shows <paramref name="content"/>; ContentChanged is raised only when it is another one.
        /// </summary>
        internal void ContentClicked(DesignTimeContentObject content)
        {
            if (content == CurrentSequence)
            {
                return;
            }
            CurrentSequence = content;
            ContentChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The highest priority of the show's sequences (0 without any); a new sequence is put above it.
        /// </summary>
        internal int GetPositionForNewEmptyDropInWorkArea()
        {
            return _content.GetElementsByClass(Sequence.Class).Select(s => s.GetPropertyValue(Sequence.PropertyPriority)).DefaultIfEmpty(0).Max();
        }

        /// <summary>
        /// The first scene of the show that reaches <paramref name="sequence"/>; null if none does.
        /// </summary>
        internal DesignTimeContentObject GetSceneForSequence(DesignTimeContentObject sequence)
        {
            return _content.GetElementsByClass(ContentScene.Class).FirstOrDefault(scene => scene.GetReachableObjects().Contains(sequence));
        }
    }
}
