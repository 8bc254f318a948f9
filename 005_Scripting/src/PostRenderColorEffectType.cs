/*
 * Adapts a RuntimeContentObject to the IPostRenderOpacityEffect interface and exposes its
 * Identifier and DisplayName properties as read-only strings. Both are read through handles cached
 * at construction.
 */
#region

using System;
using Torverex.Content.Model;

#endregion

namespace Scripting
{
	public class PostRenderColorEffectType : IPostRenderOpacityEffect
	{
		private readonly RuntimeContentObject _runtimeContentObject;
		private readonly RuntimeProperty _propertyIdentifier;
		private readonly RuntimeProperty _propertyDisplayName;


		/// <summary>
		/// Each handle is found once by exact identifier string. The getters cast that handle's
		/// current Value to String.
		/// </summary>
		public PostRenderColorEffectType(RuntimeContentObject runtimeContentObject)
		{
			_runtimeContentObject = runtimeContentObject;
			_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
			_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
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
		public RuntimeContentObject GetRuntimeContentObject()
		{
			return _runtimeContentObject;
		}
	}
}
