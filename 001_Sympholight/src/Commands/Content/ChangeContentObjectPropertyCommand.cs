/*
 * Records one or more property changes for a single content object, identified by GUID inside a
 * DesignTimeContent, as one undoable step. Each run looks the object up again by GUID and hands it
 * to every ContentObjectPropertyChange in list order; undo calls Unexecute on the same list, also
 * front to back. TryToMerge lets a following command for the same object and the same property
 * identifiers fold its values into this one, so a burst of edits becomes a single undo entry.
 * AddPropertyChange adds further changes before the command runs.
 */
using System;
using System.Collections.Generic;
using Torverex.Content.Model;
using Torverex.Devices.Contracts.Internal.Configuration;
using System.Linq;

namespace Sympholight.Commands.Content
{
    public class ChangeContentObjectPropertyCommand : AbstractCommand
    {
        #region Member variables
        private readonly DesignTimeContent _content;
        private readonly Guid _guid;
        private readonly List<ContentObjectPropertyChange> _propertyChanges;
        #endregion Member variables

        public ChangeContentObjectPropertyCommand(DesignTimeContent content, Guid guid, string propertyId, object value, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _propertyChanges = new List<ContentObjectPropertyChange>();
            
            _content = content;
            _guid = guid;
            _propertyChanges.Add(new ContentObjectPropertyChange(propertyId, value));

            // Merging is on by default; TryToMerge checks this flag on the following command, not
            // on this one.
            AllowToMergeWithPrevious = true;
        }
        
        public override bool TryToMerge(ICommand followingCommand)
        {
            var command = followingCommand as ChangeContentObjectPropertyCommand;
            // Merging needs the same object GUID, the same content instance and an equal number of
            // changes; e.g. two successive single-change commands for property "Width" on one
            // object qualify.
            if (command != null && command.AllowToMergeWithPrevious && (command._guid == _guid) && (command._content == _content) && (_propertyChanges.Count == command._propertyChanges.Count))
            {
                // All identifiers are compared position by position before any change is updated,
                // so a mismatch leaves this command untouched; the same identifiers in a different
                // order do not merge.
                for (int i = 0; i < _propertyChanges.Count; i++)
                {
                    if (_propertyChanges[i].Identifier != command._propertyChanges[i].Identifier)
                    {
                        return false;
                    }
                }

                for (int i = 0; i < _propertyChanges.Count; i++)
                {
                    // Each change is updated from the later command's change at the same index.
                    _propertyChanges[i].UpdateByNewChange(command._propertyChanges[i]);
                }

                return true;
            }
            return false;
        }

        public override string GetUndoDescription()
        {
            return LocalizationStrings.GetLocalizedString(LocalizationKeys.CommandModifyAttribute);
        }

        public override string GetRedoDescription()
        {
            return LocalizationStrings.GetLocalizedString(LocalizationKeys.CommandModifyAttribute);
        }

        public void AddPropertyChange(string identifier, object value)
        {
            _propertyChanges.Add(new ContentObjectPropertyChange(identifier, value));
        }

        protected override void ExecuteCore()
        {
            // The local named guid holds the object found for _guid, or null when it is no longer
            // in the content, in which case nothing is applied.
            var guid = _content.Find(_guid);
            if (guid != null)
            {
                for (int i = 0; i < _propertyChanges.Count; i++)
                {
                    _propertyChanges[i].Execute(_content, guid);
                }
            }
        }

        protected override void UnExecuteCore()
        {
            var guid = _content.Find(_guid);
            if (guid != null)
            {
                for (int i = 0; i < _propertyChanges.Count; i++)
                {
                    _propertyChanges[i].Unexecute(_content, guid);
                }
            }
        }

        protected override bool CoreCanExecute()
        {
            return _content.Find(_guid) != null;
        }

        protected override bool CoreCanUnExecute()
        {
            // Undo has the same precondition as execute: the object must still be found by GUID.
            return CoreCanExecute();
        }
    }
}
