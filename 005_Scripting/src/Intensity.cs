/*
 * Wraps five intensity effect content objects in typed classes: a single-value effect, a
 * start/stop effect, a noise effect, a wipe and a function-based effect. Each constructor finds
 * every named property on the given RuntimeContentObject once and caches the handle. Getters cast
 * the handle's Value to the declared type, and setters write back through the same handle, so the
 * wrapped object holds all state. Intensities are typed as HdrIntensity and the numeric settings
 * as double, so stored values must already have those exact types for the casts to succeed.
 */
using Torverex.Content.Model;
using Torverex.Content.Model.IntensityEffects.Effects;
using Torverex.Scripting.Compatibility;

namespace Scripting
{
	//
	// Class representing a 'Solid1DIntensityEffect' runtime content object.
	//
	public class Solid1DIntensityEffect
		: ISolid1DIntensityEffect, IRuntimeContentObject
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
		/// This is the single intensity setting of the solid effect.
		/// </summary>
		private readonly RuntimeProperty _propertyValue;

		//
		// Constructor.
		//
		public Solid1DIntensityEffect(RuntimeContentObject runtimeContentObject)
		{
			_runtimeContentObject = runtimeContentObject;

			_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
			_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
			// This property is looked up under the plain name "Value". The handle's own Value
			// member is a different thing: it holds the actual setting.
			_propertyValue = _runtimeContentObject.FindPropertyByIdentifier("Value");
		}

		public RuntimeContentObject RuntimeContentObject
		{
			get { return _runtimeContentObject; }
		}

		//
		// 'Solid1DIntensityEffect' specific properties.
		//

		public string Identifier
		{
			get { return (string)_propertyIdentifier.Value; }
		}
		public string DisplayName
		{
			get { return (string)_propertyDisplayName.Value; }
		}
		public HdrIntensity Value
		{
			// The stored object must be an HdrIntensity, or the cast throws InvalidCastException.
			get { return ((HdrIntensity)(_propertyValue.Value)); }
			set { _propertyValue.Value = value; }
		}

		public RuntimeContentObject GetRuntimeContentObject()
		{
			return _runtimeContentObject;
		}
	}

	// ---

	//
	// Class representing a 'FadeIntensity1DEffect' runtime content object.
	//
	public class FadeIntensity1DEffect
		: IFadeIntensity1DEffect, IRuntimeContentObject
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
		/// Two handles are kept, one for each end of the fade. They are read and written
		/// independently, so neither setter checks the other value.
		/// </summary>
		private readonly RuntimeProperty _propertyStartIntensity;
		private readonly RuntimeProperty _propertyStopIntensity;

		//
		// Constructor.
		//
		public FadeIntensity1DEffect(RuntimeContentObject runtimeContentObject)
		{
			_runtimeContentObject = runtimeContentObject;

			_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
			_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
			// The stop value is found under "StopIntensity", the name used on the content object.
			_propertyStartIntensity = _runtimeContentObject.FindPropertyByIdentifier("StartIntensity");
			_propertyStopIntensity = _runtimeContentObject.FindPropertyByIdentifier("StopIntensity");
		}

		public RuntimeContentObject RuntimeContentObject
		{
			get { return _runtimeContentObject; }
		}

		//
		// 'FadeIntensity1DEffect' specific properties.
		//

		public string Identifier
		{
			get { return (string)_propertyIdentifier.Value; }
		}
		public string DisplayName
		{
			get { return (string)_propertyDisplayName.Value; }
		}
		public HdrIntensity StartIntensity
		{
			// Reads the start intensity through its cached handle. The setter writes it back the
			// same way.
			get { return ((HdrIntensity)(_propertyStartIntensity.Value)); }
			set { _propertyStartIntensity.Value = value; }
		}
		public HdrIntensity StopIntensity
		{
			get { return ((HdrIntensity)(_propertyStopIntensity.Value)); }
			set { _propertyStopIntensity.Value = value; }
		}

		public RuntimeContentObject GetRuntimeContentObject()
		{
			return _runtimeContentObject;
		}
	}

	// ---

	//
	// Class representing a 'WhiteNoise1DEffect' runtime content object.
	//
	public class WhiteNoise1DEffect
		: IWhiteNoiseEffect1D, IRuntimeContentObject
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
		/// The noise effect exposes only its name properties, so it has no settable members.
		/// </summary>
		private readonly RuntimeProperty _propertyDisplayName;

		//
		// Constructor.
		//
		public WhiteNoise1DEffect(RuntimeContentObject runtimeContentObject)
		{
			_runtimeContentObject = runtimeContentObject;

			_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
			// Only two lookups are made, because this wrapper has no effect-specific settings to
			// read.
			_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
		}

		public RuntimeContentObject RuntimeContentObject
		{
			get { return _runtimeContentObject; }
		}

		//
		// 'WhiteNoise1DEffect' specific properties.
		//

		public string Identifier
		{
			// This is a read-only identifier, cast from the stored object like in every other
			// wrapper.
			get { return (string)_propertyIdentifier.Value; }
		}
		public string DisplayName
		{
			get { return (string)_propertyDisplayName.Value; }
		}

		public RuntimeContentObject GetRuntimeContentObject()
		{
			// Returns the wrapped noise effect object itself.
			return _runtimeContentObject;
		}
	}

	// ---

	//
	// Class representing a 'IntensityWipeEffect' runtime content object.
	//
	public class IntensityWipeEffect
		: IIntensityWipeEffect, IRuntimeContentObject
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
		/// The wipe's out and in intensities are separate handles, each of type HdrIntensity.
		/// </summary>
		private readonly RuntimeProperty _propertyOutIntensity;
		private readonly RuntimeProperty _propertyInIntensity;
		/// <summary>
		/// The soft edge width is a plain double, not an intensity.
		/// </summary>
		private readonly RuntimeProperty _propertySoftEdgeWidth;

		//
		// Constructor.
		//
		public IntensityWipeEffect(RuntimeContentObject runtimeContentObject)
		{
			_runtimeContentObject = runtimeContentObject;

			_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
			_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
			_propertyOutIntensity = _runtimeContentObject.FindPropertyByIdentifier("OutIntensity");
			_propertyInIntensity = _runtimeContentObject.FindPropertyByIdentifier("InIntensity");
			// Five names are looked up in total. A wrong name here affects only the member that
			// uses that handle.
			_propertySoftEdgeWidth = _runtimeContentObject.FindPropertyByIdentifier("SoftEdgeWidth");
		}

		public RuntimeContentObject RuntimeContentObject
		{
			get { return _runtimeContentObject; }
		}

		//
		// 'IntensityWipeEffect' specific properties.
		//

		public string Identifier
		{
			get { return (string)_propertyIdentifier.Value; }
		}
		public string DisplayName
		{
			get { return (string)_propertyDisplayName.Value; }
		}
		public HdrIntensity OutIntensity
		{
			get { return ((HdrIntensity)(_propertyOutIntensity.Value)); }
			set { _propertyOutIntensity.Value = value; }
		}
		public HdrIntensity InIntensity
		{
			get { return ((HdrIntensity)(_propertyInIntensity.Value)); }
			set { _propertyInIntensity.Value = value; }
		}
		public double SoftEdgeWidth
		{
			// This cast unboxes, so the stored value must be a boxed double. A boxed float such as
			// 0.25f throws InvalidCastException. Values written through the setter are boxed as
			// double and read back correctly.
			get { return (double)_propertySoftEdgeWidth.Value; }
			set { _propertySoftEdgeWidth.Value = value; }
		}

		public RuntimeContentObject GetRuntimeContentObject()
		{
			// Returns the wrapped wipe object itself.
			return _runtimeContentObject;
		}
	}

	// ---

	//
	// Class representing a 'IntensityFunctionEffect' runtime content object.
	//
	public class IntensityFunctionEffect
		: ITrigonometricIntensityEffect, IRuntimeContentObject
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
		/// There are six setting handles: one for the function kind and five doubles.
		/// </summary>
		private readonly RuntimeProperty _propertyFunction;
		private readonly RuntimeProperty _propertyAmplitude;
		private readonly RuntimeProperty _propertyOffset;
		private readonly RuntimeProperty _propertyFrequency;
		private readonly RuntimeProperty _propertyPhase;
		private readonly RuntimeProperty _propertySpeed;

		//
		// Constructor.
		//
		public IntensityFunctionEffect(RuntimeContentObject runtimeContentObject)
		{
			_runtimeContentObject = runtimeContentObject;

			_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
			_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
			// Each name must match a property on the content object exactly. For example, "Speed"
			// feeds the Speed member and nothing else.
			_propertyFunction = _runtimeContentObject.FindPropertyByIdentifier("Function");
			_propertyAmplitude = _runtimeContentObject.FindPropertyByIdentifier("Amplitude");
			_propertyOffset = _runtimeContentObject.FindPropertyByIdentifier("Offset");
			_propertyFrequency = _runtimeContentObject.FindPropertyByIdentifier("Frequency");
			_propertyPhase = _runtimeContentObject.FindPropertyByIdentifier("Phase");
			_propertySpeed = _runtimeContentObject.FindPropertyByIdentifier("Speed");
		}

		public RuntimeContentObject RuntimeContentObject
		{
			get { return _runtimeContentObject; }
		}

		//
		// 'IntensityFunctionEffect' specific properties.
		//

		public string Identifier
		{
			get { return (string)_propertyIdentifier.Value; }
		}
		public string DisplayName
		{
			get { return (string)_propertyDisplayName.Value; }
		}
		public MathEffectFunctionKind Function
		{
			// The stored object must be a MathEffectFunctionKind, or the explicit cast throws
			// InvalidCastException.
			get { return ((MathEffectFunctionKind)(_propertyFunction.Value)); }
			set { _propertyFunction.Value = value; }
		}
		public double Amplitude
		{
			// Amplitude, Offset, Frequency, Phase and Speed all unbox as double. Each one needs an
			// exact boxed double, and a null Value throws NullReferenceException.
			get { return (double)_propertyAmplitude.Value; }
			set { _propertyAmplitude.Value = value; }
		}
		public double Offset
		{
			get { return (double)_propertyOffset.Value; }
			set { _propertyOffset.Value = value; }
		}
		public double Frequency
		{
			// The setter stores the double unchanged. This class does no range checks, so zero or
			// negative values are passed through as given.
			get { return (double)_propertyFrequency.Value; }
			set { _propertyFrequency.Value = value; }
		}
		public double Phase
		{
			get { return (double)_propertyPhase.Value; }
			set { _propertyPhase.Value = value; }
		}
		public double Speed
		{
			get { return (double)_propertySpeed.Value; }
			set { _propertySpeed.Value = value; }
		}

		public RuntimeContentObject GetRuntimeContentObject()
		{
			// Returns the wrapped function effect object itself.
			return _runtimeContentObject;
		}
	}
}
