/*
 * Wraps the 2D and 3D RGBW-to-RGB effect content objects in typed classes. Each constructor looks
 * up Identifier, DisplayName and RgbwEffect on the given RuntimeContentObject once. Getters cast
 * the cached handle's Value, and the single setter writes the linked RGBW effect back through its
 * handle, so the wrapped object holds all state.
 */
using Torverex.Content.Model;

namespace Scripting
{
	//
	// Class representing an 'RGBWtoRGB2DEffect' runtime content object.
	//
	public class RGBWtoRGB2DEffect
		: IRGBWtoRGB2DEffect, IRuntimeContentObject
	{
		//
		// Runtime content object.
		//
		private readonly RuntimeContentObject _runtimeContentObject;

		//
		// Properties.
		//
		private readonly RuntimeProperty _propertyIdentifier;
		private readonly RuntimeProperty _propertyDisplayName;
		/// <summary>
		/// This is the handle for the linked RGBW source effect. It is the only writable setting in
		/// this class.
		/// </summary>
		private readonly RuntimeProperty _propertyRgbwEffect;

		//
		// Constructor.
		//
		public RGBWtoRGB2DEffect(RuntimeContentObject runtimeContentObject)
		{
			_runtimeContentObject = runtimeContentObject;

			_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
			_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
			// The link is found under "RgbwEffect", not under "ColorEffect" as in the other
			// converter wrappers.
			_propertyRgbwEffect = _runtimeContentObject.FindPropertyByIdentifier("RgbwEffect");
		}

		public RuntimeContentObject RuntimeContentObject
		{
			get { return _runtimeContentObject; }
		}

		//
		// 'RGBWtoRGB2DEffect' specific properties.
		//

		public string Identifier
		{
			get { return (string)_propertyIdentifier.Value; }
		}
		public string DisplayName
		{
			get { return (string)_propertyDisplayName.Value; }
		}
		public RuntimeContentObject RgbwEffect
		{
			// Returns the linked source effect as a plain content object. Assigning a new value
			// replaces the link on the shared object.
			get { return ((RuntimeContentObject)(_propertyRgbwEffect.Value)); }
			set { _propertyRgbwEffect.Value = value; }
		}

		public RuntimeContentObject GetRuntimeContentObject()
		{
			// Returns the same instance as the RuntimeContentObject property.
			return _runtimeContentObject;
		}
	}

	//
	// Class representing an 'RGBWtoRGB3DEffect' runtime content object.
	//
	public class RGBWtoRGB3DEffect
		: IRGBWtoRGB3DEffect, IRuntimeContentObject
	{
		//
		// Runtime content object.
		//
		private readonly RuntimeContentObject _runtimeContentObject;

		//
		// Properties.
		//
		private readonly RuntimeProperty _propertyIdentifier;
		private readonly RuntimeProperty _propertyDisplayName;
		/// <summary>
		/// The 3D variant keeps the same three handles as the 2D class.
		/// </summary>
		private readonly RuntimeProperty _propertyRgbwEffect;

		//
		// Constructor.
		//
		public RGBWtoRGB3DEffect(RuntimeContentObject runtimeContentObject)
		{
			_runtimeContentObject = runtimeContentObject;

			_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
			_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
			// The lookup names are identical to the 2D variant, so a rename must be made in both
			// constructors.
			_propertyRgbwEffect = _runtimeContentObject.FindPropertyByIdentifier("RgbwEffect");
		}

		public RuntimeContentObject RuntimeContentObject
		{
			get { return _runtimeContentObject; }
		}

		//
		// 'RGBWtoRGB3DEffect' specific properties.
		//

		public string Identifier
		{
			get { return (string)_propertyIdentifier.Value; }
		}
		public string DisplayName
		{
			get { return (string)_propertyDisplayName.Value; }
		}
		public RuntimeContentObject RgbwEffect
		{
			// The stored value must be a RuntimeContentObject, or the cast throws
			// InvalidCastException.
			get { return ((RuntimeContentObject)(_propertyRgbwEffect.Value)); }
			set { _propertyRgbwEffect.Value = value; }
		}

		public RuntimeContentObject GetRuntimeContentObject()
		{
			// Returns the wrapped 3D effect object itself.
			return _runtimeContentObject;
		}
	}
}
