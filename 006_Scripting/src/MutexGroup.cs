/*
 * Lets scripts inspect and control a group of sequences through one wrapped RuntimeContentObject.
 * The constructor resolves property handles and method handles by name, once. The properties then
 * read or write those handles' values. Each control call packs its arguments into an object array
 * and invokes the matching method handle, so this class only forwards the request and does not do
 * the work itself. Sequences is the translating property: it turns the stored content objects into
 * ISequence wrappers on reading and unwraps them on writing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;
using log4net;

namespace Scripting
{
    public class MutexGroup : IMutexGroup, IRuntimeContentObject
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyMutexGroupId;
        private readonly RuntimeProperty _propertySequences;
        /// <summary>
        /// Method handles are fetched once here, so each control call below is a single Invoke on a
        /// stored handle.
        /// </summary>
        private readonly RuntimeContentObjectMethod _methodStart;
        private readonly RuntimeContentObjectMethod _methodPause;
        private readonly RuntimeContentObjectMethod _methodContinue;
        private readonly RuntimeContentObjectMethod _methodStop;
        private readonly RuntimeContentObjectMethod _methodNextSequence;
        private readonly RuntimeContentObjectMethod _methodPreviousSequence;
        private readonly RuntimeContentObjectMethod _methodGotoSequence;
        public MutexGroup(RuntimeContentObject runtimeContentObject)
        {
            // Assigned first, because every property and method lookup below is made through this
            // field.
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyMutexGroupId = _runtimeContentObject.FindPropertyByIdentifier("MutexGroupId");
            _propertySequences = _runtimeContentObject.FindPropertyByIdentifier("Sequences");
            _methodStart = _runtimeContentObject.FindMethodByIdentifier("Start");
            _methodPause = _runtimeContentObject.FindMethodByIdentifier("Pause");
            _methodContinue = _runtimeContentObject.FindMethodByIdentifier("Continue");
            _methodStop = _runtimeContentObject.FindMethodByIdentifier("Stop");
            _methodNextSequence = _runtimeContentObject.FindMethodByIdentifier("NextSequence");
            _methodPreviousSequence = _runtimeContentObject.FindMethodByIdentifier("PreviousSequence");
            _methodGotoSequence = _runtimeContentObject.FindMethodByIdentifier("GotoSequence");
        }
        public RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }
        public string Identifier
        {
            get { return (string)_propertyIdentifier.Value; }
        }
        public string DisplayName
        {
            get { return (string)_propertyDisplayName.Value; }
        }
        /// <summary>
        /// There is no setter. The stored value must be a boxed int, or the unboxing cast throws.
        /// </summary>
        public int MutexGroupId
        {
            get { return (int)_propertyMutexGroupId.Value; }
        }
        /// <summary>
        /// Each wrapper is created through its type's constructor that takes one
        /// RuntimeContentObject. The type name starts with a fixed namespace string instead of this
        /// class's own namespace, and Type.GetType searches only the calling assembly and the core
        /// library for it.
        /// </summary>
        public ISequence[] Sequences
        {
            // Each read builds new wrappers, so two reads never return the same instances. The
            // array keeps the list's length and order. An entry stays null if its content class is
            // not in BaseClasses, if no type named "Torverex.Content.Model." plus its type
            // identifier is found (GetType is told not to throw), or if that type is not an
            // ISequence.
            get { if (_propertySequences.Value == null) { return null; } else { IList<RuntimeContentObject> sequenceList = (IList<RuntimeContentObject>)_propertySequences.Value; if (sequenceList == null) { return null; } else { ISequence[] sequenceArray = new ISequence[sequenceList.Count]; for (int i = 0; i < sequenceList.Count; i++) { RuntimeContentObject contentItem = sequenceList[i]; if (ScriptClassesInfo.BaseClasses.Contains(contentItem.Type.ContentClass.Identifier)) { Type methodType = Type.GetType("Torverex.Content.Model." + contentItem.Type.Identifier, false); if (methodType != null) { sequenceArray[i] = Activator.CreateInstance(methodType, new object[] { contentItem }) as ISequence; } } } return sequenceArray; } } }
            // Entries are unwrapped through GetRuntimeContentObject into a new array, so the
            // caller's array is not kept, and null entries stay null. For example, [s1, null] is
            // stored as [s1's object, null]. Storing an array suits the getter, because an array
            // of RuntimeContentObject implements IList<RuntimeContentObject>. A null value clears
            // the property, and a later read returns null.
            set { if (value == null) { _propertySequences.Value = null; } else { RuntimeContentObject[] runtimeValue = new RuntimeContentObject[value.Length]; for (int i = 0; i < runtimeValue.Length; i++) { runtimeValue[i] = value[i] != null ? value[i].GetRuntimeContentObject() : null; } _propertySequences.Value = runtimeValue; } }
        }
        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
        public void Start()
        {
            // The invoked method takes no arguments, so an empty array is passed.
            object[] arguments = new object[] { };
            _methodStart.Invoke(arguments);
        }
        public void Pause()
        {
            object[] arguments = new object[] { };
            _methodPause.Invoke(arguments);
        }
        public void Continue()
        {
            object[] arguments = new object[] { };
            _methodContinue.Invoke(arguments);
        }
        public void Stop()
        {
            object[] arguments = new object[] { };
            _methodStop.Invoke(arguments);
        }
        public void NextSequence()
        {
            object[] arguments = new object[] { };
            _methodNextSequence.Invoke(arguments);
        }
        public void PreviousSequence()
        {
            object[] arguments = new object[] { };
            _methodPreviousSequence.Invoke(arguments);
        }
        public void GotoSequence(int index)
        {
            // The index is boxed as the only argument. Nothing here checks its range, so what an
            // out-of-range index does is left to the invoked method.
            object[] arguments = new object[] { index };
            _methodGotoSequence.Invoke(arguments);
        }
    }
}
