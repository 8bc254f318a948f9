/*
 * Undoable change of a sequence cue's length, addressed by the cue's identifier rather than by the
 * object, so every execute and undo looks the cue up again in the container's content. Consecutive
 * commands for the same cue merge, keeping the first original length and the last target length.
 */
using Torverex.Content.Model;
using Torverex.Content.Properties;
using Sympholight.Annotations;
using Sympholight.Commands;
using System;

namespace Sympholight.Commands.Timeline
{
    /// <summary>Undo and redo capable command for changing the length of a sequence cue.</summary>
    internal sealed class ChangeLengthCueCommand : AbstractCommand
    {
        private readonly ISequenceContainer container;
        private readonly long originalLength;
        private long length;
        private readonly string identifier;

        public ChangeLengthCueCommand(DesignTimeContentObject cue, long targetLength, ISequenceContainer container, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            this.container = container;
            originalLength = cue.GetPropertyValue(SequenceCue.PropertyLength);
            identifier = cue.GetPropertyValue(BaseContentClass.PropertyIdentifier);
            length = targetLength;
            // A drag that issues lengths 12 then 15 on a cue that started at 10 collapses into one
            // step whose undo restores 10.
            AllowToMergeWithPrevious = true;
        }

        public override bool TryToMerge(ICommand followingCommand)
        {
            if ((followingCommand is ChangeLengthCueCommand castedCommand)
                && (identifier == castedCommand.identifier))
            {
                length = castedCommand.length;
                return true;
            }

            return false;
        }

        protected override void ExecuteCore()
        {
            SetCueParameters(length);
        }

        protected override void UnExecuteCore()
        {
            SetCueParameters(originalLength);
        }

        /// <summary>
        /// If no cue carries the identifier, nothing changes. Otherwise the write is wrapped in
        /// BeginUpdate and EndUpdate, and the cues are refreshed before EndUpdate.
        /// </summary>
        private void SetCueParameters(long targetLength)
        {
            var targetObject = FindCueWithIdentifier(container.Content, identifier);
            if (targetObject != null)
            {
                container.BeginUpdate();
                targetObject.SetPropertyValue(SequenceCue.PropertyLength, targetLength);
                container.RefreshCues();
                container.EndUpdate();
            }
        }

        /// <summary>
        /// Linear search through the Cues collection; throws for a null identifier and returns null
        /// when no cue matches.
        /// </summary>
        private static DesignTimeContentObject FindCueWithIdentifier(DesignTimeContentObject sequenceItem, [NotNull] string itemIdentifier)
        {
            if (itemIdentifier == null)
            {
                throw new ArgumentNullException(nameof(itemIdentifier));
            }

            var cues = ((ObjectRefCollectionDesignTimeProperty)sequenceItem.GetProperty(Sequence.PropertyCues)).Value;
            foreach (DesignTimeContentObject cue in cues.Elements)
            {
                if (cue.GetPropertyValue(BaseContentClass.PropertyIdentifier).Equals(itemIdentifier))
                {
                    return cue;
                }
            }

            return default;
        }
    }
}
