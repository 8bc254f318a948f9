/*
 * Wraps the 1D, 2D and 3D color-to-RGBW effect content objects in three typed classes with
 * identical members. Each constructor takes the underlying RuntimeContentObject, looks up its six
 * named properties once and keeps the RuntimeProperty handles. Every typed getter then reads a
 * handle's Value and casts it to the declared type, and every setter writes straight back through
 * the same handle. The only state a wrapper holds is the wrapped object and those handles, so
 * changes made through a wrapper land in the content object itself.
 */
using Torverex.Content.Model;
using Torverex.Content.Model.RgbwColorMapping;

namespace Scripting
{
	//
	// Class representing a 'ColorToRgbw1DEffect' runtime content object.
	//
	public class ColorToRgbw1DEffect
		: IColorToRgbw1DEffect, IRuntimeContentObject
	{
		//
		// Runtime content object.
		//
		private readonly RuntimeContentObject _runtimeContentObject;

		//
		// Properties.
		//
		private readonly RuntimeProperty _propertyIdentifier;
		/// <summary>
		/// These handles are found once in the constructor, and every later get or set goes through
		/// them. No property is looked up again after construction.
		/// </summary>
		private readonly RuntimeProperty _propertyDisplayName;
		private readonly RuntimeProperty _propertyColorEffect;
		private readonly RuntimeProperty _propertyWhiteChannel;
		/// <summary>
		/// The formula is kept only as text. This class stores and returns the string but does not
		/// parse or check it.
		/// </summary>
		private readonly RuntimeProperty _propertyWhiteFormula;
		private readonly RuntimeProperty _propertyWhiteOffset;

		//
		// Constructor.
		//
		public ColorToRgbw1DEffect(RuntimeContentObject runtimeContentObject)
		{
			// This is stored first because each lookup below is called on this field.
			_runtimeContentObject = runtimeContentObject;

			// Each identifier string must match the content object's property name exactly. The 2D
			// and 3D variants use the same six names.
			_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
			_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
			_propertyColorEffect = _runtimeContentObject.FindPropertyByIdentifier("ColorEffect");
			_propertyWhiteChannel = _runtimeContentObject.FindPropertyByIdentifier("WhiteChannel");
			_propertyWhiteFormula = _runtimeContentObject.FindPropertyByIdentifier("WhiteFormula");
			_propertyWhiteOffset = _runtimeContentObject.FindPropertyByIdentifier("WhiteOffset");
		}

		/// <summary>
		/// Exposes the wrapped object. GetRuntimeContentObject returns this same field, so callers
		/// can use either one.
		/// </summary>
		public RuntimeContentObject RuntimeContentObject
		{
			get { return _runtimeContentObject; }
		}

		//
		// 'ColorToRgbw1DEffect' specific properties.
		//

		public string Identifier
		{
			// There is no setter, so Identifier and DisplayName are read-only through this
			// wrapper. A null Value casts to a null string.
			get { return (string)_propertyIdentifier.Value; }
		}
		public string DisplayName
		{
			get { return (string)_propertyDisplayName.Value; }
		}
		public RuntimeContentObject ColorEffect
		{
			// The linked color effect comes back as an untyped content object. To read its own
			// settings, a caller can pass it to the constructor of a matching wrapper class.
			get { return ((RuntimeContentObject)(_propertyColorEffect.Value)); }
			set { _propertyColorEffect.Value = value; }
		}
		public WhiteChannelMapping WhiteChannel
		{
			// The stored object must really be a WhiteChannelMapping, or the explicit cast throws
			// InvalidCastException.
			get { return ((WhiteChannelMapping)(_propertyWhiteChannel.Value)); }
			set { _propertyWhiteChannel.Value = value; }
		}
		public string WhiteFormula
		{
			get { return (string)_propertyWhiteFormula.Value; }
			set { _propertyWhiteFormula.Value = value; }
		}
		public float WhiteOffset
		{
			// This cast unboxes, so the stored object must be exactly a boxed float. A boxed
			// double such as 0.5 throws InvalidCastException, and a null Value throws
			// NullReferenceException. The setter stores a boxed float, so a value written here
			// reads back unchanged.
			get { return (float)_propertyWhiteOffset.Value; }
			set { _propertyWhiteOffset.Value = value; }
		}

		/// <summary>
		/// Returns the same instance as the RuntimeContentObject property, in method form.
		/// </summary>
		public RuntimeContentObject GetRuntimeContentObject()
		{
			return _runtimeContentObject;
		}
	}

	// ---

	//
	// Class representing a 'ColorToRgbw2DEffect' runtime content object.
	//
	public class ColorToRgbw2DEffect
		: IColorToRgbw2DEffect, IRuntimeContentObject
	{
		//
		// Runtime content object.
		//
		private readonly RuntimeContentObject _runtimeContentObject;

		//
		// Properties.
		//
		private readonly RuntimeProperty _propertyIdentifier;
		/// <summary>
		/// The 2D variant uses the same six handles as the 1D class, found under the same
		/// identifiers.
		/// </summary>
		private readonly RuntimeProperty _propertyDisplayName;
		private readonly RuntimeProperty _propertyColorEffect;
		private readonly RuntimeProperty _propertyWhiteChannel;
		private readonly RuntimeProperty _propertyWhiteFormula;
		private readonly RuntimeProperty _propertyWhiteOffset;

		//
		// Constructor.
		//
		public ColorToRgbw2DEffect(RuntimeContentObject runtimeContentObject)
		{
			_runtimeContentObject = runtimeContentObject;

			_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
			_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
			// The 2D variant looks up its linked color effect under the same "ColorEffect" name as
			// the 1D class.
			_propertyColorEffect = _runtimeContentObject.FindPropertyByIdentifier("ColorEffect");
			_propertyWhiteChannel = _runtimeContentObject.FindPropertyByIdentifier("WhiteChannel");
			_propertyWhiteFormula = _runtimeContentObject.FindPropertyByIdentifier("WhiteFormula");
			_propertyWhiteOffset = _runtimeContentObject.FindPropertyByIdentifier("WhiteOffset");
		}

		public RuntimeContentObject RuntimeContentObject
		{
			get { return _runtimeContentObject; }
		}

		//
		// 'ColorToRgbw2DEffect' specific properties.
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
			// Writing replaces which effect the shared content object links to. This class does
			// nothing to the effect that was linked before.
			set { _propertyColorEffect.Value = value; }
		}
		public WhiteChannelMapping WhiteChannel
		{
			get { return ((WhiteChannelMapping)(_propertyWhiteChannel.Value)); }
			set { _propertyWhiteChannel.Value = value; }
		}
		public string WhiteFormula
		{
			get { return (string)_propertyWhiteFormula.Value; }
			set { _propertyWhiteFormula.Value = value; }
		}
		public float WhiteOffset
		{
			// The same unboxing rule applies here: only a boxed float reads back without an
			// exception.
			get { return (float)_propertyWhiteOffset.Value; }
			set { _propertyWhiteOffset.Value = value; }
		}

		public RuntimeContentObject GetRuntimeContentObject()
		{
			return _runtimeContentObject;
		}
	}

	// ---

	//
	// Class representing a 'ColorToRgbw3DEffect' runtime content object.
	//
	public class ColorToRgbw3DEffect
		: IColorToRgbw3DEffect, IRuntimeContentObject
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
		private readonly RuntimeProperty _propertyWhiteChannel;
		private readonly RuntimeProperty _propertyWhiteFormula;
		private readonly RuntimeProperty _propertyWhiteOffset;

		//
		// Constructor.
		//
		public ColorToRgbw3DEffect(RuntimeContentObject runtimeContentObject)
		{
			_runtimeContentObject = runtimeContentObject;

			_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
			_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
			// The 3D variant's lookups match the other two variants one for one. Renaming a
			// property therefore means changing all three constructors.
			_propertyColorEffect = _runtimeContentObject.FindPropertyByIdentifier("ColorEffect");
			_propertyWhiteChannel = _runtimeContentObject.FindPropertyByIdentifier("WhiteChannel");
			_propertyWhiteFormula = _runtimeContentObject.FindPropertyByIdentifier("WhiteFormula");
			_propertyWhiteOffset = _runtimeContentObject.FindPropertyByIdentifier("WhiteOffset");
		}

		public RuntimeContentObject RuntimeContentObject
		{
			get { return _runtimeContentObject; }
		}

		//
		// 'ColorToRgbw3DEffect' specific properties.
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
		public WhiteChannelMapping WhiteChannel
		{
			get { return ((WhiteChannelMapping)(_propertyWhiteChannel.Value)); }
			set { _propertyWhiteChannel.Value = value; }
		}
		public string WhiteFormula
		{
			get { return (string)_propertyWhiteFormula.Value; }
			set { _propertyWhiteFormula.Value = value; }
		}
		public float WhiteOffset
		{
			// The setter stores a float, and the getter unboxes it with the same exact-type rule.
			get { return (float)_propertyWhiteOffset.Value; }
			set { _propertyWhiteOffset.Value = value; }
		}

		public RuntimeContentObject GetRuntimeContentObject()
		{
			// Returns the wrapped 3D effect object itself.
			return _runtimeContentObject;
		}
	}
}
