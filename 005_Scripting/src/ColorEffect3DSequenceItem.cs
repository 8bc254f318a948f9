/*
 * Presents a 3D color effect item in a sequence to scripts as typed properties, backed by a
 * RuntimeContentObject. The constructor resolves each named property handle once. Each accessor
 * then reads or writes that handle's Value, casting between object and the scripted type.
 * PropertyAnimations turns the stored list of child content objects into script wrappers found by
 * reflection. Its setter turns wrappers back into content objects by calling
 * GetRuntimeContentObject on each, so the list round-trips at the same indices.
 */
using System;
using System.Collections.Generic;
using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;
using Scripting;

namespace Scripting {
	
	/// <summary>
	/// No property values are cached here; each access goes through a handle, so a read returns
	/// whatever was last stored in that handle.
	/// </summary>
	public class ColorEffect3DSequenceItem : IColorEffect3DSequenceItem {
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
		/// Each property is looked up once by its identifier string, so no accessor below searches
		/// by name per call. The identifiers must match the content type's property names, because
		/// every accessor uses the handle found here.
		/// </summary>
		public ColorEffect3DSequenceItem(RuntimeContentObject runtimeContentObject) {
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
		
		public string Identifier {
			// Identifier and DisplayName expose only getters, so scripts can read them but not
			// change them through this wrapper.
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
		/// Unboxing needs the stored object to be a boxed long exactly; a boxed int would throw
		/// InvalidCastException. The same rule holds for the double and bool accessors.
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
				// An absent list gives null, not an empty array, so callers must handle both a
				// null result and null slots.
				if(_propertyPropertyAnimations.Value == null) {
					return null;
				}
				
				var list = (IList<RuntimeContentObject>)_propertyPropertyAnimations.Value;
				
				if(list == null) {
					return null;
				}
				
				// The result has one slot per stored entry, so result index i always matches list
				// index i. Slots skipped below stay null.
				var result = new IPropertyKeyframing[list.Count];
				
				for(var i = 0; i < list.Count; i++) {
					var item = list[i];
					// Only non-null items whose content class identifier is listed in
					// ScriptClassesInfo.BaseClasses get a wrapper; any other item leaves its slot
					// null.
					if (item != null && ScriptClassesInfo.BaseClasses.Contains(item.Type.ContentClass.Identifier)) {
						// An item whose type identifier is Abc is resolved as the class
						// Scripting.Abc, so the wrapper class must carry that exact name in the
						// Scripting namespace.
						var itemTypeFullName = "Scripting." + item.Type.Identifier;
						// Passing false makes an unknown name return null instead of throwing.
						// With no assembly name in the string, only the calling assembly and
						// mscorlib are searched.
						var itemType = Type.GetType(itemTypeFullName, false);
						
						if(itemType != null) {
							// This needs a public constructor that takes the single content
							// object, as this class has; otherwise Activator throws
							// MissingMethodException. The as cast leaves the slot null if the
							// created type is not an IPropertyKeyframing.
							result[i] = Activator.CreateInstance(itemType, new object[] { item }) as IPropertyKeyframing;
						}
					}
				}
				
				return result;
			}

			// A null array clears the stored property. Otherwise the setter stores a new array of
			// each wrapper's content object, keeping length and order.
			set {
				if(value == null) {
					_propertyPropertyAnimations.Value = null;
					return;
				}

				var list = new RuntimeContentObject[value.Length];
				for(var i = 0; i < list.Length; i++) {
					// Null wrappers become null entries rather than being dropped, which keeps
					// positions aligned with what the getter returns.
					list[i] = null != value[i] ? value[i].GetRuntimeContentObject() : null;
				}
				
				_propertyPropertyAnimations.Value = list;
			}
		}

		/// <summary>
		/// Returns the same object as the RuntimeContentObject property. The PropertyAnimations
		/// setter unwraps its elements through this method.
		/// </summary>
		public RuntimeContentObject GetRuntimeContentObject() {
			return _runtimeContentObject;
		}
	}
}
