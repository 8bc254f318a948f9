/*
 * Creates a design-time object of a given type under a fixed Guid, and on undo releases and
 * removes it; reusing the Guid on redo lets other commands find the object again by ID.
 */
using System;
using Torverex.Content.Model;

namespace Sympholight.Commands.Content
{   
    public class CreateDesignTimeObjectCommand : AbstractCommand
    {
        private readonly DesignTimeContent _owner;
        private readonly Guid _guid;
        private readonly ContentObjectType _type;
              
        public CreateDesignTimeObjectCommand(DesignTimeContent content, ContentObjectType type, Guid guid, CommandManager.FocusDelegate focus) : base(focus)
        {
            _owner = content;
            _type = type;
            _guid = guid;
        }

        public override string GetUndoDescription()
        {
            return "Undo Create " + _type.Name;
        }
        
        public override string GetRedoDescription() 
        {
            return "Redo Create " + _type.Name;
        }
        
        protected override void ExecuteCore()
        {
            _owner.CreateObject(_type, _guid);
        }

        protected override void UnExecuteCore()
        {
            var contentObject = _owner.Find(_guid);
            if (contentObject != null)
            {
                contentObject.Release();
                _owner.Remove(contentObject);
            }
        }

        /// <summary>
        /// Execute is allowed only while no object has the Guid, and undo only while one does, so
        /// repeated execution cannot create duplicates.
        /// </summary>
        protected override bool CoreCanExecute()
        {
            var contentObject = _owner.Find(_guid);
            return contentObject == null;            
        }

        protected override bool CoreCanUnExecute()
        {
            return CoreCanExecute() == false;
        }
    }
}
