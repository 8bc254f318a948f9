/*
 * Wraps untyped runtime content objects in typed views, with one class per effect kind. Each
 * constructor receives the runtime object, looks up the needed property handles by identifier
 * once, and keeps them in readonly fields. Each typed property then reads by casting the handle's
 * Value and writes by assigning to it, so all state lives in the wrapped object rather than in the
 * wrapper. Nested effect references (Effect, BlendMode, ColorizedEffect, RgbwEffect) are exposed
 * as plain RuntimeContentObject values, which can in turn be wrapped by the class that matches
 * them. Identifier and DisplayName are read-only in every class here.
 */
using Torverex.Content.Model;
using System.Linq.Expressions;
using Torverex.Scripting;
using Torverex.Scripting.Compatibility;
using log4net;

namespace Scripting
{
  /// <summary>
  /// Typed view over a runtime object carrying a nested Effect, a BlendMode object and a float
  /// Opacity. It holds no values of its own; every get and set goes through the property handles
  /// captured in the constructor.
  /// </summary>
  public class Blended2DRGBWEffect : IBlended2DRGBWEffect {

		#region Implementation of IRuntimeContentObject
		/// <summary>
		/// The single source of every property handle below, and the reference handed back by
		/// RuntimeContentObject and GetRuntimeContentObject. Being readonly, it keeps the wrapper
		/// bound to one runtime object for its whole life.
		/// </summary>
		private readonly RuntimeContentObject _runtimeContentObject;

		/// <summary>
		/// Handles are resolved once, at construction, so later reads and writes skip the lookup
		/// and always target whatever handle was found then.
		/// </summary>
		private readonly RuntimeProperty _propertyIdentifier;
		private readonly RuntimeProperty _propertyDisplayName;
		
		private readonly RuntimeProperty _propertyEffect;
		private readonly RuntimeProperty _propertyBlendMode;
		private readonly RuntimeProperty _propertyOpacity;
		
		/// <summary>
		/// The field must be assigned before the lookups because they go through it. If a null
		/// object is passed, the first lookup throws NullReferenceException and no wrapper is
		/// created.
		/// </summary>
		public Blended2DRGBWEffect(RuntimeContentObject runtimeContentObject)
		{
			_runtimeContentObject = runtimeContentObject;

			// Each string here must match the identifier the runtime object uses for that
			// property, since this class has no other mapping. If a lookup ever yields null, the
			// failure only surfaces later, as a NullReferenceException on first access to that
			// property.
			_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
			_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");

			
			_propertyEffect = _runtimeContentObject.FindPropertyByIdentifier("Effect");
			_propertyBlendMode = _runtimeContentObject.FindPropertyByIdentifier("BlendMode");
			_propertyOpacity = _runtimeContentObject.FindPropertyByIdentifier("Opacity");
		}

		/// <summary>
		/// Returns the same reference as GetRuntimeContentObject, so callers can use either one
		/// interchangeably.
		/// </summary>
		public RuntimeContentObject RuntimeContentObject
		{
			get { return _runtimeContentObject; }
		}
		#endregion

		#region Implementation of ITransformEffect

		/// <summary>
		/// There is no setter, so this wrapper cannot change the identifier; any change must go
		/// through the runtime object itself.
		/// </summary>
		public string Identifier
		{
			// The cast on a reference type passes a null Value through as null, but a Value of any
			// non-string type throws InvalidCastException.
			get { return (string) _propertyIdentifier.Value; }
		}

		public string DisplayName
		{
			get { return (string) _propertyDisplayName.Value; }
		}
		#endregion

		/// <summary>
		/// A nested content object returned without wrapping; the caller picks the typed view that
		/// fits it. The cast throws if Value holds anything else that is not null.
		/// </summary>
		public RuntimeContentObject Effect
		{
			get { return (RuntimeContentObject)_propertyEffect.Value; }
			set { _propertyEffect.Value=value; }
		}
		/// <summary>
		/// Stored as a content object rather than an enum, so the blend mode is itself read through
		/// the runtime model and not through a C# value type.
		/// </summary>
		public RuntimeContentObject BlendMode
		{
			get { return (RuntimeContentObject)_propertyBlendMode.Value; }
			set { _propertyBlendMode.Value=value; }
		}
		/// <summary>
		/// Value is boxed, so the unboxing cast needs a boxed float exactly: a stored 0.5f reads
		/// back as 0.5, a boxed double 0.5 throws InvalidCastException, and a null Value throws
		/// NullReferenceException.
		/// </summary>
		public float Opacity
		{
			get { return (float)_propertyOpacity.Value; }
			// The float is boxed on assignment, so a value written here always reads back through
			// the getter's unboxing cast.
			set { _propertyOpacity.Value=value; }
		}

	   /// <summary>
	   /// Method form of the RuntimeContentObject property, returning the identical reference.
	   /// </summary>
	   public RuntimeContentObject GetRuntimeContentObject()
	   {
		   return _runtimeContentObject;
	   }
  }

  /// <summary>
  /// Same layout and property identifiers as the 2D variant, kept as a separate class because it
  /// implements a different interface.
  /// </summary>
  public class Blended3DRGBWEffect : IBlended3DRGBWEffect {

		#region Implementation of IRuntimeContentObject
		private readonly RuntimeContentObject _runtimeContentObject;

		private readonly RuntimeProperty _propertyIdentifier;
		private readonly RuntimeProperty _propertyDisplayName;
		
		private readonly RuntimeProperty _propertyEffect;
		private readonly RuntimeProperty _propertyBlendMode;
		private readonly RuntimeProperty _propertyOpacity;
		
		/// <summary>
		/// Looks up the same five identifiers as the 2D constructor. A runtime object built for
		/// either variant therefore works here only if it defines all five.
		/// </summary>
		public Blended3DRGBWEffect(RuntimeContentObject runtimeContentObject)
		{
			_runtimeContentObject = runtimeContentObject;

			_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
			_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");

			
			_propertyEffect = _runtimeContentObject.FindPropertyByIdentifier("Effect");
			_propertyBlendMode = _runtimeContentObject.FindPropertyByIdentifier("BlendMode");
			_propertyOpacity = _runtimeContentObject.FindPropertyByIdentifier("Opacity");
		}

		public RuntimeContentObject RuntimeContentObject
		{
			get { return _runtimeContentObject; }
		}
		#endregion

		#region Implementation of ITransformEffect

		public string Identifier
		{
			get { return (string) _propertyIdentifier.Value; }
		}

		public string DisplayName
		{
			get { return (string) _propertyDisplayName.Value; }
		}
		#endregion

		public RuntimeContentObject Effect
		{
			get { return (RuntimeContentObject)_propertyEffect.Value; }
			// Assigning replaces the nested reference held in the runtime object. The previously
			// referenced object is not touched by this wrapper.
			set { _propertyEffect.Value=value; }
		}
		public RuntimeContentObject BlendMode
		{
			get { return (RuntimeContentObject)_propertyBlendMode.Value; }
			set { _propertyBlendMode.Value=value; }
		}
		public float Opacity
		{
			// The same unboxing rule applies as in the 2D class: only a boxed float read succeeds,
			// so code that writes Opacity directly through the runtime object must store a float,
			// not a double or an int.
			get { return (float)_propertyOpacity.Value; }
			set { _propertyOpacity.Value=value; }
		}

	   public RuntimeContentObject GetRuntimeContentObject()
	   {
		   return _runtimeContentObject;
	   }
  }
  /// <summary>
  /// Typed view pairing a Channel selector with a nested Effect. It looks up only four properties,
  /// with no blend mode or opacity.
  /// </summary>
  public class RGBAChannel1DEffect : IRGBAChannel1DEffect {

		#region Implementation of IRuntimeContentObject
		private readonly RuntimeContentObject _runtimeContentObject;

		private readonly RuntimeProperty _propertyIdentifier;
		private readonly RuntimeProperty _propertyDisplayName;
		
		/// <summary>
		/// Resolved before the Effect handle, but the order of these two lookups has no effect on
		/// the result because neither depends on the other.
		/// </summary>
		private readonly RuntimeProperty _propertyChannel;
		private readonly RuntimeProperty _propertyEffect;
		
		public RGBAChannel1DEffect(RuntimeContentObject runtimeContentObject)
		{
			_runtimeContentObject = runtimeContentObject;

			_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
			_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");

			
			_propertyChannel = _runtimeContentObject.FindPropertyByIdentifier("Channel");
			_propertyEffect = _runtimeContentObject.FindPropertyByIdentifier("Effect");
		}

		public RuntimeContentObject RuntimeContentObject
		{
			get { return _runtimeContentObject; }
		}
		#endregion

		#region Implementation of ITransformEffect

		public string Identifier
		{
			get { return (string) _propertyIdentifier.Value; }
		}

		public string DisplayName
		{
			get { return (string) _propertyDisplayName.Value; }
		}
		#endregion

		/// <summary>
		/// Reads Value as the RgbaChannel enum by unboxing. A null Value throws
		/// NullReferenceException, and a boxed value of an unrelated type throws
		/// InvalidCastException.
		/// </summary>
		public RgbaChannel Channel
		{
			get { return (RgbaChannel)_propertyChannel.Value; }
			// The enum is boxed on write, so the getter can unbox it back to the same channel.
			set { _propertyChannel.Value=value; }
		}
		public RuntimeContentObject Effect
		{
			get { return (RuntimeContentObject)_propertyEffect.Value; }
			set { _propertyEffect.Value=value; }
		}

	   public RuntimeContentObject GetRuntimeContentObject()
	   {
		   return _runtimeContentObject;
	   }
  }

  /// <summary>
  /// Same shape and identifiers as the 1D channel class, differing only in the interface it
  /// implements.
  /// </summary>
  public class RGBAChannel2DEffect : IRGBAChannel2DEffect {

		#region Implementation of IRuntimeContentObject
		private readonly RuntimeContentObject _runtimeContentObject;

		private readonly RuntimeProperty _propertyIdentifier;
		private readonly RuntimeProperty _propertyDisplayName;
		
		private readonly RuntimeProperty _propertyChannel;
		private readonly RuntimeProperty _propertyEffect;
		
		/// <summary>
		/// Binds the Identifier, DisplayName, Channel and Effect handles. Any runtime object passed
		/// in is expected to define all four.
		/// </summary>
		public RGBAChannel2DEffect(RuntimeContentObject runtimeContentObject)
		{
			_runtimeContentObject = runtimeContentObject;

			_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
			_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");

			
			_propertyChannel = _runtimeContentObject.FindPropertyByIdentifier("Channel");
			_propertyEffect = _runtimeContentObject.FindPropertyByIdentifier("Effect");
		}

		public RuntimeContentObject RuntimeContentObject
		{
			get { return _runtimeContentObject; }
		}
		#endregion

		#region Implementation of ITransformEffect

		public string Identifier
		{
			get { return (string) _propertyIdentifier.Value; }
		}

		public string DisplayName
		{
			get { return (string) _propertyDisplayName.Value; }
		}
		#endregion

		public RgbaChannel Channel
		{
			// Same unboxing rule as the 1D channel getter: Value must hold a boxed RgbaChannel or
			// it fails at the cast.
			get { return (RgbaChannel)_propertyChannel.Value; }
			set { _propertyChannel.Value=value; }
		}
		public RuntimeContentObject Effect
		{
			get { return (RuntimeContentObject)_propertyEffect.Value; }
			set { _propertyEffect.Value=value; }
		}

	   public RuntimeContentObject GetRuntimeContentObject()
	   {
		   return _runtimeContentObject;
	   }
  }

  /// <summary>
  /// Third channel-selecting variant with identical members. Only its interface sets it apart from
  /// the 1D and 2D forms.
  /// </summary>
  public class RGBAChannel3DEffect : IRGBAChannel3DEffect {

		#region Implementation of IRuntimeContentObject
		private readonly RuntimeContentObject _runtimeContentObject;

		private readonly RuntimeProperty _propertyIdentifier;
		private readonly RuntimeProperty _propertyDisplayName;
		
		private readonly RuntimeProperty _propertyChannel;
		private readonly RuntimeProperty _propertyEffect;
		
		/// <summary>
		/// Same four lookups as the other RGBA channel constructors, so one runtime object layout
		/// serves all three.
		/// </summary>
		public RGBAChannel3DEffect(RuntimeContentObject runtimeContentObject)
		{
			_runtimeContentObject = runtimeContentObject;

			_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
			_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");

			
			_propertyChannel = _runtimeContentObject.FindPropertyByIdentifier("Channel");
			_propertyEffect = _runtimeContentObject.FindPropertyByIdentifier("Effect");
		}

		public RuntimeContentObject RuntimeContentObject
		{
			get { return _runtimeContentObject; }
		}
		#endregion

		#region Implementation of ITransformEffect

		public string Identifier
		{
			get { return (string) _propertyIdentifier.Value; }
		}

		public string DisplayName
		{
			get { return (string) _propertyDisplayName.Value; }
		}
		#endregion

		public RgbaChannel Channel
		{
			get { return (RgbaChannel)_propertyChannel.Value; }
			set { _propertyChannel.Value=value; }
		}
		public RuntimeContentObject Effect
		{
			// Returns the nested effect as a raw content object. Unlike Channel, a null Value here
			// reads back as null instead of throwing, because the cast is to a reference type.
			get { return (RuntimeContentObject)_propertyEffect.Value; }
			set { _propertyEffect.Value=value; }
		}

	   public RuntimeContentObject GetRuntimeContentObject()
	   {
		   return _runtimeContentObject;
	   }
  }

  /// <summary>
  /// Typed view combining a Gradient with a nested ColorizedEffect. Unlike the channel and blend
  /// classes, its nested property is named ColorizedEffect, not Effect.
  /// </summary>
  public class Colorized1DEffect : IColorized1DIntensityEffect {

		#region Implementation of IRuntimeContentObject
		private readonly RuntimeContentObject _runtimeContentObject;

		private readonly RuntimeProperty _propertyIdentifier;
		private readonly RuntimeProperty _propertyDisplayName;
		
		/// <summary>
		/// Resolved by the identifier "Gradient". The field is the only link to that value, since
		/// the wrapper copies nothing at construction.
		/// </summary>
		private readonly RuntimeProperty _propertyGradient;
		private readonly RuntimeProperty _propertyColorizedEffect;
		
		public Colorized1DEffect(RuntimeContentObject runtimeContentObject)
		{
			_runtimeContentObject = runtimeContentObject;

			_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
			_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");

			
			_propertyGradient = _runtimeContentObject.FindPropertyByIdentifier("Gradient");
			// The identifier is "ColorizedEffect", so a runtime object that names its nested
			// effect "Effect" does not match this lookup.
			_propertyColorizedEffect = _runtimeContentObject.FindPropertyByIdentifier("ColorizedEffect");
		}

		public RuntimeContentObject RuntimeContentObject
		{
			get { return _runtimeContentObject; }
		}
		#endregion

		#region Implementation of IRenderEffect

		public string Identifier
		{
			get { return (string) _propertyIdentifier.Value; }
		}

		public string DisplayName
		{
			get { return (string) _propertyDisplayName.Value; }
		}
		#endregion

		/// <summary>
		/// The cast requires Value to hold a ProPhotoGradient. Any other type throws
		/// InvalidCastException.
		/// </summary>
		public ProPhotoGradient Gradient
		{
			get { return (ProPhotoGradient)_propertyGradient.Value; }
			// Writes the gradient into the runtime object. Every later read through this or
			// another handle to the same property observes it.
			set { _propertyGradient.Value=value; }
		}
		/// <summary>
		/// Raw nested content object. The caller wraps it in whichever typed view matches its kind.
		/// </summary>
		public RuntimeContentObject ColorizedEffect
		{
			get { return (RuntimeContentObject)_propertyColorizedEffect.Value; }
			set { _propertyColorizedEffect.Value=value; }
		}

	   public RuntimeContentObject GetRuntimeContentObject()
	   {
		   return _runtimeContentObject;
	   }
  }

  /// <summary>
  /// Same members and identifiers as the 1D colorized class, differing only in the implemented
  /// interface.
  /// </summary>
  public class Colorized2DEffect : IColorized2DIntensityEffect {

		#region Implementation of IRuntimeContentObject
		private readonly RuntimeContentObject _runtimeContentObject;

		private readonly RuntimeProperty _propertyIdentifier;
		private readonly RuntimeProperty _propertyDisplayName;
		
		private readonly RuntimeProperty _propertyGradient;
		private readonly RuntimeProperty _propertyColorizedEffect;
		
		public Colorized2DEffect(RuntimeContentObject runtimeContentObject)
		{
			_runtimeContentObject = runtimeContentObject;

			_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
			_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");

			
			_propertyGradient = _runtimeContentObject.FindPropertyByIdentifier("Gradient");
			// Uses the same "ColorizedEffect" identifier as the 1D variant, so both can bind to
			// runtime objects of the same layout.
			_propertyColorizedEffect = _runtimeContentObject.FindPropertyByIdentifier("ColorizedEffect");
		}

		public RuntimeContentObject RuntimeContentObject
		{
			get { return _runtimeContentObject; }
		}
		#endregion

		#region Implementation of IRenderEffect

		public string Identifier
		{
			get { return (string) _propertyIdentifier.Value; }
		}

		public string DisplayName
		{
			get { return (string) _propertyDisplayName.Value; }
		}
		#endregion

		public ProPhotoGradient Gradient
		{
			get { return (ProPhotoGradient)_propertyGradient.Value; }
			set { _propertyGradient.Value=value; }
		}
		public RuntimeContentObject ColorizedEffect
		{
			get { return (RuntimeContentObject)_propertyColorizedEffect.Value; }
			set { _propertyColorizedEffect.Value=value; }
		}

	   public RuntimeContentObject GetRuntimeContentObject()
	   {
		   return _runtimeContentObject;
	   }
  }

  /// <summary>
  /// Third colorized variant, with identical lookups and accessors.
  /// </summary>
  public class Colorized3DEffect : IColorized3DIntensityEffect {

		#region Implementation of IRuntimeContentObject
		private readonly RuntimeContentObject _runtimeContentObject;

		private readonly RuntimeProperty _propertyIdentifier;
		private readonly RuntimeProperty _propertyDisplayName;
		
		private readonly RuntimeProperty _propertyGradient;
		private readonly RuntimeProperty _propertyColorizedEffect;
		
		public Colorized3DEffect(RuntimeContentObject runtimeContentObject)
		{
			_runtimeContentObject = runtimeContentObject;

			_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
			_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");

			
			_propertyGradient = _runtimeContentObject.FindPropertyByIdentifier("Gradient");
			// As in the other colorized constructors, the nested effect is looked up once.
			// Replacing it later through the setter changes the value, not the handle.
			_propertyColorizedEffect = _runtimeContentObject.FindPropertyByIdentifier("ColorizedEffect");
		}

		public RuntimeContentObject RuntimeContentObject
		{
			get { return _runtimeContentObject; }
		}
		#endregion

		#region Implementation of IRenderEffect

		public string Identifier
		{
			get { return (string) _propertyIdentifier.Value; }
		}

		public string DisplayName
		{
			get { return (string) _propertyDisplayName.Value; }
		}
		#endregion

		public ProPhotoGradient Gradient
		{
			get { return (ProPhotoGradient)_propertyGradient.Value; }
			set { _propertyGradient.Value=value; }
		}
		public RuntimeContentObject ColorizedEffect
		{
			get { return (RuntimeContentObject)_propertyColorizedEffect.Value; }
			set { _propertyColorizedEffect.Value=value; }
		}

	   public RuntimeContentObject GetRuntimeContentObject()
	   {
		   return _runtimeContentObject;
	   }
  }

  /// <summary>
  /// Typed view pairing an RgbwaChannel selector with a nested Effect, structured like the RGBA
  /// channel classes but with a different channel enum.
  /// </summary>
  public class RGBWAChannel1DEffect : IRGBWAChannel1DEffect {

		#region Implementation of IRuntimeContentObject
		private readonly RuntimeContentObject _runtimeContentObject;

		private readonly RuntimeProperty _propertyIdentifier;
		private readonly RuntimeProperty _propertyDisplayName;
		
		private readonly RuntimeProperty _propertyChannel;
		private readonly RuntimeProperty _propertyEffect;
		
		public RGBWAChannel1DEffect(RuntimeContentObject runtimeContentObject)
		{
			_runtimeContentObject = runtimeContentObject;

			_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
			_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");

			
			// Uses the same "Channel" identifier as the RGBA classes. The difference lies only in
			// the enum type the getter unboxes to.
			_propertyChannel = _runtimeContentObject.FindPropertyByIdentifier("Channel");
			_propertyEffect = _runtimeContentObject.FindPropertyByIdentifier("Effect");
		}

		public RuntimeContentObject RuntimeContentObject
		{
			get { return _runtimeContentObject; }
		}
		#endregion

		#region Implementation of ITransformEffect

		public string Identifier
		{
			get { return (string) _propertyIdentifier.Value; }
		}

		public string DisplayName
		{
			get { return (string) _propertyDisplayName.Value; }
		}
		#endregion

		/// <summary>
		/// Unboxes Value to RgbwaChannel. A null Value throws NullReferenceException rather than
		/// returning a default channel.
		/// </summary>
		public RgbwaChannel Channel
		{
			get { return (RgbwaChannel)_propertyChannel.Value; }
			set { _propertyChannel.Value=value; }
		}
		public RuntimeContentObject Effect
		{
			get { return (RuntimeContentObject)_propertyEffect.Value; }
			set { _propertyEffect.Value=value; }
		}

	   public RuntimeContentObject GetRuntimeContentObject()
	   {
		   return _runtimeContentObject;
	   }
  }

  /// <summary>
  /// Second RGBWA channel variant, with the same lookups and accessors as the 1D form.
  /// </summary>
  public class RGBWAChannel2DEffect : IRGBWAChannel2DEffect {

		#region Implementation of IRuntimeContentObject
		private readonly RuntimeContentObject _runtimeContentObject;

		private readonly RuntimeProperty _propertyIdentifier;
		private readonly RuntimeProperty _propertyDisplayName;
		
		private readonly RuntimeProperty _propertyChannel;
		private readonly RuntimeProperty _propertyEffect;
		
		public RGBWAChannel2DEffect(RuntimeContentObject runtimeContentObject)
		{
			_runtimeContentObject = runtimeContentObject;

			_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
			_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");

			
			_propertyChannel = _runtimeContentObject.FindPropertyByIdentifier("Channel");
			_propertyEffect = _runtimeContentObject.FindPropertyByIdentifier("Effect");
		}

		public RuntimeContentObject RuntimeContentObject
		{
			get { return _runtimeContentObject; }
		}
		#endregion

		#region Implementation of ITransformEffect

		public string Identifier
		{
			get { return (string) _propertyIdentifier.Value; }
		}

		public string DisplayName
		{
			get { return (string) _propertyDisplayName.Value; }
		}
		#endregion

		public RgbwaChannel Channel
		{
			get { return (RgbwaChannel)_propertyChannel.Value; }
			// Boxes the enum into the runtime object, and the getter unboxes it back to the same
			// channel.
			set { _propertyChannel.Value=value; }
		}
		public RuntimeContentObject Effect
		{
			get { return (RuntimeContentObject)_propertyEffect.Value; }
			set { _propertyEffect.Value=value; }
		}

	   public RuntimeContentObject GetRuntimeContentObject()
	   {
		   return _runtimeContentObject;
	   }
  }

  /// <summary>
  /// Third RGBWA channel variant, identical in shape to the other two.
  /// </summary>
  public class RGBWAChannel3DEffect : IRGBWAChannel3DEffect {

		#region Implementation of IRuntimeContentObject
		private readonly RuntimeContentObject _runtimeContentObject;

		private readonly RuntimeProperty _propertyIdentifier;
		private readonly RuntimeProperty _propertyDisplayName;
		
		private readonly RuntimeProperty _propertyChannel;
		private readonly RuntimeProperty _propertyEffect;
		
		public RGBWAChannel3DEffect(RuntimeContentObject runtimeContentObject)
		{
			_runtimeContentObject = runtimeContentObject;

			_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
			_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");

			
			_propertyChannel = _runtimeContentObject.FindPropertyByIdentifier("Channel");
			// The Effect handle is bound once here. Every later read of Effect goes through this
			// same handle.
			_propertyEffect = _runtimeContentObject.FindPropertyByIdentifier("Effect");
		}

		public RuntimeContentObject RuntimeContentObject
		{
			get { return _runtimeContentObject; }
		}
		#endregion

		#region Implementation of ITransformEffect

		public string Identifier
		{
			get { return (string) _propertyIdentifier.Value; }
		}

		public string DisplayName
		{
			get { return (string) _propertyDisplayName.Value; }
		}
		#endregion

		public RgbwaChannel Channel
		{
			get { return (RgbwaChannel)_propertyChannel.Value; }
			set { _propertyChannel.Value=value; }
		}
		public RuntimeContentObject Effect
		{
			get { return (RuntimeContentObject)_propertyEffect.Value; }
			set { _propertyEffect.Value=value; }
		}

	   public RuntimeContentObject GetRuntimeContentObject()
	   {
		   return _runtimeContentObject;
	   }
  }

  /// <summary>
  /// Typed view with a single payload property, the nested Effect, alongside the identifier and
  /// display name.
  /// </summary>
  public class DecolorizeRGBW1DEffect : IDecolorizeRGBW1DEffect {

		#region Implementation of IRuntimeContentObject
		private readonly RuntimeContentObject _runtimeContentObject;

		private readonly RuntimeProperty _propertyIdentifier;
		private readonly RuntimeProperty _propertyDisplayName;
		
		/// <summary>
		/// The only property beyond Identifier and DisplayName, so the constructor performs three
		/// lookups in total.
		/// </summary>
		private readonly RuntimeProperty _propertyEffect;

		public DecolorizeRGBW1DEffect(RuntimeContentObject runtimeContentObject)
		{
			_runtimeContentObject = runtimeContentObject;

			_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
			_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");

			
			_propertyEffect = _runtimeContentObject.FindPropertyByIdentifier("Effect");
		}

		public RuntimeContentObject RuntimeContentObject
		{
			get { return _runtimeContentObject; }
		}
		#endregion

		#region Implementation of IRenderEffect

		public string Identifier
		{
			get { return (string) _propertyIdentifier.Value; }
		}

		public string DisplayName
		{
			get { return (string) _propertyDisplayName.Value; }
		}
		#endregion

		/// <summary>
		/// Get returns the nested object uncast beyond RuntimeContentObject; set replaces it in the
		/// runtime object.
		/// </summary>
		public RuntimeContentObject Effect
		{
			get { return (RuntimeContentObject)_propertyEffect.Value; }
			set { _propertyEffect.Value=value; }
		}

	   public RuntimeContentObject GetRuntimeContentObject()
	   {
		   return _runtimeContentObject;
	   }
  }

  /// <summary>
  /// Same single-payload layout as the 1D decolorize class, separated only by its interface.
  /// </summary>
  public class DecolorizeRGBW2DEffect : IDecolorizeRGBW2DEffect {

		#region Implementation of IRuntimeContentObject
		private readonly RuntimeContentObject _runtimeContentObject;

		private readonly RuntimeProperty _propertyIdentifier;
		private readonly RuntimeProperty _propertyDisplayName;
		
		private readonly RuntimeProperty _propertyEffect;

		public DecolorizeRGBW2DEffect(RuntimeContentObject runtimeContentObject)
		{
			_runtimeContentObject = runtimeContentObject;

			_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
			_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");

			
			// Looks up "Effect" just as the 1D variant does, so both bind to the same runtime
			// object layout.
			_propertyEffect = _runtimeContentObject.FindPropertyByIdentifier("Effect");
		}

		public RuntimeContentObject RuntimeContentObject
		{
			get { return _runtimeContentObject; }
		}
		#endregion

		#region Implementation of IRenderEffect

		public string Identifier
		{
			get { return (string) _propertyIdentifier.Value; }
		}

		public string DisplayName
		{
			get { return (string) _propertyDisplayName.Value; }
		}
		#endregion

		public RuntimeContentObject Effect
		{
			get { return (RuntimeContentObject)_propertyEffect.Value; }
			set { _propertyEffect.Value=value; }
		}

	   public RuntimeContentObject GetRuntimeContentObject()
	   {
		   return _runtimeContentObject;
	   }
  }

  /// <summary>
  /// Third decolorize variant, with the same three lookups and one settable property.
  /// </summary>
  public class DecolorizeRGBW3DEffect : IDecolorizeRGBW3DEffect {

		#region Implementation of IRuntimeContentObject
		private readonly RuntimeContentObject _runtimeContentObject;

		private readonly RuntimeProperty _propertyIdentifier;
		private readonly RuntimeProperty _propertyDisplayName;
		
		private readonly RuntimeProperty _propertyEffect;

		public DecolorizeRGBW3DEffect(RuntimeContentObject runtimeContentObject)
		{
			_runtimeContentObject = runtimeContentObject;

			_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
			_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");

			
			_propertyEffect = _runtimeContentObject.FindPropertyByIdentifier("Effect");
		}

		public RuntimeContentObject RuntimeContentObject
		{
			get { return _runtimeContentObject; }
		}
		#endregion

		#region Implementation of IRenderEffect

		public string Identifier
		{
			get { return (string) _propertyIdentifier.Value; }
		}

		public string DisplayName
		{
			get { return (string) _propertyDisplayName.Value; }
		}
		#endregion

		public RuntimeContentObject Effect
		{
			// A null Value returns null here, while a non-content-object Value throws
			// InvalidCastException at the cast.
			get { return (RuntimeContentObject)_propertyEffect.Value; }
			set { _propertyEffect.Value=value; }
		}

	   public RuntimeContentObject GetRuntimeContentObject()
	   {
		   return _runtimeContentObject;
	   }
  }

  /// <summary>
  /// Typed view with one nested effect, stored under the identifier "RgbwEffect" rather than
  /// "Effect".
  /// </summary>
  public class RGBWtoRGB1DEffect : IRGBWtoRGB1DEffect {

		#region Implementation of IRuntimeContentObject
		private readonly RuntimeContentObject _runtimeContentObject;

		private readonly RuntimeProperty _propertyIdentifier;
		private readonly RuntimeProperty _propertyDisplayName;
		
		private readonly RuntimeProperty _propertyRgbwEffect;

		public RGBWtoRGB1DEffect(RuntimeContentObject runtimeContentObject)
		{
			_runtimeContentObject = runtimeContentObject;

			_propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
			_propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");

			
			// Because the identifier differs from the other single-effect classes, a runtime
			// object that only defines "Effect" does not bind this handle.
			_propertyRgbwEffect = _runtimeContentObject.FindPropertyByIdentifier("RgbwEffect");
		}

		public RuntimeContentObject RuntimeContentObject
		{
			get { return _runtimeContentObject; }
		}
		#endregion

		#region Implementation of IRenderEffect

		public string Identifier
		{
			get { return (string) _propertyIdentifier.Value; }
		}

		public string DisplayName
		{
			get { return (string) _propertyDisplayName.Value; }
		}
		#endregion

		/// <summary>
		/// The getter casts the stored nested object, and the setter replaces it in the runtime
		/// object. The wrapper keeps no copy, so reads always reflect the latest write.
		/// </summary>
		public RuntimeContentObject RgbwEffect
		{
			get { return (RuntimeContentObject)_propertyRgbwEffect.Value; }
			set { _propertyRgbwEffect.Value=value; }
		}

	   /// <summary>
	   /// Returns the wrapped runtime object itself, the same reference exposed by the
	   /// RuntimeContentObject property.
	   /// </summary>
	   public RuntimeContentObject GetRuntimeContentObject()
	   {
		   return _runtimeContentObject;
	   }
  }
}
