/*
 * Applies a batch of property changes to one design-time object as a single undoable command. The
 * target is looked up by Guid in the owning content on every execute, undo and can-check, so the
 * command acts on whichever object holds that Guid at the time and does nothing when none does.
 * Each constructor seeds the list with one or more changes of the class's value types, and
 * AddPropertyChange appends further changes whose value types may differ. Execute and undo both
 * hand every stored change the owning content and the found object.
 */
using System;
using System.Collections.Generic;
using Torverex.Content.Model;

namespace Sympholight.Commands.Content
{
    public class ChangeDesignTimePropertyCommand<TDesignTimeValueType, TRuntimeValueType> : AbstractCommand
    {
        private readonly DesignTimeContent _owner;
        private readonly Guid _guid;
        /// <summary>
        /// Holds changes of possibly different generic types through the common PropertyChange
        /// type, so one command can span several properties.
        /// </summary>
        private readonly List<PropertyChange> _properties;

        public ChangeDesignTimePropertyCommand(DesignTimeContent content, Guid guid, ContentObjectPropertyDescriptor<TDesignTimeValueType, TRuntimeValueType> descriptor, TDesignTimeValueType value, CommandManager.FocusDelegate focus) : base(focus)
        {
            _properties = new List<PropertyChange>();
            _owner = content;
            _guid = guid;
            _properties.Add(new PropertyChange<TDesignTimeValueType, TRuntimeValueType>(descriptor, value));
        }

        public ChangeDesignTimePropertyCommand(DesignTimeContent content, Guid guid, string propertyIdentifier, TDesignTimeValueType value, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _properties = new List<PropertyChange>();
            _owner = content;
            _guid = guid;
            _properties.Add(new PropertyChange<TDesignTimeValueType, TRuntimeValueType>(propertyIdentifier, value));
        }

        public ChangeDesignTimePropertyCommand(DesignTimeContent content, Guid guid, IList<Tuple<ContentObjectPropertyDescriptor<TDesignTimeValueType, TRuntimeValueType>, TDesignTimeValueType>> propertyValues, CommandManager.FocusDelegate focus) : base(focus)
        {
            _properties = new List<PropertyChange>();
            _owner = content;
            _guid = guid;
            // One entry per tuple: Item1 is the descriptor and Item2 the design-time value, so a
            // list of three tuples yields three changes.
            for (var i = 0; i < propertyValues.Count; i++)
            {
                _properties.Add(new PropertyChange<TDesignTimeValueType, TRuntimeValueType>(propertyValues[i].Item1, propertyValues[i].Item2));
            }
        }

        /// <summary>
        /// Its type parameters are independent of the class's, so a property with other value types
        /// can join the same undo step; it only appends to the list.
        /// </summary>
        public void AddPropertyChange<TAnyDesignTimeValueType, TAnyRuntimeValueType>(ContentObjectPropertyDescriptor<TAnyDesignTimeValueType, TAnyRuntimeValueType> descriptor, TAnyDesignTimeValueType value) 
        {
            _properties.Add(new PropertyChange<TAnyDesignTimeValueType, TAnyRuntimeValueType>(descriptor, value));
        }

        protected override void ExecuteCore()
        {
            var contentObject = _owner.Find(_guid);
            if (contentObject != null)
            {
                for (var i = 0; i < _properties.Count; i++)
                {
                    _properties[i].Execute(_owner, contentObject);
                }
            }
        }
        
        protected override void UnExecuteCore()
        {
            var contentObject = _owner.Find(_guid);
            if (contentObject != null)
            {
                for (var i = 0; i < _properties.Count; i++)
                {
                    _properties[i].Unexecute(_owner, contentObject);
                }
            }
        }

        protected override bool CoreCanExecute()
        {
            var contentObject = _owner.Find(_guid);
            return contentObject != null;
        }

        protected override bool CoreCanUnExecute()
        {
            // Undo needs the same precondition as execute: the target object must exist.
            return CoreCanExecute();
        }
    }
}
