/*
 * Wraps a RuntimeContentObject and exposes its named properties as typed members by casting the
 * stored values. The constructor looks up each property once, and every accessor reuses those
 * cached handles. PostRenderSteps converts in both directions: a get turns the stored list of
 * content objects into new effect instances, and a set stores each effect's backing content
 * object.
 */
using System;
using System.Collections.Generic;
using Torverex.Content.Model;

namespace Scripting
{
	public class ShowInformation : IShowInformation
	{
		private readonly RuntimeContentObject _runtimeContentObject;

		private readonly RuntimeProperty _propertyOpacity;
		private readonly RuntimeProperty _propertyDateTime;
		private readonly RuntimeProperty _propertyStartUpTime;
		private readonly RuntimeProperty _propertyPostRenderSteps;
		private readonly RuntimeProperty _propertyIdentifier;
		private readonly RuntimeProperty _propertyDisplayName;

		public ShowInformation(RuntimeContentObject runtimeContentObject)
		{
			_runtimeContentObject = runtimeContentObject;

			// These lookups run only in the constructor, so the accessors below never search for
			// properties again.
			_propertyOpacity = _runtimeContentObject.FindPropertyByIdentifier("Opacity");
			_propertyDateTime = _runtimeContentObject.FindPropertyByIdentifier("DateTime");
			_propertyStartUpTime = _runtimeContentObject.FindPropertyByIdentifier("StartUpTime");
			_propertyPostRenderSteps = _runtimeContentObject.FindPropertyByIdentifier("PostRenderSteps");
			_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
			_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
		}

		public RuntimeContentObject RuntimeContentObject
		{
			get { return _runtimeContentObject; }
		}

		public float Opacity
		{
			// The cast unboxes the stored value, so it throws InvalidCastException if the value is
			// not a boxed float.
			get { return (float) _propertyOpacity.Value; }
			set { _propertyOpacity.Value = (float) value; }
		}

		public DateTime DateTime
		{
			// There is no setter, so DateTime can only be read through this class.
			get { return (DateTime) _propertyDateTime.Value; }
		}

		public DateTime StartUpTime
		{
			get { return (DateTime) _propertyStartUpTime.Value; }
			set { _propertyStartUpTime.Value = value; }
		}

		public IPostRenderEffect[] PostRenderSteps
		{
			get
			{
				if (_propertyPostRenderSteps.Value == null)
				{
					return null;
				}

				var runtimeContentObjects = (IList<RuntimeContentObject>) _propertyPostRenderSteps.Value;

				if (runtimeContentObjects == null)
				{
					return null;
				}

				// The array keeps positions: slot i matches list element i. Slots whose element is
				// null, whose class is not a script base class, or whose type is not found stay
				// null, so a list [A, null] yields [effectA, null].
				var postRenderEffects = new IPostRenderEffect[runtimeContentObjects.Count];
				for (int i = 0; i < runtimeContentObjects.Count; i++)
				{
					RuntimeContentObject po = runtimeContentObjects[i];

					if (po != null && ScriptClassesInfo.BaseClasses.Contains(po.Type.ContentClass.Identifier))
					{
						// An identifier "Foo" becomes "Scripting.Foo". Type.GetType with
						// a name that has no assembly qualifier searches only the calling assembly
						// and mscorlib.
						var name = "Scripting." + po.Type.Identifier;
						var t = Type.GetType(name);

						// Needs a public constructor taking the RuntimeContentObject, and "as"
						// gives null if the type doesn't implement IPostRenderEffect. Each get
						// creates fresh instances.
						if (t != null) postRenderEffects[i] = Activator.CreateInstance(t, new object[] {po}) as IPostRenderEffect;
					}
				}

				return postRenderEffects;
			}
			set
			{
				// A null array clears the stored value instead of storing an empty array.
				if (value == null)
				{
					_propertyPostRenderSteps.Value = null;
					return;
				}

				// Reverses the getter, and null slots stay null so the length and order are kept.
				var runtimeContentObjects = new RuntimeContentObject[value.Length];
				for (int i = 0; i < runtimeContentObjects.Length; i++)
				{
					runtimeContentObjects[i] = value[i] != null ? value[i].GetRuntimeContentObject() : null;
				}

				_propertyPostRenderSteps.Value = runtimeContentObjects;
			}
		}

		public string Identifier
		{
			get { return (string) _propertyIdentifier.Value; }
		}

		public string DisplayName
		{
			get { return (string) _propertyDisplayName.Value; }
		}

		public RuntimeContentObject GetRuntimeContentObject()
		{
			// Returns the same object as the RuntimeContentObject property.
			return _runtimeContentObject;
		}
	}
}
