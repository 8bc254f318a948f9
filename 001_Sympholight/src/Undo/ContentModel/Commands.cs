/*
 * Undoable editing commands for the design time content model: changing property values, creating
 * objects and property animations, releasing an object together with the objects it references,
 * and adding or removing elements of object-reference collections. Each command derives from
 * AbstractCommand and fills in ExecuteCore, UnExecuteCore and the CoreCanExecute/CoreCanUnExecute
 * checks. Every command here stores the Guid of its target rather than the instance and looks it
 * up with DesignTimeContent.Find on each run, so it still finds an object that was removed and
 * later recreated under the same id. Property edits are delegated to small change objects that
 * record the old value during Execute and restore it during Unexecute. Reference counts are kept
 * in step by AddReference calls on execute that are matched by Release calls on undo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SympholightCore.ContentModel;
using SympholightCore.Effects.Engine.Animation;
using SympholightCore.Effects.Model;
using SympholightCore.Effects.Model.Animation;
using SympholightCore.Sequencer.ContentModel;
using SympholightCore.ShowManagement.Persistence.ContentModel;

namespace Sympholight.Undo.ContentModel
{
    /// <summary>
    /// Command responsible for changing a design time property
    /// </summary>
    public class ChangeDesignTimePropertyCommand<TDesignTimeValueType, TRuntimeValueType> :
        AbstractCommand
    {
        /// <summary>
        /// Applied in list order on both execute and undo; typed as the untyped base so
        /// AddPropertyChange can append changes whose value types differ from the class's type
        /// arguments.
        /// </summary>
        readonly List<PropertyChange> _propertyChanges;
        readonly DesignTimeContent _content;
        /// <summary>
        /// Identity of the target object, resolved through _content.Find on every execute, undo and
        /// can-execute check.
        /// </summary>
        readonly Guid _guid;
        /// <summary>
        /// Constructor to change a single property
        /// </summary>
        public ChangeDesignTimePropertyCommand(DesignTimeContent content, Guid guid,
            ContentObjectPropertyDescriptor<TDesignTimeValueType, TRuntimeValueType> descriptor,
            TDesignTimeValueType value, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _propertyChanges = new List<PropertyChange>();
            _content = content;
            _guid = guid;

            _propertyChanges.Add(new PropertyChange<TDesignTimeValueType, TRuntimeValueType>(descriptor, value));
        }

        /// <summary>
        /// Constructor to change a single property
        /// </summary>
        public ChangeDesignTimePropertyCommand(DesignTimeContent content, Guid guid,
            string propertyIdentifier,
            TDesignTimeValueType value, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _propertyChanges = new List<PropertyChange>();
            _content = content;
            _guid = guid;

            // This change is keyed by the property's identifier string rather than by a
            // descriptor.
            _propertyChanges.Add(new PropertyChange<TDesignTimeValueType, TRuntimeValueType>(propertyIdentifier, value));
        }

        /// <summary>
        /// Constructor to change multiple properties at once
        /// </summary>
        public ChangeDesignTimePropertyCommand(DesignTimeContent content, Guid guid,
            IList<Tuple<ContentObjectPropertyDescriptor<TDesignTimeValueType, TRuntimeValueType>, TDesignTimeValueType>>
                propertyValues,
            CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _propertyChanges = new List<PropertyChange>();
            _content = content;
            _guid = guid;
            
            // One change per tuple, with Item1 as the descriptor and Item2 as the new value, kept
            // in tuple order.
            for (var index = 0; index < propertyValues.Count; index++)
            {
                _propertyChanges.Add(
                    new PropertyChange<TDesignTimeValueType, TRuntimeValueType>(propertyValues[index].Item1,
                        propertyValues[index].Item2));
            }
        }

        protected override void ExecuteCore()
        {
            DesignTimeContentObject contentObject = _content.Find(_guid);
            // If the object is no longer in the content nothing is changed; CoreCanExecute reports
            // the same case as false.
            if (contentObject != null)
            {
                for (var index = 0; index < _propertyChanges.Count; index++)
                {
                    _propertyChanges[index].Execute(_content, contentObject);
                }
            }
        }

        protected override void UnExecuteCore()
        {
            DesignTimeContentObject contentObject = _content.Find(_guid);
            if (contentObject != null)
            {
                for (var index = 0; index < _propertyChanges.Count; index++)
                {
                    _propertyChanges[index].Unexecute(_content, contentObject);
                }
            }
        }

        /// <summary>
        /// Undo is gated by the same check, since both directions need the target object to be
        /// present.
        /// </summary>
        protected override bool CoreCanExecute()
        {
            return _content.Find(_guid) != null;
        }

        protected override bool CoreCanUnExecute()
        {
            return CoreCanExecute();
        }

        /// <summary>
        /// Adds a further change that is commited when the command is executed
        /// </summary>
        public void AddPropertyChange<TAnyDesignTimeValueType, TAnyRuntimeValueType>(
            ContentObjectPropertyDescriptor<TAnyDesignTimeValueType, TAnyRuntimeValueType> descriptor,
            TAnyDesignTimeValueType value)
        {
            // Its type parameters are independent of the class's, so one command can carry changes
            // of mixed value types; the change takes effect on the next execute, after the ones
            // already in the list.
            _propertyChanges.Add(
                new PropertyChange<TAnyDesignTimeValueType, TAnyRuntimeValueType>(descriptor, value));
        }
    }

    /// <summary>
    /// Factory methods let the compiler infer the type arguments from the descriptor and value,
    /// which constructors cannot do; in the string overload TRuntimeValueType appears in no
    /// parameter, so callers must name both type arguments.
    /// </summary>
    public static class ChangeDesignTimePropertyCommand
    {
        public static ChangeDesignTimePropertyCommand<TDesignTimeValueType, TRuntimeValueType> Create
            <TDesignTimeValueType, TRuntimeValueType>(DesignTimeContent content, Guid guid,
                ContentObjectPropertyDescriptor<TDesignTimeValueType, TRuntimeValueType> descriptor,
                TDesignTimeValueType value, CommandManager.FocusDelegate focus)
        {
            return new ChangeDesignTimePropertyCommand<TDesignTimeValueType, TRuntimeValueType>(content,
                guid,
                descriptor,
                value,
                focus);
        }

        public static ChangeDesignTimePropertyCommand<TDesignTimeValueType, TRuntimeValueType> Create
            <TDesignTimeValueType, TRuntimeValueType>(DesignTimeContent content, Guid guid, string propertyIdentifier,
                TDesignTimeValueType value, CommandManager.FocusDelegate focus)
        {
            return new ChangeDesignTimePropertyCommand<TDesignTimeValueType, TRuntimeValueType>(content,
                guid,
                propertyIdentifier,
                value,
                focus);
        }

        public static ChangeDesignTimePropertyCommand<TDesignTimeValueType, TRuntimeValueType> Create
            <TDesignTimeValueType, TRuntimeValueType>(DesignTimeContent content, Guid guid,
                IList<Tuple<ContentObjectPropertyDescriptor<TDesignTimeValueType, TRuntimeValueType>,
                    TDesignTimeValueType>> propertyValues, CommandManager.FocusDelegate focus)
        {
            return new ChangeDesignTimePropertyCommand<TDesignTimeValueType, TRuntimeValueType>(content,
                guid,
                propertyValues,
                focus);
        }
    }

    /// <summary>
    /// Command for changing any property of any design time content object
    /// </summary>
    public class ChangeContentObjectPropertyCommand : AbstractCommand
    {
        private readonly DesignTimeContent _content;
        private readonly Guid _guid;
        /// <summary>
        /// Each entry is one identifier/value pair; count and order matter for TryToMerge, which
        /// pairs entries by position.
        /// </summary>
        private readonly List<ContentObjectPropertyChange> _propertyChanges;

        public ChangeContentObjectPropertyCommand(DesignTimeContent content, Guid guid, string propertyId, object value,
            CommandManager.FocusDelegate focus) : base(focus)
        {
            _propertyChanges = new List<ContentObjectPropertyChange>();
            _content = content;
            _guid = guid;
            _propertyChanges.Add(new ContentObjectPropertyChange(propertyId, value));

            // Marks this command as mergeable into a preceding command of the same type through
            // that command's TryToMerge.
            AllowToMergeWithPrevious = true;
        }

        protected override void ExecuteCore()
        {
            DesignTimeContentObject contentObject = _content.Find(_guid);
            if (contentObject != null)
            {
                for (int index = 0; index < _propertyChanges.Count; index++)
                {
                    _propertyChanges[index].Execute(_content, contentObject);
                }
            }
        }

        protected override void UnExecuteCore()
        {
            DesignTimeContentObject contentObject = _content.Find(_guid);
            if (contentObject != null)
            {
                for (int index = 0; index < _propertyChanges.Count; index++)
                {
                    _propertyChanges[index].Unexecute(_content, contentObject);
                }
            }
        }

        protected override bool CoreCanExecute()
        {
            return _content.Find(_guid) != null;
        }

        protected override bool CoreCanUnExecute()
        {
            return CoreCanExecute();
        }

        /// <summary>
        /// Merges only when the following command is mergeable, targets the same object in the same
        /// content and has the same number of changes with the same identifiers position by
        /// position. Every identifier is checked before any Merge runs, so a mismatch leaves this
        /// command untouched. Example: A sets a value from 10 to 20 and B then sets it to 30; after
        /// merging, A applies 30 and still restores 10 on undo.
        /// </summary>
        public override bool TryToMerge(ICommand followingCommand)
        {
            ChangeContentObjectPropertyCommand followingChange = followingCommand as ChangeContentObjectPropertyCommand;
            if (followingChange != null && followingChange.AllowToMergeWithPrevious && followingChange._guid == _guid &&
                followingChange._content == _content && _propertyChanges.Count == followingChange._propertyChanges.Count)
            {
                for (int index = 0; index < _propertyChanges.Count; index++)
                {
                    if (_propertyChanges[index].Identifier != followingChange._propertyChanges[index].Identifier)
                    {
                        return false;
                    }
                }

                for (int index = 0; index < _propertyChanges.Count; index++)
                {
                    _propertyChanges[index].Merge(followingChange._propertyChanges[index]);
                }
                return true;
            }
            return false;
        }

        public override string GetUndoDescription()
        {
            return "Undo Change Property Value";
        }

        public override string GetRedoDescription()
        {
            return "Redo Change Property Value";
        }

        /// <summary>
        /// Appended changes are applied after the existing ones and take part in merging by
        /// position.
        /// </summary>
        public void AddPropertyChange(string identifier, object value)
        {
            _propertyChanges.Add(new ContentObjectPropertyChange(identifier, value));
        }
    }

    /// <summary>
    /// One property assignment keyed by identifier; for object-reference values the object's Guid
    /// is kept alongside the instance so it can be looked up again.
    /// </summary>
    public class ContentObjectPropertyChange
    {
        public readonly string Identifier;
        private object _value;
        /// <summary>
        /// Stays Guid.Empty unless the new value is a DesignTimeContentObject.
        /// </summary>
        private Guid _valueId;
        private object _oldValue;
        /// <summary>
        /// Set only when the replaced value was a DesignTimeContentObject in an object-reference
        /// property; Unexecute uses it to choose lookup by id over _oldValue.
        /// </summary>
        private Guid _oldValueId;

        public ContentObjectPropertyChange(string identifier, object value)
        {
            Identifier = identifier;
            _value = value;

            if (value is DesignTimeContentObject)
            {
                _valueId = (value as DesignTimeContentObject).ID;
            }
        }

        // Executes the change
        public bool Execute(DesignTimeContent content, DesignTimeContentObject contentObject)
        {
            // Returns true whenever the property exists on the object and false only when the
            // identifier is not found.
            bool found = false;
            DesignTimeProperty property = contentObject.FindPropertyByIdentifier(Identifier);
            if (property != null)
            {
                // The old value is recaptured on every execute, so a redo after an undo records
                // what the property holds at that moment.
                _oldValue = property.Value;
                if (property.Description.Type is ObjectRefPropertyType && property.Value != null)
                {
                    DesignTimeContentObject oldValue = property.Value as DesignTimeContentObject;
                    if (oldValue != null)
                    {
                        _oldValueId = oldValue.ID;
                        // The replaced object gets an extra reference so it stays available for
                        // undo; Unexecute releases it after putting it back.
                        oldValue.AddReference();
                    }
                }

                // Object references are resolved by id so a redo assigns whichever instance the
                // content currently holds under that Guid; other values, and references without an
                // id, are assigned as stored.
                if (property.Description.Type is ObjectRefPropertyType && _valueId != Guid.Empty)
                {
                    DesignTimeContentObject value = content.Find(_valueId);
                    property.Value = value;
                    found = true;
                }
                else
                {
                    property.Value = _value;
                    found = true;
                }
            }
            return found;
        }

        // 'undoes' the change
        public bool Unexecute(DesignTimeContent content, DesignTimeContentObject contentObject)
        {
            bool found = false;
            DesignTimeProperty property = contentObject.FindPropertyByIdentifier(Identifier);
            if (property != null)
            {
                if (property.Description.Type is ObjectRefPropertyType && _oldValueId != Guid.Empty)
                {
                    // The old object is found again by id rather than using _oldValue, so the
                    // current instance with that Guid is restored.
                    DesignTimeContentObject value = content.Find(_oldValueId);
                    property.Value = value;
                    // Balances the AddReference taken when Execute replaced this object.
                    value.Release();
                    found = true;
                }
                else
                {
                    property.Value = _oldValue;
                    found = true;
                }
            }
            return found;
        }

        // merges the given change with the current change. The given change represents the newest change, while the current is the original property value that needs to be changed with the new/current value
        internal void Merge(ContentObjectPropertyChange followingChange)
        {
            // Only the new value is taken over; _oldValue and _oldValueId keep this change's
            // original state, so a single undo goes back to before the first merged edit.
            _value = followingChange._value;
            _valueId = followingChange._valueId;
        }
    }

    /// <summary>
    /// Command for creating design time content objects
    /// </summary>
    public class CreateDesignTimeObjectCommand : AbstractCommand
    {
        private readonly DesignTimeContent _content;
        private readonly Guid _guid;
        private readonly ContentObjectType _type;

        public CreateDesignTimeObjectCommand(DesignTimeContent content, ContentObjectType type, Guid guid,
            CommandManager.FocusDelegate focus) : base(focus)
        {
            _content = content;
            _type = type;
            _guid = guid;
        }

        protected override void ExecuteCore()
        {
            // Creating with the stored Guid means a redo recreates the object under the same id,
            // so later commands that hold that Guid still find it.
            _content.CreateObject(_type, _guid);
        }

        protected override void UnExecuteCore()
        {
            DesignTimeContentObject contentObject = _content.Find(_guid);
            if (contentObject != null)
            {
                // The object is released before it is taken out of the content.
                contentObject.Release();
                _content.Remove(contentObject);
            }
        }

        protected override bool CoreCanExecute()
        {
            // Execute needs the object to be absent, and undo needs it to be present.
            return _content.Find(_guid) == null;
        }

        protected override bool CoreCanUnExecute()
        {
            return _content.Find(_guid) != null;
        }

        public override string GetUndoDescription()
        {
            // The type's name is included so the undo entry shows which kind of object was
            // created.
            return "Undo Creation of: " + _type.Name;
        }

        public override string GetRedoDescription()
        {
            return "Redo Creation of: " + _type.Name;
        }
    }
        
    /// <summary>
    /// Command for creating property animations in effects or frames
    /// </summary>
    public class CreatePropertyAnimationCommand : AbstractCommand
    {
        private readonly DesignTimeContent _content;
        private readonly Guid _parentId;
        /// <summary>
        /// Describes which property of the parent gets keyframing; kept as an instance, unlike the
        /// parent, which is looked up by id.
        /// </summary>
        private readonly DesignTimeProperty _property;

        /// <summary>
        /// Collection of created animations to allow their removal if undone
        /// </summary>
        private List<Guid> _createdAnimations = new List<Guid>();

        public CreatePropertyAnimationCommand(DesignTimeContentObject animationParent, DesignTimeProperty property,
            CommandManager.FocusDelegate focus) : base(focus)
        {
            // The parent's content and id are captured instead of the parent itself, so later runs
            // work against whatever instance the content holds then.
            _content = animationParent.Owner;
            _parentId = animationParent.ID;
            _property = property;
        }

        protected override void ExecuteCore()
        {
            DesignTimeContentObject contentObject = _content.Find(_parentId);
            if (contentObject != null)
            {
                // The parent's length is handed to the keyframing creator; it is 0 when the parent
                // has neither length property.
                long parentLength = GetParentObjectLength(contentObject);

                PropertyKeyframingCreator creator = new PropertyKeyframingCreator(_property, contentObject,
                    parentLength);

                // The list from the previous run is passed in and replaced by the list the creator
                // returns, which undo then walks.
                _createdAnimations = creator.CreatePropertyKeyframing(_createdAnimations);
            }
        }

        protected override void UnExecuteCore()
        {
            DesignTimeContentObject contentObject = _content.Find(_parentId);
            if (contentObject != null)
            {
                // Each created animation is removed from the parent's
                // PropertyAnimator.PropertyAnimations collection before it is removed from the
                // content.
                ObjectRefCollectionDesignTimeProperty animationProperty =
                    (ObjectRefCollectionDesignTimeProperty) contentObject.GetProperty(
                        PropertyAnimator.PropertyAnimations);
                foreach (Guid id in _createdAnimations)
                {
                    DesignTimeContentObject animation = _content.Find(id);
                    animationProperty.RemoveCollectionValue(animation);
                    _content.Remove(animation);
                }
            }
        }

        /// <summary>
        /// Tries the SequenceItem length first, then the EffectLayer length, else returns 0; an
        /// object with a SequenceItem length never has its EffectLayer length read.
        /// </summary>
        private long GetParentObjectLength(DesignTimeContentObject contentObject)
        {
            DesignTimeProperty<long> lengthProperty = contentObject.GetProperty(SequenceItem.PropertyLength);
            if (lengthProperty == null)
            {
                lengthProperty = contentObject.GetProperty(EffectLayer.PropertyLength);
                if (lengthProperty == null)
                {
                    return 0;
                }
            }
            return lengthProperty.Value;
        }

        protected override bool CoreCanExecute()
        {
            // Always allowed; both ExecuteCore and UnExecuteCore look the parent up and do nothing
            // if it is gone.
            return true;
        }

        protected override bool CoreCanUnExecute()
        {
            return true;
        }
    }

    /// <summary>
    /// Command for removing design time objects with optional keeping specific object types
    /// </summary>
    public class ReleaseDesignTimeObjectCommand : AbstractCommand
    {
        private readonly DesignTimeContent _content;
        private readonly RuntimeContent _runtimeContent;
        private readonly Guid _id;
        /// <summary>
        /// Optional content class; objects of this kind, and anything reachable only through them,
        /// are left out of the saved reference tree.
        /// </summary>
        private readonly ContentClass _referenceTreeFilter;

        /// <summary>
        /// The writer is created with the command, while the reader is only built when undo first
        /// needs it.
        /// </summary>
        private readonly PersistentModelWriter _writer;
        private PersistentModelReader _reader;

        /// <summary>
        /// Snapshot of the released object and every object it references, taken on execute and
        /// read back on undo.
        /// </summary>
        private PersistentContentObject[] _objects;

        public ReleaseDesignTimeObjectCommand(DesignTimeContent content, RuntimeContent runtimeContent, Guid id,
            CommandManager.FocusDelegate focus, ContentClass referenceTreeFilter = null) : base(focus)
        {
            _content = content;
            _runtimeContent = runtimeContent;
            _id = id;
            _referenceTreeFilter = referenceTreeFilter;

            _writer = new PersistentModelWriter(content);
        }

        /// <summary>
        /// Created lazily on first use, with a copy of the runtime content's registered types as
        /// they are at that moment.
        /// </summary>
        private PersistentModelReader Reader => _reader ??
                                                (_reader =
                                                    new PersistentModelReader(_content,
                                                        new List<ContentObjectType>(_runtimeContent.RegisteredTypes)));

        protected override void ExecuteCore()
        {
            DesignTimeContentObject obj = _content.Find(_id);
            List<DesignTimeContentObject> list = new List<DesignTimeContentObject>();
            // GetReferenceTree returns at once for a null object, leaving the list empty.
            GetReferenceTree(obj, ref list);

            if (obj != null)
            {
                // Serialized before Release and Cleanup, while every object in the tree still
                // exists with its full property state.
                _objects = new PersistentContentObject[list.Count];
                for (int index = 0; index < list.Count; index++)
                {
                    // We need to serialize their full properties
                    _objects[index] = _writer.GetPersistentObject(list[index]);
                }

                // After the root is released, both contents are cleaned up, in design time then
                // runtime order.
                obj.Release();
                _content.Cleanup();
                _runtimeContent.Cleanup();
            }
        }

        /// <summary>
        /// Depth-first walk over object-reference and object-reference-collection properties.
        /// Example: A refers to B and C, and both refer to D; the list becomes A, B, D, C, because
        /// D is already present when reached from C. The Contains check also stops endless
        /// recursion on reference cycles.
        /// </summary>
        private void GetReferenceTree(DesignTimeContentObject obj, ref List<DesignTimeContentObject> list)
        {
            if (obj == null)
            {
                return;
            }
            // The filter is also applied to the root, so a matching root gives an empty list and
            // an empty snapshot.
            if (_referenceTreeFilter != null && obj.Type.ContentClass.IsKindOf(_referenceTreeFilter))
            {
                return;
            }
            if (list.Contains(obj))
            {
                return;
            }
            list.Add(obj);
            foreach (DesignTimeProperty property in obj.Properties)
            {
                // Collection properties are walked element by element; any other property is
                // followed only when its descriptor marks it as a single object reference.
                ObjectRefCollectionDesignTimeProperty tmp = property as ObjectRefCollectionDesignTimeProperty;
                if (tmp != null)
                {
                    foreach (DesignTimeContentObject element in tmp.Value.Elements)
                    {
                        GetReferenceTree(element, ref list);
                    }
                }
                else
                {
                    if (property.Description is ObjectRefPropertyDescriptor)
                    {
                        GetReferenceTree(property.Value as DesignTimeContentObject, ref list);
                    }
                }
            }
        }

        protected override void UnExecuteCore()
        {
            DesignTimeContentObject obj = _content.Find(_id);
            List<DesignTimeContentObject> list = new List<DesignTimeContentObject>();
            // Objects are read back from the snapshot only when the root is absent.
            if (obj == null)
            {
                if (_objects != null)
                {
                    foreach (PersistentContentObject persistentObject in _objects)
                    {
                        // Each saved object is recreated in the content and collected so its
                        // reference count can be adjusted below.
                        Reader.ReadContentObject(persistentObject, out obj);
                        list.Add(obj);
                    }

                    // Pending properties are resolved once, after every saved object has been
                    // read, so references between objects of the snapshot can point to any of
                    // them.
                    Reader.ResolvePendingProperties();
                }

                // The root is looked up again by its id, because it now exists in the content.
                obj = _content.Find(_id);
            }
            obj.AddReference();
            foreach (DesignTimeContentObject designTimeContentObject in list)
            {
                // the child content remains referenced by the removed content, their reference count is set to 0 when the content object is removed => so we need to add a reference to compensate the load  we removed when we released the content element
                designTimeContentObject.Release();
            }
        }

        protected override bool CoreCanExecute()
        {
            return _content.Find(_id) != null;
        }

        /// <summary>
        /// Undo requires the root to be absent, the opposite of execute.
        /// </summary>
        protected override bool CoreCanUnExecute()
        {
            return _content.Find(_id) == null;
        }
    }

    /// <summary>
    /// Command for adding elements to a design time object ref collection property
    /// </summary>
    public class ObjectRefCollectionDesignTimePropertyAddValueCommand : AbstractCommand
    {
        private readonly DesignTimeContent _content;
        /// <summary>
        /// -1 means append at the end of the collection; any other value is an insert position.
        /// </summary>
        private readonly int _index;
        private readonly Guid _objectId;
        private readonly ObjectRefCollectionPropertyDescriptor _property;
        private readonly Guid _valueId;

        /// <summary>
        /// Chains to the indexed constructor with -1, so the value is appended.
        /// </summary>
        public ObjectRefCollectionDesignTimePropertyAddValueCommand(DesignTimeContent content, Guid objectId,
            ObjectRefCollectionPropertyDescriptor descriptor, Guid valueId, CommandManager.FocusDelegate focus) : this(
            content, objectId, descriptor, valueId, -1, focus)
        {
        }

        public ObjectRefCollectionDesignTimePropertyAddValueCommand(DesignTimeContent content, Guid objectId,
            ObjectRefCollectionPropertyDescriptor descriptor, Guid valueId, int index, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _content = content;
            _objectId = objectId;
            _property = descriptor;
            _valueId = valueId;
            _index = index;
        }

        protected override void ExecuteCore()
        {
            DesignTimeContentObject obj = _content.Find(_objectId);
            DesignTimeContentObject value = _content.Find(_valueId);

            if (obj != null && value != null)
            {
                ObjectRefCollectionDesignTimeProperty property =
                    (ObjectRefCollectionDesignTimeProperty) obj.GetProperty(_property);
                if (property?.Description.Type is ObjectRefCollectionPropertyType)
                {
                    // A non-negative index inserts at that position; -1 appends.
                    if (_index >= 0)
                    {
                        property.InsertCollectionValue(_index, value);
                    }
                    else
                    {
                        property.AddCollectionValue(value);
                    }
                }
            }
        }

        protected override void UnExecuteCore()
        {
            DesignTimeContentObject obj = _content.Find(_objectId);
            DesignTimeContentObject value = _content.Find(_valueId);

            if (obj != null && value != null)
            {
                ObjectRefCollectionDesignTimeProperty property =
                    (ObjectRefCollectionDesignTimeProperty) obj.GetProperty(_property);
                if (property?.Description.Type is ObjectRefCollectionPropertyType)
                {
                    // Undo removes by value, so it does not depend on where the element sits at
                    // that time.
                    property.RemoveCollectionValue(value);
                }
            }
        }

        protected override bool CoreCanExecute()
        {
            // Both the owning object and the value must be present in the content; the same check
            // gates undo.
            DesignTimeContentObject obj = _content.Find(_objectId);
            DesignTimeContentObject value = _content.Find(_valueId);

            if (obj != null)
            {
                return value != null;
            }

            return false;
        }

        protected override bool CoreCanUnExecute()
        {
            return CoreCanExecute();
        }

        public override string GetUndoDescription()
        {
            return "Undo Add Value";
        }

        public override string GetRedoDescription()
        {
            return "Redo Add Value";
        }
    }

    /// <summary>
    /// Command for removing collection elements from a design time object ref collection property
    /// </summary>
    public class ObjectRefCollectionDesignTimePropertyRemoveValueCommand : AbstractCommand
    {
        private readonly DesignTimeContent _content;
        private readonly Guid _objectId;
        private readonly ObjectRefCollectionPropertyDescriptor _property;
        private readonly Guid _valueId;
        /// <summary>
        /// Position of the removed element, recorded on execute; -1 until then.
        /// </summary>
        private int _index = -1;

        public ObjectRefCollectionDesignTimePropertyRemoveValueCommand(DesignTimeContent content, Guid objectId,
            ObjectRefCollectionPropertyDescriptor descriptor, Guid valueId, CommandManager.FocusDelegate focus) : base(
            focus)
        {
            _content = content;
            _objectId = objectId;
            _property = descriptor;
            _valueId = valueId;
        }

        protected override void ExecuteCore()
        {
            DesignTimeContentObject obj = _content.Find(_objectId);
            DesignTimeContentObject value = _content.Find(_valueId);

            if (obj != null && value != null)
            {
                ObjectRefCollectionDesignTimeProperty property =
                    (ObjectRefCollectionDesignTimeProperty) obj.GetProperty(_property);
                if (property?.Description.Type is ObjectRefCollectionPropertyType)
                {
                    CollectionPropertyValue<DesignTimeContentObject> collection = property.Value;
                    if (collection != null)
                    {
                        // The position is remembered so undo can put the element back where it
                        // was. It stays -1 when the value is not in the collection, and then undo
                        // does nothing.
                        _index = collection.IndexOf(value);
                        if (_index >= 0)
                        {
                            // The element gets an extra reference before it leaves the collection.
                            property.Value.Elements[_index].AddReference();
                            property.RemoveCollectionValueAt(_index);
                        }
                    }
                }
            }
        }

        protected override void UnExecuteCore()
        {
            DesignTimeContentObject obj = _content.Find(_objectId);
            DesignTimeContentObject value = _content.Find(_valueId);

            if (obj != null && value != null)
            {
                ObjectRefCollectionDesignTimeProperty property =
                    (ObjectRefCollectionDesignTimeProperty) obj.GetProperty(_property);
                if (property?.Description.Type is ObjectRefCollectionPropertyType)
                {
                    CollectionPropertyValue<DesignTimeContentObject> collection = property.Value;
                    if (collection != null && _index >= 0)
                    {
                        // If the collection shrank meanwhile, the value is appended. Example:
                        // removing index 3 from four elements leaves three; on undo 3 < 3 is
                        // false, so the value is appended and lands at index 3 again.
                        if (_index >= 0 && _index < collection.Count())
                        {
                            property.InsertCollectionValue(_index, value);
                        }
                        else
                        {
                            property.AddCollectionValue(value);
                        }
                        // This Release balances the AddReference from ExecuteCore.
                        value.Release();
                    }
                }
            }
        }

        /// <summary>
        /// Both the owning object and the value must exist; undo uses the same check.
        /// </summary>
        protected override bool CoreCanExecute()
        {
            DesignTimeContentObject obj = _content.Find(_objectId);
            DesignTimeContentObject value = _content.Find(_valueId);

            if (obj != null)
            {
                return value != null;
            }

            return false;
        }

        protected override bool CoreCanUnExecute()
        {
            return CoreCanExecute();
        }
    }

    /// <summary>
    /// Base for the per-property steps that ChangeDesignTimePropertyCommand keeps in one list, so
    /// changes of different value types can share it.
    /// </summary>
    public abstract class PropertyChange
    {
        // where content is the content were everything happens
        // contentObject is the parent of the design time property/value to be changed
        // returns true if the property or value where found and the change was executed (false otherwise) 
        public abstract bool Execute(DesignTimeContent content, DesignTimeContentObject contentObject);

        // where content is the content were everything happens
        // contentObject is the parent of the design time property/value to be changed
        // returns true if the property or value where found and the change was unexecuted (false otherwise) 
        public abstract bool Unexecute(DesignTimeContent content, DesignTimeContentObject contentObject);
    }
}
