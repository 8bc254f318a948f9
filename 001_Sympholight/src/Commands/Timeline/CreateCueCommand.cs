using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Base.Data;
using Torverex.Content.Model;
using Sympholight.Annotations;
using Sympholight.Timeline.Control;

namespace Sympholight.Commands.Timeline
{
    /// <summary>
    /// Creates a new cue in time line editor. This will cut a space into another cue if currently selected time is located on one.
    /// </summary>
    public class CreateCueCommand : AbstractCommand
    {
        /// <summary>
        /// The time line editor control.
        /// </summary>
        private readonly TimeLineEditor m_timeLineEditor;

        /// <summary>
        /// The design time content.
        /// </summary>
        private readonly DesignTimeContent m_designTimeContent;

        /// <summary>
        /// The sequence time.
        /// </summary>
        private readonly long m_sequenceTime;

        /// <summary>
        /// The length of the old cue.
        /// </summary>
        private long m_cutLength;

        /// <summary>
        /// The new generated cue ID.
        /// </summary>
        private string m_newCueId;

        /// <summary>
        /// The cutted cue ID, or empty string if no cut occured.
        /// </summary>
        private string m_cuttedCueId;

        /// <summary>
        /// Initializes a new instance of the <see cref="CreateCueCommand"/> class.
        /// </summary>
        /// <param name="cueEnd">The absolute end position of the new cue.</param>
        /// <param name="editor">The time line editor.</param>
        /// <param name="dtContent">The design time content.</param>
        /// <param name="focus">The focus element.</param>
        public CreateCueCommand(long cueEnd, TimeLineEditor editor, DesignTimeContent dtContent, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            m_timeLineEditor = editor;
            m_designTimeContent = dtContent;
            m_sequenceTime = cueEnd;
            m_cuttedCueId = string.Empty;
        }

        /// <summary>
        /// The sequence is a list of back-to-back cues whose lengths sum to positions; the new cue
        /// ends at m_sequenceTime, so it takes the span from the previous boundary up to that time.
        /// </summary>
        protected override void ExecuteCore()
        {
            var sequence = m_timeLineEditor.CurrentSequence;
            if (sequence == null)
            {
                m_timeLineEditor.RefreshTimedCue();
                return;
            }

            m_timeLineEditor.ResetSelectedCue();

            // Without a cue collection nothing is created, and m_newCueId stays null, so undo
            // finds nothing to remove.
            var cues = (ObjectRefCollectionDesignTimeProperty) sequence.GetProperty(Sequence.PropertyCues);
            if (cues != null)
            {
                var cuesList = cues.Value.Elements;

                var pos = 0L;
                var targetCue = -1;
                var cutCueLength = 0L;

                // find the cue that has to be cut
                for (var i = 0; i < cuesList.Count; i++)
                {
                    var cue = cuesList[i];
                    var cueLength = cue.GetPropertyValue(SequenceCue.PropertyLength);
                    var newEnd = pos + cueLength;

                    // A strict comparison means a time exactly on a cue boundary cuts nothing and
                    // moves on to the next cue. Example: lengths 1000 and 2000 with time 1500 cut
                    // the second cue, leaving it 1500 long, and insert a 500 long cue before it.
                    if (newEnd > m_sequenceTime)
                    {
                        // this one has to be cut
                        m_cuttedCueId = cue.GetPropertyValue(BaseContentClass.PropertyIdentifier);
                        // The full length is stored before it is shortened so that undo can
                        // restore it.
                        m_cutLength = cue.GetPropertyValue(SequenceCue.PropertyLength);

                        // adapt length
                        cue.SetPropertyValue(SequenceCue.PropertyLength, newEnd - m_sequenceTime);

                        cutCueLength = m_sequenceTime - pos;
                        targetCue = i;
                        break;
                    }

                    // Resets the cut marker on each passed cue, so it is set only when the loop
                    // breaks on a cut.
                    m_cuttedCueId = string.Empty;
                    pos = newEnd;
                }

                // Display names are collected before the new cue is added, so the new name cannot
                // collide with itself.
                var uniqueName = CreateUniqueCueName(cuesList);
                var name = sequence.GetPropertyValue(BaseContentClass.PropertyIdentifier) + "_Cue_" +
                            SequenceCue.Type.Identifier + "_";


                // The time is at or past the end of every cue, so the new cue is appended and
                // fills the gap from the last cue end. Example: lengths summing to 3000 with time
                // 4000 give a new cue 1000 long.
                if (targetCue < 0)
                {
                    cutCueLength = m_sequenceTime - pos;

                    // create new cue
                    var newCue = m_designTimeContent.CreateObject(SequenceCue.Type, Guid.NewGuid());
                    newCue.SetPropertyValue(SequenceCue.PropertyLength, cutCueLength);
                    newCue.SetPropertyValue(BaseContentClass.PropertyDisplayName, uniqueName);

                    m_newCueId = m_designTimeContent.GetUniqueIdentifier(newCue.Type, name);

                    newCue.SetPropertyValue(BaseContentClass.PropertyIdentifier, m_newCueId);

                    cues.AddCollectionValue(newCue);
                    // The collection holds its own reference, so the local reference from
                    // CreateObject is released here.
                    newCue.Release();

                    // cuesList is the list from before the add, so its count is the new cue's
                    // index.
                    targetCue = cuesList.Count;
                }
                else
                {
                    // create new cue
                    var newCue = m_designTimeContent.CreateObject(SequenceCue.Type, Guid.NewGuid());
                    newCue.SetPropertyValue(SequenceCue.PropertyLength, cutCueLength);
                    newCue.SetPropertyValue(BaseContentClass.PropertyDisplayName, uniqueName);

                    m_newCueId = m_designTimeContent.GetUniqueIdentifier(newCue.Type, name);

                    newCue.SetPropertyValue(BaseContentClass.PropertyIdentifier, m_newCueId);

                    // Inserting at the cut cue's index puts the new cue in front of it, filling
                    // the space the cut removed.
                    cues.InsertCollectionValue(targetCue, newCue);
                    newCue.Release();
                }

                m_timeLineEditor.RefreshCompleteTimeLineLayout();
                m_timeLineEditor.RefreshCueView(targetCue);
            }

            m_timeLineEditor.RefreshTimedCue();
        }

        /// <summary>
        /// Undo finds cues by identifier rather than by object, so it still works after the content
        /// objects are rebuilt.
        /// </summary>
        protected override void UnExecuteCore()
        {
            var sequence = m_timeLineEditor.CurrentSequence;
            var cue = m_newCueId == null ? null : FindCue(sequence, m_newCueId);
            if (cue != null)
            {
                m_timeLineEditor.ResetSelectedCue();

                var cues = (ObjectRefCollectionDesignTimeProperty)sequence.GetProperty(Sequence.PropertyCues);
                if (cues != null)
                {
                    cues.RemoveCollectionValue(cue);

                    // The cut cue gets its full length back only when a cut actually happened
                    // during execute.
                    if (!m_cuttedCueId.Equals(string.Empty))
                    {
                        var cuttedCue = FindCue(sequence, m_cuttedCueId);
                        cuttedCue?.SetPropertyValue(SequenceCue.PropertyLength, m_cutLength);
                    }

                    // The cue is removed from the collection before it is removed from the
                    // content.
                    m_designTimeContent.Remove(cue);
                }
            }

            m_timeLineEditor.RefreshTimedCue();
            m_timeLineEditor.RefreshCompleteTimeLineLayout();
        }

        /// <summary>
        /// Creates the unique cue name.
        /// </summary>
        /// <param name="cues">The cue list.</param>
        /// <returns>The unique cue name.</returns>
        private static string CreateUniqueCueName(IEnumerable<DesignTimeContentObject> cues)
        {
            // Existing names are registered without a check, so duplicates already in the list do
            // not fail, and "NewCue" is then made unique against all of them.
            var cueNameComponent = new UniqueNameComponent {Separator = '_'};
            foreach (var cue in cues)
            {
                cueNameComponent.RegisterNameWithoutCheck(cue.GetPropertyValue(BaseContentClass.PropertyDisplayName));
            }

            return cueNameComponent.RegisterName("NewCue");
        }

        /// <summary>
        /// Finds the cue with the specified identifier.
        /// </summary>
        /// <param name="sequence">The sequence containing the cues.</param>
        /// <param name="identifier">The identifier of the searched cue.</param>
        /// <returns>The cue or null if no cue has been found.</returns>
        private static DesignTimeContentObject FindCue(DesignTimeContentObject sequence, [NotNull] string identifier)
        {
            if (identifier == null)
            {
                throw new ArgumentNullException(nameof(identifier));
            }

            var cues = sequence.GetProperty(Sequence.PropertyCues).Value.Elements;
            return cues.FirstOrDefault(cue => cue.GetPropertyValue(BaseContentClass.PropertyIdentifier).Equals(identifier));
        }
    }
}
