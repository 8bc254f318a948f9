/*
 * Adapts a RuntimeContentObject to IRgbwSceneEffect. It exposes read-only Identifier and
 * DisplayName strings and a read-write nested content object, Scene. All three property handles
 * are resolved once when the wrapper is built, and every accessor reuses them.
 */
#region

using System;
using Torverex.Content.Model;

#endregion

namespace Scripting
{
	public class RgbwSceneEffect : IRgbwSceneEffect
	{
		private readonly RuntimeContentObject _runtimeContentObject;
		private readonly RuntimeProperty _propertyIdentifier;
		private readonly RuntimeProperty _propertyDisplayName;
		private readonly RuntimeProperty _propertyScene;


		public RgbwSceneEffect(RuntimeContentObject runtimeContentObject)
		{
			_runtimeContentObject = runtimeContentObject;
			_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
			_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
			_propertyScene = _runtimeContentObject.FindPropertyByIdentifier("Scene");
		}


		public RuntimeContentObject RuntimeContentObject
		{
			get
			{
				return _runtimeContentObject;
			}
		}


		public String Identifier
		{
			get
			{
				return (String)_propertyIdentifier.Value;
			}
		}
		public String DisplayName
		{
			get
			{
				return (String)_propertyDisplayName.Value;
			}
		}
		public RuntimeContentObject Scene
		{
			get
			{
				return (RuntimeContentObject)_propertyScene.Value;
			}
			// Writes the new Scene straight into the RuntimeProperty, so the getter and any other
			// reader of the wrapped object see it. This class keeps no separate field for it.
			set
			{
				_propertyScene.Value = value;
			}
		}
		public RuntimeContentObject GetRuntimeContentObject()
		{
			return _runtimeContentObject;
		}
	}
}
