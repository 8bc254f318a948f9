/*
 * Wraps the 1D, 2D and 3D decolorize effect content objects in typed classes. Each class has the
 * same three members: a read-only Identifier, a read-only DisplayName and a writable ColorEffect
 * link. Each constructor looks up those three properties by name on the given RuntimeContentObject
 * once and keeps the handles. Getters cast the handle's Value and the setter writes back through
 * it, so all state stays in the wrapped object.
 */
using Torverex.Content.Model;

namespace Scripting
{
	//
	// Class representing a 'Decolorize1DEffect' runtime content object.
	//
	public class Decolorize1DEffect
		: IDecolorize1DEffect, IRuntimeContentObject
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
		/// This is the handle for the input color effect. Unlike the color-to-RGBW wrappers, these
		/// classes have no white-channel settings, only this link.
		/// </summary>
		private readonly RuntimeProperty _propertyColorEffect;

		//
		// Constructor.
		//
		public Decolorize1DEffect(RuntimeContentObject runtimeContentObject)
		{
			_runtimeContentObject = runtimeContentObject;

			// The names must match the content object's properties exactly, as in every other
			// wrapper here.
			_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
			_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
			_propertyColorEffect = _runtimeContentObject.FindPropertyByIdentifier("ColorEffect");
		}

		public RuntimeContentObject RuntimeContentObject
		{
			get { return _runtimeContentObject; }
		}

		//
		// 'Decolorize1DEffect' specific properties.
		//

		public string Identifier
		{
			get { return (string)_propertyIdentifier.Value; }
		}
		public string DisplayName
		{
			get { return (string)_propertyDisplayName.Value; }
		}
		public RuntimeContentObject ColorEffect
		{
			// The stored value must be a RuntimeContentObject, or the cast throws
			// InvalidCastException.
			get { return ((RuntimeContentObject)(_propertyColorEffect.Value)); }
			set { _propertyColorEffect.Value = value; }
		}

		public RuntimeContentObject GetRuntimeContentObject()
		{
			// Returns the same object as the RuntimeContentObject property.
			return _runtimeContentObject;
		}
	}

	// ---

	//
	// Class representing a 'Decolorize2DEffect' runtime content object.
	//
	public class Decolorize2DEffect
		: IDecolorize2DEffect, IRuntimeContentObject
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
		private readonly RuntimeProperty _propertyColorEffect;

		//
		// Constructor.
		//
		public Decolorize2DEffect(RuntimeContentObject runtimeContentObject)
		{
			// The wrapped object is stored before the lookups, because they run against it.
			_runtimeContentObject = runtimeContentObject;

			_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
			_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
			_propertyColorEffect = _runtimeContentObject.FindPropertyByIdentifier("ColorEffect");
		}

		public RuntimeContentObject RuntimeContentObject
		{
			get { return _runtimeContentObject; }
		}

		//
		// 'Decolorize2DEffect' specific properties.
		//

		public string Identifier
		{
			get { return (string)_propertyIdentifier.Value; }
		}
		public string DisplayName
		{
			get { return (string)_propertyDisplayName.Value; }
		}
		public RuntimeContentObject ColorEffect
		{
			get { return ((RuntimeContentObject)(_propertyColorEffect.Value)); }
			// Writing through the handle changes the link on the shared content object, which
			// anyone else reading that object will see.
			set { _propertyColorEffect.Value = value; }
		}

		public RuntimeContentObject GetRuntimeContentObject()
		{
			return _runtimeContentObject;
		}
	}

	// ---

	//
	// Class representing a 'Decolorize3DEffect' runtime content object.
	//
	public class Decolorize3DEffect
		: IDecolorize3DEffect, IRuntimeContentObject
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
		private readonly RuntimeProperty _propertyColorEffect;

		//
		// Constructor.
		//
		public Decolorize3DEffect(RuntimeContentObject runtimeContentObject)
		{
			// The 3D variant has the same three lookups as the 1D and 2D classes.
			_runtimeContentObject = runtimeContentObject;

			_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
			_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
			_propertyColorEffect = _runtimeContentObject.FindPropertyByIdentifier("ColorEffect");
		}

		public RuntimeContentObject RuntimeContentObject
		{
			get { return _runtimeContentObject; }
		}

		//
		// 'Decolorize3DEffect' specific properties.
		//

		public string Identifier
		{
			get { return (string)_propertyIdentifier.Value; }
		}
		public string DisplayName
		{
			get { return (string)_propertyDisplayName.Value; }
		}
		public RuntimeContentObject ColorEffect
		{
			get { return ((RuntimeContentObject)(_propertyColorEffect.Value)); }
			set { _propertyColorEffect.Value = value; }
		}

		public RuntimeContentObject GetRuntimeContentObject()
		{
			// Returns the wrapped 3D decolorize object itself.
			return _runtimeContentObject;
		}
	}
}
