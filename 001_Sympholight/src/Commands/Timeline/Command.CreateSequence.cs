/*
 * Creates a sequence object with a given priority in the design-time content, and removes that
 * object again on undo. The sequence's ID is fixed at the first execute, so redo creates an object
 * with the same ID and undo can always find it by that ID.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Torverex.Content.Model;

namespace Sympholight.Commands.Timeline
{
    public class CreateSequenceCommand : AbstractCommand
    {
        private readonly DesignTimeContent _designTimeContent;
        private readonly int _priority;
        private Guid _newSequenceId;

        /// <summary>
        /// Leaving newSequenceId at its default (Guid.Empty) lets ExecuteCore generate one; a null
        /// designTimeContent throws at once.
        /// </summary>
        internal CreateSequenceCommand(DesignTimeContent designTimeContent, int priority, CommandManager.FocusDelegate focus, Guid newSequenceId = new Guid())
            : base(focus)
        {
            if (designTimeContent == null)
            {
                throw new ArgumentNullException("designTimeContent");
            }

            _designTimeContent = designTimeContent;
            _priority = priority;
            _newSequenceId = newSequenceId;
        }

        protected override void ExecuteCore()
        {
            // The generated ID is stored in the field, so later redos reuse it instead of making a
            // new one.
            if (_newSequenceId.Equals(Guid.Empty))
            {
                _newSequenceId = Guid.NewGuid();
            }

            var sequenceObject = _designTimeContent.CreateObject(Sequence.Type, _newSequenceId);
            sequenceObject.SetPropertyValue(Sequence.PropertyPriority, _priority);
        }

        protected override void UnExecuteCore()
        {
            var sequenceObject = _designTimeContent.GetObjectById(_newSequenceId);
            // If the sequence is already gone, undo does nothing.
            if (sequenceObject != null)
            {
                _designTimeContent.Remove(sequenceObject);
            }
        }
    }
}
