using Torverex.Content.Model;

namespace Torverex.Content.Properties
{
    /// <summary>
    /// An editor holding a sequence whose cues it shows: the cue commands change the sequence's
    /// cues between <see cref="BeginUpdate"/> and <see cref="EndUpdate"/> and have the editor
    /// show the cues again with <see cref="RefreshCues"/>.
    /// </summary>
    internal interface ISequenceContainer
    {
        /// <summary>
        /// The sequence whose cues are shown.
        /// </summary>
        DesignTimeContentObject Content { get; }

        void BeginUpdate();

        void RefreshCues();

        void EndUpdate();
    }
}
