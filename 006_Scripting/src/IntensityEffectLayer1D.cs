/*
 * Wraps an effect layer's RuntimeContentObject so scripts can read and set its effect, start,
 * length, enabled flag and animations as typed values. The scalar properties pass straight through
 * to handles looked up once in the constructor. PropertyAnimations is the one property that
 * translates. A read turns the stored list of content objects into wrapper objects found by
 * reflection, and a write unwraps wrappers back into content objects, so scripts never touch the
 * raw list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;
using log4net;

namespace Scripting
{
    public class IntensityEffectLayer1D : IIntensityEffectLayer1D, IEffectLayer, IPropertyAnimator, IRuntimeContentObject
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyEffect;
        private readonly RuntimeProperty _propertyStart;
        private readonly RuntimeProperty _propertyLength;
        private readonly RuntimeProperty _propertyIsEnabled;
        private readonly RuntimeProperty _propertyPropertyAnimations;
        public IntensityEffectLayer1D(RuntimeContentObject runtimeContentObject)
        {
            // Stored before the lookups, since each one is made through this field.
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyEffect = _runtimeContentObject.FindPropertyByIdentifier("Effect");
            _propertyStart = _runtimeContentObject.FindPropertyByIdentifier("Start");
            _propertyLength = _runtimeContentObject.FindPropertyByIdentifier("Length");
            _propertyIsEnabled = _runtimeContentObject.FindPropertyByIdentifier("IsEnabled");
            _propertyPropertyAnimations = _runtimeContentObject.FindPropertyByIdentifier("PropertyAnimations");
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
        /// Unlike PropertyAnimations, the effect is neither wrapped nor unwrapped: scripts get and
        /// set the raw content object.
        /// </summary>
        public RuntimeContentObject Effect
        {
            get { return (RuntimeContentObject)_propertyEffect.Value; }
            set { _propertyEffect.Value = value; }
        }
        /// <summary>
        /// Start and Length are unboxed as long, so the stored value must be a boxed long, not null
        /// or an int.
        /// </summary>
        public long Start
        {
            get { return (long)_propertyStart.Value; }
            set { _propertyStart.Value = value; }
        }
        public long Length
        {
            get { return (long)_propertyLength.Value; }
            set { _propertyLength.Value = value; }
        }
        public bool IsEnabled
        {
            get { return (bool)_propertyIsEnabled.Value; }
            set { _propertyIsEnabled.Value = value; }
        }
        /// <summary>
        /// The wrapper type is named by joining this class's namespace, a dot and the entry's type
        /// identifier. It is then built through its constructor that takes a single
        /// RuntimeContentObject. Because the name carries no assembly, Type.GetType searches only
        /// the calling assembly and the core library.
        /// </summary>
        public IPropertyKeyframing[] PropertyAnimations
        {
            // Each read builds a new array of the list's length and order. An entry stays null if
            // its content class is not in BaseClasses, its wrapper type cannot be found, or that
            // type is not an IPropertyKeyframing.
            get { if (_propertyPropertyAnimations.Value == null) { return null; } else { IList<RuntimeContentObject> sequenceList = (IList<RuntimeContentObject>)_propertyPropertyAnimations.Value; if (sequenceList == null) { return null; } else { IPropertyKeyframing[] sequenceArray = new IPropertyKeyframing[sequenceList.Count]; for (int i = 0; i < sequenceList.Count; i++) { RuntimeContentObject contentItem = sequenceList[i]; if (contentItem != null && ScriptClassesInfo.BaseClasses.Contains(contentItem.Type.ContentClass.Identifier)) { Type methodType = Type.GetType(typeof(IntensityEffectLayer1D).Namespace + "." + contentItem.Type.Identifier, false); if (methodType != null) { sequenceArray[i] = Activator.CreateInstance(methodType, new object[] { contentItem }) as IPropertyKeyframing; } } } return sequenceArray; } } }
            // Each wrapper is unwrapped through GetRuntimeContentObject into a new array, so later
            // changes to the passed array do not reach the stored value. Null entries stay null.
            // For example, [a, null, b] is stored as [a's object, null, b's object], and a later
            // read returns three fresh entries with index 1 still null. The getter can read this
            // back because an array of RuntimeContentObject implements
            // IList<RuntimeContentObject>. Assigning null clears the property, and a read then
            // returns null.
            set { if (value == null) { _propertyPropertyAnimations.Value = null; } else { RuntimeContentObject[] runtimeValue = new RuntimeContentObject[value.Length]; for (int i = 0; i < runtimeValue.Length; i++) { runtimeValue[i] = value[i] != null ? value[i].GetRuntimeContentObject() : null; } _propertyPropertyAnimations.Value = runtimeValue; } }
        }
        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }
}
