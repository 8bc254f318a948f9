using Torverex.Content.Model;
using Sympholight.Commands;
using Sympholight.Editor;
using System;
using System.Collections.ObjectModel;

namespace Sympholight.Internal
{
    /// <summary>
    /// Splits the cues of the edited sequence at a given time stamp by inserting a new cue.
    /// </summary>
    internal sealed class SplitAtTimeCommand : AbstractCommand
    {
        private readonly OpRefEditor _editor;
        private readonly DesignTimeContent _designTimeContent;
        private readonly long _atTime;
        private long _endLength;
        private string _newId;
        private string _nextId;

        /// <summary>
        /// Initialize all fields for the split at time command.
        /// </summary>
        /// <param name="atTime">The time stamp, where the sequence shall be split.</param>
        /// <param name="editor">The editor providing all views.</param>
        public SplitAtTimeCommand(long atTime, OpRefEditor editor, DesignTimeContent designTimeContent, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _editor = editor;
            _designTimeContent = designTimeContent;
            _atTime = atTime;
            _nextId = string.Empty;
        }

        /// <summary>
        /// Execute this command.
        /// </summary>
        protected override void ExecuteCore()
        {
            var designTimeContentObject = _editor.Content;
            if (designTimeContentObject != null)
            {
                _editor.ClearFocus();

                var cues = (ObjectRefCollectionDesignTimeProperty)designTimeContentObject.GetProperty(Sequence.PropertyCues);
                if (cues != null)
                {
                    ReadOnlyCollection<DesignTimeContentObject> opElements = cues.Value.Elements;

                    long actOpEndAt = 0;
                    // The cut-off is the given time, compared with the summed cue lengths in the
                    // same units; with time 10 the cut-off is 10.
                    long cutOff = _atTime;
                    int idx = -1;
                    long actEndLength = 0;
                    foreach (var opRef in opElements)
                    {
                        long opLength = opRef.GetPropertyValue(SequenceCue.PropertyLength);
                        long sumOpEndAt = actOpEndAt + opLength;
                        // For lengths 4, 4, 4 and cut-off 10 the third cue ends at 12; it is
                        // shortened to 2, and a new cue of length 2 is inserted before it.
                        if (sumOpEndAt > cutOff)
                        {
                            // The original identifier and length are kept so undo can restore the
                            // shortened cue.
                            _nextId = opRef.GetPropertyValue(BaseContentClass.PropertyIdentifier);
                            _endLength = opRef.GetPropertyValue(SequenceCue.PropertyLength);
                            opRef.SetPropertyValue(SequenceCue.PropertyLength, sumOpEndAt - cutOff);
                            actEndLength = cutOff - actOpEndAt;
                            idx = opElements.IndexOf(opRef);
                            break;
                        }
                        else
                        {
                            _nextId = string.Empty;
                        }
                        actOpEndAt = sumOpEndAt;
                    }

                    var name = _editor.OperationName(opElements);
                    string defaultName = designTimeContentObject.GetPropertyValue(BaseContentClass.PropertyIdentifier) + "." + SequenceCue.Type.Identifier + SuffixCount;
                    // When no cue crosses the cut-off, idx stays -1, and the new cue is appended
                    // with the remaining distance to the cut-off.
                    if (idx < 0)
                    {
                        actEndLength = cutOff - actOpEndAt;
                        DesignTimeContentObject tpopEntry = _designTimeContent.CreateObject(SequenceCue.Type, Guid.NewGuid());
                        // The absolute length is used so a cut-off before the end of the last cue
                        // still gives a non-negative length.
                        tpopEntry.SetPropertyValue(SequenceCue.PropertyLength, Math.Abs(actEndLength));
                        tpopEntry.SetPropertyValue(BaseContentClass.PropertyDisplayName, name);
                        _newId = _designTimeContent.GetUniqueIdentifier(tpopEntry.Type, defaultName);
                        tpopEntry.SetPropertyValue(BaseContentClass.PropertyIdentifier, _newId);
                        cues.AddCollectionValue(tpopEntry);
                        // The collection holds its own reference, so the creation reference is
                        // released.
                        tpopEntry.Release();
                        idx = opElements.Count;
                    }
                    else
                    {
                        DesignTimeContentObject tpopEntry = _designTimeContent.CreateObject(SequenceCue.Type, Guid.NewGuid());
                        tpopEntry.SetPropertyValue(SequenceCue.PropertyLength, Math.Abs(actEndLength));
                        tpopEntry.SetPropertyValue(BaseContentClass.PropertyDisplayName, name);
                        _newId = _designTimeContent.GetUniqueIdentifier(tpopEntry.Type, defaultName);
                        tpopEntry.SetPropertyValue(BaseContentClass.PropertyIdentifier, _newId);
                        cues.InsertCollectionValue(idx, tpopEntry);
                        tpopEntry.Release();
                    }
                    _editor.SplitInvokeEditorAndRefresh();
                    _editor.RefreshTimeSlice(idx);
                }
            }
            _editor.ClearFocus();
        }

        /// <summary>
        /// Undo the operation done by execute.
        /// </summary>
        protected override void UnExecuteCore()
        {
            var designTimeContentObject = _editor.Content;
            // Undo finds the inserted cue by its generated identifier, so identifiers must stay
            // unchanged between execute and undo.
            var opRef = FindOpRef(designTimeContentObject, _newId);
            if (opRef != null)
            {
                _editor.ClearFocus();

                var cues = (ObjectRefCollectionDesignTimeProperty)designTimeContentObject.GetProperty(Sequence.PropertyCues);
                if (cues != null)
                {
                    cues.RemoveCollectionValue(opRef);
                    // An empty next identifier means no cue was shortened, so no length is
                    // restored.
                    if (!_nextId.Equals(string.Empty))
                    {
                        var opRefOld = FindOpRef(designTimeContentObject, _nextId);
                        opRefOld?.SetPropertyValue(SequenceCue.PropertyLength, _endLength);
                    }
                    // The cue is removed from the collection before it is removed from the
                    // content.
                    _designTimeContent.Remove(opRef);
                    _editor.RemoveTimeSlice(opRef);
                }
            }
            _editor.ClearFocus();
            _editor.SplitInvokeEditorAndRefresh();
        }

        /// <summary>
        /// Search for a content by it's identifier in the given container.
        /// </summary>
        /// <param name="parentContainer">The container to search in.</param>
        /// <param name="targetOpRefIdentifier">The identifier of the OpRef.</param>
        /// <returns>The found operation reference. If no reference could be found this returns null.</returns>
        private static DesignTimeContentObject FindOpRef(DesignTimeContentObject parentContainer, [Sympholight.Annotations.NotNull] string targetOpRefIdentifier)
        {
            if (targetOpRefIdentifier == null) { throw new ArgumentNullException(nameof(targetOpRefIdentifier)); }
            foreach (var opRef in parentContainer.GetProperty(Sequence.PropertyCues).Value.Elements)
            {
                if (opRef.GetPropertyValue(BaseContentClass.PropertyIdentifier).Equals(targetOpRefIdentifier))
                {
                    return opRef;
                }
            }
            return null;
        }
    }
}
