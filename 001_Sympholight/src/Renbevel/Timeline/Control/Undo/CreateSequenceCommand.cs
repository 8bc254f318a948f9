/*
 * Undoable command that creates a sequence object with a display name, identifier and priority and
 * adds it to a collection the caller shares. Undo finds the sequence by identifier and removes it
 * from both the design-time content and that collection. The _id field ties undo to redo: when no
 * id was supplied, the first undo records the removed object's ID, so the next execute recreates
 * it under the same ID.
 */
using Renbevel.Undo;
using RenbevelCore.ContentModel;
using RenbevelCore.Sequencer.ContentModel;
using System;
using System.Collections.Generic;

namespace Renbevel.Timeline.Control.Undo
{
    public class CreateSequenceCommand : AbstractCommand
    {
        private readonly DesignTimeContent _designTimeContent;
        private readonly ICollection<DesignTimeContentObject> _sequences;
        private readonly string _name;
        private readonly string _identifier;
        private readonly int _highestPriority;

        private Guid _id;

        public CreateSequenceCommand(DesignTimeContent designTimeContentModel, string name, string identifier, int highestPriority, ICollection<DesignTimeContentObject> sequences, CommandManager.FocusDelegate focus, Guid id = default(Guid)) : base(focus)
        {
            // Empty strings are rejected like null, all with ArgumentNullException.
            // highestPriority is not range-checked.
            if (designTimeContentModel == null)
            {
                throw new ArgumentNullException("designTimeContentModel");
            }
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }
            if (string.IsNullOrEmpty(identifier))
            {
                throw new ArgumentNullException("identifier");
            }

            if (sequences == null)
            {
                throw new ArgumentNullException("sequences");
            }

            _designTimeContent = designTimeContentModel;
            _name = name;
            _identifier = identifier;
            _highestPriority = highestPriority;
            _sequences = sequences;
            _id = id;
        }

        protected override void ExecuteCore()
        {
            DesignTimeContentObject newSequenceObj;

            // On the first run with no id, the content assigns a new ID. After an undo, _id holds
            // the captured ID, so a redo rebuilds the same object.
            if (_id.Equals(Guid.Empty))
            {
                newSequenceObj = _designTimeContent.CreateObject(Sequence.Type);
            }
            else
            {
                newSequenceObj = _designTimeContent.CreateObject(Sequence.Type, _id);
            }

            newSequenceObj.SetPropertyValue(BaseContentClass.PropertyDisplayName, _name);
            newSequenceObj.SetPropertyValue(BaseContentClass.PropertyIdentifier, _identifier);
            newSequenceObj.SetPropertyValue(Sequence.PropertyPriority, _highestPriority);

            // The collection is the caller's own instance, so the new sequence shows up there
            // directly.
            _sequences.Add(newSequenceObj);
        }

        protected override void UnExecuteCore()
        {
            // The lookup uses the identifier because _id may still be empty. If no object has that
            // identifier, undo changes nothing.
            DesignTimeContentObject objSequence = _designTimeContent.GetObjectByIdentifier(_identifier);

            if (objSequence != null)
            {
                // The ID is captured only once, and an id supplied to the constructor is never
                // overwritten.
                if (_id.Equals(Guid.Empty))
                {
                    _id = objSequence.ID;
                }

                _designTimeContent.Remove(objSequence);

                _sequences.Remove(objSequence);
            }
        }
    }
}
