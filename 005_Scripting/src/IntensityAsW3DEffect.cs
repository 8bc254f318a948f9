/*
 * Adapts a RuntimeContentObject to IIntensityAsW3DEffect. It exposes read-only Identifier and
 * DisplayName strings and one read-write nested content object, Effect. The handles for all three
 * properties are found once in the constructor and reused by every accessor.
 */
#region

using System;
using Torverex.Content.Model;

#endregion

namespace Scripting
{
	public class IntensityAsW3DEffect : IIntensityAsW3DEffect
	{
		private readonly RuntimeContentObject _runtimeContentObject;
		private readonly RuntimeProperty _propertyIdentifier;
		private readonly RuntimeProperty _propertyDisplayName;
		private readonly RuntimeProperty _propertyEffect;


		public IntensityAsW3DEffect(RuntimeContentObject runtimeContentObject)
		{
			_runtimeContentObject = runtimeContentObject;
			_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
			_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
			_propertyEffect = _runtimeContentObject.FindPropertyByIdentifier("Effect");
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
		public RuntimeContentObject Effect
		{
			get
			{
				return (RuntimeContentObject)_propertyEffect.Value;
			}
			// Assigns through the cached handle, so the wrapped content object, not this class,
			// holds the new Effect.
			set
			{
				_propertyEffect.Value = value;
			}
		}
		public RuntimeContentObject GetRuntimeContentObject()
		{
			return _runtimeContentObject;
		}
	}
}
