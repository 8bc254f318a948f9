/*
 * Adds one object to a collection property of another object as an undoable command, with both
 * objects found by Guid in the same content. An index of -1, as the shorter constructor passes,
 * appends the value; an index of 0 or more inserts it there. Undo removes the value by identity
 * rather than by index, and both directions do nothing unless both objects exist and the property
 * is an object-reference collection.
 */
using System;
using Torverex.Content.Model;

namespace Sympholight.Commands.Content
{
    public class ObjectRefCollectionDesignTimePropertyAddValueCommand : AbstractCommand
    {
        private readonly DesignTimeContent _owner;
        private readonly int _index;
        private readonly Guid _guid;
        private readonly ObjectRefCollectionPropertyDescriptor _propertyDescriptor;
        private readonly Guid _valueGuid;

        /// <summary>
        /// Delegates with index -1, which ExecuteCore treats as an append.
        /// </summary>
        public ObjectRefCollectionDesignTimePropertyAddValueCommand(DesignTimeContent content, Guid objectId, ObjectRefCollectionPropertyDescriptor descriptor, Guid valueId, CommandManager.FocusDelegate focus) : this(content, objectId, descriptor, valueId, -1, focus)
        {
        }


        public ObjectRefCollectionDesignTimePropertyAddValueCommand(DesignTimeContent content, Guid objectId, ObjectRefCollectionPropertyDescriptor descriptor, Guid valueId, int index, CommandManager.FocusDelegate focus) : base(focus)
        {
            _owner = content;
            _guid = objectId;
            _propertyDescriptor = descriptor;
            _valueGuid = valueId;
            _index = index;
        }

        public override string GetUndoDescription()
        {
            return "Undo Add Object to Collection";
        }
        
        public override string GetRedoDescription() 
        {
            return "Redo Add Object to Collection";
        }
        
        protected override void ExecuteCore()
        {
            var owner = _owner.Find(_guid);
            var value = _owner.Find(_valueGuid);
            if (owner != null && value != null)
            {
                var collectionProperty = (ObjectRefCollectionDesignTimeProperty) owner.GetProperty(_propertyDescriptor);
                // A null property yields a null type, which fails the type test below, so a
                // missing property leaves the collection unchanged.
                var type = collectionProperty?.Description.Type;
                if (type is ObjectRefCollectionPropertyType)
                {
                    if (_index >= 0)
                    {
                        // For example, index 0 puts the value first; the index is used as given,
                        // with no clamping here.
                        collectionProperty.InsertCollectionValue(_index, value);
                    }
                    else
                    {
                        collectionProperty.AddCollectionValue(value);
                    }
                }
            }
        }

        protected override void UnExecuteCore()
        {
            var owner = _owner.Find(_guid);
            var value = _owner.Find(_valueGuid);
            if (owner != null && value != null)
            {
                var collectionProperty = (ObjectRefCollectionDesignTimeProperty) owner.GetProperty(_propertyDescriptor);
                var type = collectionProperty?.Description.Type;
                if (type is ObjectRefCollectionPropertyType)
                {
                    collectionProperty.RemoveCollectionValue(value);
                }
            }
        }

        /// <summary>
        /// Execute and undo both require only that the owner and the value exist; the property
        /// itself is checked when the command runs.
        /// </summary>
        protected override bool CoreCanExecute()
        {
            var owner = _owner.Find(_guid);
            var value = _owner.Find(_valueGuid);

            return owner != null && value != null;
        }

        protected override bool CoreCanUnExecute()
        {
            return CoreCanExecute();
        }
    }
}
