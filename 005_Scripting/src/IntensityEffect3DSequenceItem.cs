/*
 * Gives scripts typed access to a 3D intensity effect item in a sequence by wrapping its
 * RuntimeContentObject. Construction finds each named property handle once. Getters then cast the
 * handle's Value to Vector3D, double, long, bool or RuntimeContentObject, and setters write the
 * given value back. PropertyAnimations converts between the stored list of child content objects
 * and keyframing wrappers. Going out it creates wrappers by reflection; coming in it unwraps each
 * with GetRuntimeContentObject, keeping positions unchanged.
 */
using System;
using System.Collections.Generic;
using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;
using Scripting;

namespace Scripting {
	
	/// <summary>
	/// This class caches only property handles, never values, so every getter reads the handle's
	/// current Value.
	/// </summary>
	public class IntensityEffect3DSequenceItem : IIntensityEffect3DSequenceItem {
		private readonly RuntimeContentObject _runtimeContentObject;
		
		private readonly RuntimeProperty _propertyIdentifier;
		private readonly RuntimeProperty _propertyDisplayName;
		private readonly RuntimeProperty _propertyEffect;
		private readonly RuntimeProperty _propertyPosition;
		private readonly RuntimeProperty _propertySize;
		private readonly RuntimeProperty _propertyPan;
		private readonly RuntimeProperty _propertyTilt;
		private readonly RuntimeProperty _propertyRoll;
		private readonly RuntimeProperty _propertyStart;
		private readonly RuntimeProperty _propertyLength;
		private readonly RuntimeProperty _propertyOffset;
		private readonly RuntimeProperty _propertyIsEnabled;
		private readonly RuntimeProperty _propertyFadeInConfiguration;
		private readonly RuntimeProperty _propertyFadeOutConfiguration;
		private readonly RuntimeProperty _propertyPropertyAnimations;
		
		/// <summary>
		/// Each property is looked up by name once here and reused by all accessors. A mismatched
		/// identifier string therefore affects every later access to that property.
		/// </summary>
		public IntensityEffect3DSequenceItem(RuntimeContentObject runtimeContentObject) {
			_runtimeContentObject = runtimeContentObject;
			
			_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
			_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
			_propertyEffect = _runtimeContentObject.FindPropertyByIdentifier("Effect");
			_propertyPosition = _runtimeContentObject.FindPropertyByIdentifier("Position");
			_propertySize = _runtimeContentObject.FindPropertyByIdentifier("Size");
			_propertyPan = _runtimeContentObject.FindPropertyByIdentifier("Pan");
			_propertyTilt = _runtimeContentObject.FindPropertyByIdentifier("Tilt");
			_propertyRoll = _runtimeContentObject.FindPropertyByIdentifier("Roll");
			_propertyStart = _runtimeContentObject.FindPropertyByIdentifier("Start");
			_propertyLength = _runtimeContentObject.FindPropertyByIdentifier("Length");
			_propertyOffset = _runtimeContentObject.FindPropertyByIdentifier("Offset");
			_propertyIsEnabled = _runtimeContentObject.FindPropertyByIdentifier("IsEnabled");
			_propertyFadeInConfiguration = _runtimeContentObject.FindPropertyByIdentifier("FadeInConfiguration");
			_propertyFadeOutConfiguration = _runtimeContentObject.FindPropertyByIdentifier("FadeOutConfiguration");
			_propertyPropertyAnimations = _runtimeContentObject.FindPropertyByIdentifier("PropertyAnimations");
			
		}

		public RuntimeContentObject RuntimeContentObject {
			get { return _runtimeContentObject; }
		}
		
		/// <summary>
		/// Identifier and DisplayName have no setter, so this wrapper leaves them read-only for
		/// scripts.
		/// </summary>
		public string Identifier {
			get { return (string)_propertyIdentifier.Value; }
		}

		public string DisplayName {
			get { return (string)_propertyDisplayName.Value; }
		}

		public RuntimeContentObject Effect {
			get { return (RuntimeContentObject)_propertyEffect.Value; }
			set { _propertyEffect.Value = value; }
		}

		public Vector3D Position {
			get { return (Vector3D)_propertyPosition.Value; }
			set { _propertyPosition.Value = value; }
		}

		public Vector3D Size {
			get { return (Vector3D)_propertySize.Value; }
			set { _propertySize.Value = value; }
		}

		public double Pan {
			get { return (double)_propertyPan.Value; }
			set { _propertyPan.Value = (double)value; }
		}

		public double Tilt {
			get { return (double)_propertyTilt.Value; }
			set { _propertyTilt.Value = (double)value; }
		}

		public double Roll {
			get { return (double)_propertyRoll.Value; }
			set { _propertyRoll.Value = (double)value; }
		}

		/// <summary>
		/// The getter unboxes the stored object, which must be a boxed long exactly, or
		/// InvalidCastException is thrown. The Pan, Tilt, Roll and IsEnabled getters likewise need
		/// boxed double and bool.
		/// </summary>
		public long Start {
			get { return (long)_propertyStart.Value; }
			set { _propertyStart.Value = (long)value; }
		}

		public long Length {
			get { return (long)_propertyLength.Value; }
			set { _propertyLength.Value = (long)value; }
		}

		public long Offset {
			get { return (long)_propertyOffset.Value; }
			set { _propertyOffset.Value = (long)value; }
		}

		public bool IsEnabled {
			get { return (bool)_propertyIsEnabled.Value; }
			set { _propertyIsEnabled.Value = (bool)value; }
		}

		public RuntimeContentObject FadeInConfiguration {
			get { return (RuntimeContentObject)_propertyFadeInConfiguration.Value; }
			set { _propertyFadeInConfiguration.Value = value; }
		}

		public RuntimeContentObject FadeOutConfiguration {
			get { return (RuntimeContentObject)_propertyFadeOutConfiguration.Value; }
			set { _propertyFadeOutConfiguration.Value = value; }
		}

		public IPropertyKeyframing[] PropertyAnimations {
			get {
				// An absent list gives null here, not an empty array.
				if(_propertyPropertyAnimations.Value == null) {
					return null;
				}
				
				var list = (IList<RuntimeContentObject>)_propertyPropertyAnimations.Value;
				
				if(list == null) {
					return null;
				}
				
				// One result slot per stored entry keeps result index i tied to list index i.
				// Unwrapped entries remain null rather than being removed.
				var result = new IPropertyKeyframing[list.Count];
				
				for(var i = 0; i < list.Count; i++) {
					var item = list[i];
					// Wrapping happens only for non-null items whose content class identifier is
					// in ScriptClassesInfo.BaseClasses; any other item leaves a null slot.
					if (item != null && ScriptClassesInfo.BaseClasses.Contains(item.Type.ContentClass.Identifier)) {
						// For example, an item type identifier Abc produces the lookup name
						// Scripting.Abc.
						var itemTypeFullName = "Scripting." + item.Type.Identifier;
						// Because throwOnError is false, an unknown type yields null and the slot
						// is skipped. Lacking an assembly name, the search covers only the calling
						// assembly and mscorlib.
						var itemType = Type.GetType(itemTypeFullName, false);
						
						if(itemType != null) {
							// A public constructor taking one content object is required, or
							// Activator throws MissingMethodException. If the created type does
							// not implement IPropertyKeyframing, the as cast leaves the slot null.
							result[i] = Activator.CreateInstance(itemType, new object[] { item }) as IPropertyKeyframing;
						}
					}
				}
				
				return result;
			}

			// A null array clears the property. Otherwise a fresh array of unwrapped content
			// objects, in the same order, replaces the stored list.
			set {
				if(value == null) {
					_propertyPropertyAnimations.Value = null;
					return;
				}

				var list = new RuntimeContentObject[value.Length];
				for(var i = 0; i < list.Length; i++) {
					// Null wrappers map to null entries, so a later read returns a null slot at
					// the same index.
					list[i] = null != value[i] ? value[i].GetRuntimeContentObject() : null;
				}
				
				_propertyPropertyAnimations.Value = list;
			}
		}

		/// <summary>
		/// Returns the wrapped object, the same one the RuntimeContentObject property exposes. The
		/// PropertyAnimations setter calls this method on each element to unwrap it.
		/// </summary>
		public RuntimeContentObject GetRuntimeContentObject() {
			return _runtimeContentObject;
		}
	}
}
