/*
 * Exposes a RuntimeContentObject to scripts as typed project settings. The constructor looks up
 * each named property once, and each accessor then casts or assigns that property's Value.
 * PostRenderSteps converts in both directions between the stored list of runtime content objects
 * and script wrapper instances.
 */
using System;
using System.Collections.Generic;
using Torverex.Content.Model;

namespace Scripting
{
	public class ProjectInformation : IProjectInformation, IRuntimeContentObject
	{
		private readonly RuntimeContentObject _runtimeContentObject;
		private readonly RuntimeProperty _propertyIdentifier;
		private readonly RuntimeProperty _propertyDisplayName;
		private readonly RuntimeProperty _propertyOpacity;
		private readonly RuntimeProperty _propertyDateTime;
		private readonly RuntimeProperty _propertyStartUpTime;
		private readonly RuntimeProperty _propertyPostRenderSteps;
		private readonly RuntimeProperty _propertyIsLivePreviewEnabled;

		public ProjectInformation(RuntimeContentObject runtimeContentObject)
		{
			_runtimeContentObject = runtimeContentObject;
			// Each property is resolved by name once here, so the accessors below reuse the cached
			// handle instead of searching again.
			_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
			_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
			_propertyOpacity = _runtimeContentObject.FindPropertyByIdentifier("Opacity");
			_propertyDateTime = _runtimeContentObject.FindPropertyByIdentifier("DateTime");
			_propertyStartUpTime = _runtimeContentObject.FindPropertyByIdentifier("StartUpTime");
			_propertyPostRenderSteps = _runtimeContentObject.FindPropertyByIdentifier("PostRenderSteps");
			_propertyIsLivePreviewEnabled = _runtimeContentObject.FindPropertyByIdentifier("IsLivePreviewEnabled");
		}

		#region Implementation of IRuntimeContentObject

		public RuntimeContentObject RuntimeContentObject
		{
			get { return _runtimeContentObject; }
		}

		#endregion

		#region Implementation of IProjectInformation

		public string Identifier
		{
			get { return (string) _propertyIdentifier.Value; }
		}

		public string DisplayName
		{
			get { return (string) _propertyDisplayName.Value; }
		}

		public float Opacity
		{
			// Unboxing needs the stored Value to be a boxed float; a null or differently typed
			// value throws. The DateTime and bool getters behave the same way.
			get { return (float) _propertyOpacity.Value; }
			set { _propertyOpacity.Value = value; }
		}

		public DateTime DateTime
		{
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

				IList<RuntimeContentObject> affectList = (IList<RuntimeContentObject>) _propertyPostRenderSteps.Value;
				if (affectList == null)
				{
					return null;
				}

				// The result has the same length as the stored list. A slot stays null when its
				// entry is null, when its content class is not in ScriptClassesInfo.BaseClasses,
				// or when no type resolves.
				IPostRenderEffect[] postRenderEffects = new IPostRenderEffect[affectList.Count];
				for (int i = 0; i < affectList.Count; i++)
				{
					RuntimeContentObject runtimeContentObject = affectList[i];
					if (runtimeContentObject != null && ScriptClassesInfo.BaseClasses.Contains(runtimeContentObject.Type.ContentClass.Identifier))
					{
						// The type name is this class's namespace plus the runtime type
						// identifier, so an identifier Blur resolves to Scripting.Blur.
						Type type = Type.GetType(typeof(ProjectInformation).Namespace + "." + runtimeContentObject.Type.Identifier);
						if (type != null)
						{
							// The resolved type needs a constructor that takes a
							// RuntimeContentObject. The as-cast leaves the slot null if the
							// instance is not an IPostRenderEffect.
							postRenderEffects[i] = Activator.CreateInstance(type, runtimeContentObject) as IPostRenderEffect;
						}
					}
				}

				return postRenderEffects;
			}
			set
			{
				if (value == null)
				{
					_propertyPostRenderSteps.Value = null;
					return;
				}

				// Positions are preserved and null effects stay null, so reading the property back
				// keeps the same indices.
				RuntimeContentObject[] runtimeContentObjects = new RuntimeContentObject[value.Length];
				for (int i = 0; i < runtimeContentObjects.Length; i++)
				{
					runtimeContentObjects[i] = value[i] != null
						? value[i].GetRuntimeContentObject()
						: null;
				}

				_propertyPostRenderSteps.Value = runtimeContentObjects;
			}
		}

		public bool IsLivePreviewEnabled
		{
			get { return (bool) _propertyIsLivePreviewEnabled.Value; }
		}

		#endregion

		#region Implementation of IRuntimeContentObject

		/// <summary>
		/// The PostRenderSteps setter calls this method on each effect to get the object it stores.
		/// </summary>
		public RuntimeContentObject GetRuntimeContentObject()
		{
			return _runtimeContentObject;
		}

		#endregion
	}
}
