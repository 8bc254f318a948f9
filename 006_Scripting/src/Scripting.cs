/*
 * Wraps generic runtime content objects in typed classes, one per effect kind, so scripts can read
 * and write effect settings through ordinary C# properties instead of string lookups. Each
 * constructor looks up the named properties on the given content object once and keeps the
 * returned handles in readonly fields. The particle wrapper also looks up one method. Every typed
 * getter then reads its handle's Value and casts it, and every setter writes back through the same
 * handle, so no wrapper keeps its own copy of a setting. Properties typed as RuntimeContentObject
 * hold a reference to another content object rather than a plain value, which is how one effect
 * refers to another.
 */
namespace Scripting
{
    /// <summary>
    /// Typed view over one content object with a linked effect, a rotation, an exterior-fill flag
    /// and a ratio setting. It adds no behaviour beyond casting and forwarding values.
    /// </summary>
    public class RectangularColorEffect : IRectangleColorEffect
    {
        public Torverex.Content.Model.RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }
        /// <summary>
        /// Assigned once in the constructor and never again, so every property handle below comes
        /// from this same object and the wrapper stays bound to it for its whole life.
        /// </summary>
        private readonly Torverex.Content.Model.RuntimeContentObject _runtimeContentObject;

        /// <summary>
        /// There is no setter, so the identifier can be read through this wrapper but not changed.
        /// The string cast lets a null value pass through as null rather than failing.
        /// </summary>
        public string Identifier
        {
            get { return (string)_propertyIdentifier.Value; }
        }
        /// <summary>
        /// Holds the property handle, not its value; going through Value on each read is what makes
        /// Identifier reflect the content object's current state.
        /// </summary>
        private readonly Torverex.Content.Model.RuntimeProperty _propertyIdentifier;

        public string DisplayName
        {
            get { return (string)_propertyDisplayName.Value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyDisplayName;

        public Torverex.Content.Model.RuntimeContentObject MappedEffect
        {
            // Returns the referenced content object itself, not a typed wrapper; wrap it in the
            // matching class to get typed access to its settings.
            get { return (Torverex.Content.Model.RuntimeContentObject)_propertyMappedEffect.Value; }
            // The write goes straight to the underlying property, so anything else holding the
            // same content object sees the new reference on its next read.
            set { _propertyMappedEffect.Value = value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyMappedEffect;

        public double Rotation
        {
            // Unboxing needs an exact type match: a boxed int such as 90 makes this cast throw
            // InvalidCastException, while a boxed double 90.0 succeeds. A null stored value makes
            // the unboxing throw NullReferenceException.
            get { return (double)_propertyRotation.Value; }
            set { _propertyRotation.Value = value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyRotation;

        public bool FillExterior
        {
            get { return (bool)_propertyFillExterior.Value; }
            set { _propertyFillExterior.Value = value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyFillExterior;

        public Torverex.Content.Model.PositionMappedEffects.RatioUsages Ratio
        {
            // Casting to the RatioUsages enum never validates, so any stored number is returned as
            // is, even one matching no named member.
            get { return (Torverex.Content.Model.PositionMappedEffects.RatioUsages)_propertyRatio.Value; }
            set { _propertyRatio.Value = value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyRatio;

        /// <summary>
        /// Resolves each property by its exact identifier string once, so later reads and writes
        /// skip the lookup. The strings decide which property is bound, not the C# member names:
        /// renaming a member here changes nothing, while editing a string binds a different
        /// property. A null argument throws NullReferenceException at the first lookup.
        /// </summary>
        public RectangularColorEffect(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyMappedEffect = _runtimeContentObject.FindPropertyByIdentifier("MappedEffect");
            _propertyRotation = _runtimeContentObject.FindPropertyByIdentifier("Rotation");
            _propertyFillExterior = _runtimeContentObject.FindPropertyByIdentifier("FillExterior");
            _propertyRatio = _runtimeContentObject.FindPropertyByIdentifier("Ratio");
        }

        /// <summary>
        /// Returns the same reference as the RuntimeContentObject property, so either path reaches
        /// the identical object.
        /// </summary>
        public Torverex.Content.Model.RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }

    /// <summary>
    /// Same layout as RectangularColorEffect plus an integer Sides setting. The lookup strings for
    /// MappedEffect, Rotation, FillExterior and Ratio match those in the rectangular wrapper, so
    /// both classes bind properties of the same names on their own objects.
    /// </summary>
    public class PolygonColorEffect : IPolygonColorEffect
    {
        public Torverex.Content.Model.RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }
        private readonly Torverex.Content.Model.RuntimeContentObject _runtimeContentObject;

        public string Identifier
        {
            get { return (string)_propertyIdentifier.Value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyIdentifier;

        public string DisplayName
        {
            get { return (string)_propertyDisplayName.Value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyDisplayName;

        public Torverex.Content.Model.RuntimeContentObject MappedEffect
        {
            get { return (Torverex.Content.Model.RuntimeContentObject)_propertyMappedEffect.Value; }
            set { _propertyMappedEffect.Value = value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyMappedEffect;

        public int Sides
        {
            // Unboxed as int, so a stored double such as 5.0 or a boxed long throws
            // InvalidCastException even though it holds a whole number. This wrapper does no check
            // on the count, so zero or negative values pass through unchanged.
            get { return (int)_propertySides.Value; }
            set { _propertySides.Value = value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertySides;

        public double Rotation
        {
            get { return (double)_propertyRotation.Value; }
            set { _propertyRotation.Value = value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyRotation;

        public bool FillExterior
        {
            get { return (bool)_propertyFillExterior.Value; }
            set { _propertyFillExterior.Value = value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyFillExterior;

        public Torverex.Content.Model.PositionMappedEffects.RatioUsages Ratio
        {
            get { return (Torverex.Content.Model.PositionMappedEffects.RatioUsages)_propertyRatio.Value; }
            set { _propertyRatio.Value = value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyRatio;

        /// <summary>
        /// Binds one more property than the rectangular constructor; each handle lands in its own
        /// readonly field, and none is re-resolved later.
        /// </summary>
        public PolygonColorEffect(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyMappedEffect = _runtimeContentObject.FindPropertyByIdentifier("MappedEffect");
            _propertySides = _runtimeContentObject.FindPropertyByIdentifier("Sides");
            _propertyRotation = _runtimeContentObject.FindPropertyByIdentifier("Rotation");
            _propertyFillExterior = _runtimeContentObject.FindPropertyByIdentifier("FillExterior");
            _propertyRatio = _runtimeContentObject.FindPropertyByIdentifier("Ratio");
        }

        public Torverex.Content.Model.RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }

    /// <summary>
    /// Unlike the other wrappers, this one exposes an action as well as data. Besides the read-only
    /// Identifier and DisplayName, it binds a method on the content object and forwards calls to
    /// it.
    /// </summary>
    public class LiveParticleEffect : ILiveParticleEffect
    {
        public Torverex.Content.Model.RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }
        private readonly Torverex.Content.Model.RuntimeContentObject _runtimeContentObject;

        public string Identifier
        {
            get { return (string)_propertyIdentifier.Value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyIdentifier;

        public string DisplayName
        {
            get { return (string)_propertyDisplayName.Value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyDisplayName;

        /// <summary>
        /// Resolved once in the constructor; CreateParticle reuses this handle on every call
        /// instead of looking the method up again.
        /// </summary>
        private readonly Torverex.Content.Model.RuntimeContentObjectMethod _methodCreateParticle;

        public LiveParticleEffect(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            // Uses the method lookup rather than the property lookup used for every other handle
            // in this file.
            _methodCreateParticle = _runtimeContentObject.FindMethodByIdentifier("CreateParticle");
        }

        public Torverex.Content.Model.RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }

        /// <summary>
        /// Hands all seven doubles on unchanged. Nothing here clamps or checks size, velocity,
        /// gravity or the colour channels, so out-of-range or NaN values reach the invoked method
        /// as given.
        /// </summary>
        public void CreateParticle(double offset, double size, double velocity, double gravity, double colorRed, double colorGreen, double colorBlue)
        {
            // The array is positional: index 0 is offset, 1 size, 2 velocity, 3 gravity, and 4 to
            // 6 the red, green and blue channels. Reordering entries changes what each slot
            // receives. Each double is boxed, and a fresh array is built on every call.
            object[] args = new object[] { offset, size, velocity, gravity, colorRed, colorGreen, colorBlue };
            // No exception handling surrounds the call, so any exception raised by the invoked
            // method propagates straight to the caller.
            _methodCreateParticle.Invoke(args);
        }
    }

    /// <summary>
    /// Holds a single colour of ProPhotoColor type alongside the common identifier and display
    /// name.
    /// </summary>
    public class SolidColor3DEffect : ISolidColor3DEffect
    {
        public Torverex.Content.Model.RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }
        private readonly Torverex.Content.Model.RuntimeContentObject _runtimeContentObject;

        public string Identifier
        {
            get { return (string)_propertyIdentifier.Value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyIdentifier;

        public string DisplayName
        {
            get { return (string)_propertyDisplayName.Value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyDisplayName;

        public Torverex.Scripting.Compatibility.ProPhotoColor Value
        {
            // The wrapper offers only whole-colour get and set on the one Value property, with no
            // per-channel members. A stored object of any other type makes this cast throw
            // InvalidCastException.
            get { return (Torverex.Scripting.Compatibility.ProPhotoColor)_propertyValue.Value; }
            set { _propertyValue.Value = value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyValue;

        public SolidColor3DEffect(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyValue = _runtimeContentObject.FindPropertyByIdentifier("Value");
        }

        public Torverex.Content.Model.RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }

    /// <summary>
    /// Pairs a gradient of colours with a cycle rate. Both values live on the content object and
    /// are read on demand, so this wrapper keeps no timing state of its own.
    /// </summary>
    public class SolidColorFadeEffect3D : ISolidColorFadeEffect3D
    {
        public Torverex.Content.Model.RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }
        private readonly Torverex.Content.Model.RuntimeContentObject _runtimeContentObject;

        public string Identifier
        {
            get { return (string)_propertyIdentifier.Value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyIdentifier;

        public string DisplayName
        {
            get { return (string)_propertyDisplayName.Value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyDisplayName;

        public Torverex.Scripting.Compatibility.ProPhotoGradient Colors
        {
            // Returns whatever gradient object the property currently holds, cast to
            // ProPhotoGradient.
            get { return (Torverex.Scripting.Compatibility.ProPhotoGradient)_propertyColors.Value; }
            set { _propertyColors.Value = value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyColors;

        public double CyclesPerSecond
        {
            // Passed through unchecked, so zero or negative rates are stored and returned as
            // given; nothing in this wrapper interprets the rate.
            get { return (double)_propertyCyclesPerSecond.Value; }
            set { _propertyCyclesPerSecond.Value = value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyCyclesPerSecond;

        public SolidColorFadeEffect3D(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyColors = _runtimeContentObject.FindPropertyByIdentifier("Colors");
            _propertyCyclesPerSecond = _runtimeContentObject.FindPropertyByIdentifier("CyclesPerSecond");
        }

        public Torverex.Content.Model.RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }

    /// <summary>
    /// Exposed through the ISpan2DTo3DColorEffect interface. It stores a reference to one other
    /// content object together with a ratio setting.
    /// </summary>
    public class Expand2Dto3DColorEffect : ISpan2DTo3DColorEffect
    {
        public Torverex.Content.Model.RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }
        private readonly Torverex.Content.Model.RuntimeContentObject _runtimeContentObject;

        public string Identifier
        {
            get { return (string)_propertyIdentifier.Value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyIdentifier;

        public string DisplayName
        {
            get { return (string)_propertyDisplayName.Value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyDisplayName;

        /// <summary>
        /// A C# identifier cannot start with a digit, hence the leading underscore. The
        /// constructor's lookup string uses the same underscored form.
        /// </summary>
        public Torverex.Content.Model.RuntimeContentObject _2DEffect
        {
            get { return (Torverex.Content.Model.RuntimeContentObject)_property_2DEffect.Value; }
            set { _property_2DEffect.Value = value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _property_2DEffect;

        public Torverex.Content.Model.PositionMappedEffects.RatioUsages Ratio
        {
            get { return (Torverex.Content.Model.PositionMappedEffects.RatioUsages)_propertyRatio.Value; }
            set { _propertyRatio.Value = value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyRatio;

        public Expand2Dto3DColorEffect(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            // The identifier string includes the leading underscore; without it the lookup would
            // target a property of a different name.
            _property_2DEffect = _runtimeContentObject.FindPropertyByIdentifier("_2DEffect");
            _propertyRatio = _runtimeContentObject.FindPropertyByIdentifier("Ratio");
        }

        public Torverex.Content.Model.RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }

    /// <summary>
    /// Its members and lookup strings match SolidRGBW2DEffect and SolidRGBW3DEffect exactly; only
    /// the class and the interface it implements differ.
    /// </summary>
    public class SolidRGBW1DEffect : ISolidRGBW1DEffect
    {
        public Torverex.Content.Model.RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }
        private readonly Torverex.Content.Model.RuntimeContentObject _runtimeContentObject;

        public string Identifier
        {
            get { return (string)_propertyIdentifier.Value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyIdentifier;

        public string DisplayName
        {
            get { return (string)_propertyDisplayName.Value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyDisplayName;

        public Torverex.Scripting.Compatibility.RgbwColor Value
        {
            // Reads an RgbwColor, unlike the ProPhotoColor that SolidColor3DEffect reads under the
            // same Value identifier. A stored object of the other colour type makes this cast
            // throw InvalidCastException.
            get { return (Torverex.Scripting.Compatibility.RgbwColor)_propertyValue.Value; }
            set { _propertyValue.Value = value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyValue;

        public SolidRGBW1DEffect(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyValue = _runtimeContentObject.FindPropertyByIdentifier("Value");
        }

        public Torverex.Content.Model.RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }

    /// <summary>
    /// Apart from the common identifier and display name, the only setting is a reference to
    /// another content object stored under Effect.
    /// </summary>
    public class IntensityAsW1DEffect : IIntensityAsW1DEffect
    {
        public Torverex.Content.Model.RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }
        private readonly Torverex.Content.Model.RuntimeContentObject _runtimeContentObject;

        public string Identifier
        {
            get { return (string)_propertyIdentifier.Value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyIdentifier;

        public string DisplayName
        {
            get { return (string)_propertyDisplayName.Value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyDisplayName;

        public Torverex.Content.Model.RuntimeContentObject Effect
        {
            get { return (Torverex.Content.Model.RuntimeContentObject)_propertyEffect.Value; }
            // Null is not rejected here; what happens on a null assignment depends entirely on the
            // property's own Value setter.
            set { _propertyEffect.Value = value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyEffect;

        public IntensityAsW1DEffect(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyEffect = _runtimeContentObject.FindPropertyByIdentifier("Effect");
        }

        public Torverex.Content.Model.RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }

    /// <summary>
    /// Refers to two other content objects at once, one under IntensityEffect and one under
    /// ColorEffect. The two references are independent: they can be set in either order, and this
    /// wrapper does not stop both from pointing at the same object.
    /// </summary>
    public class ColorAndIntensityAsRgbw1DEffect : IColorAndIntensityAsRgbw1DEffect
    {
        public Torverex.Content.Model.RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }
        private readonly Torverex.Content.Model.RuntimeContentObject _runtimeContentObject;

        public string Identifier
        {
            get { return (string)_propertyIdentifier.Value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyIdentifier;

        public string DisplayName
        {
            get { return (string)_propertyDisplayName.Value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyDisplayName;

        public Torverex.Content.Model.RuntimeContentObject IntensityEffect
        {
            get { return (Torverex.Content.Model.RuntimeContentObject)_propertyIntensityEffect.Value; }
            set { _propertyIntensityEffect.Value = value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyIntensityEffect;

        public Torverex.Content.Model.RuntimeContentObject ColorEffect
        {
            get { return (Torverex.Content.Model.RuntimeContentObject)_propertyColorEffect.Value; }
            set { _propertyColorEffect.Value = value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyColorEffect;

        public ColorAndIntensityAsRgbw1DEffect(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            // The two effect lookups use distinct identifiers. Swapping these strings would make
            // each C# property silently read and write the other reference, and the compiler would
            // not catch it.
            _propertyIntensityEffect = _runtimeContentObject.FindPropertyByIdentifier("IntensityEffect");
            _propertyColorEffect = _runtimeContentObject.FindPropertyByIdentifier("ColorEffect");
        }

        public Torverex.Content.Model.RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }

    /// <summary>
    /// Binds the same three identifiers as SolidRGBW1DEffect and differs from it only in the
    /// interface it implements.
    /// </summary>
    public class SolidRGBW2DEffect : ISolidRGBW2DEffect
    {
        public Torverex.Content.Model.RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }
        private readonly Torverex.Content.Model.RuntimeContentObject _runtimeContentObject;

        public string Identifier
        {
            get { return (string)_propertyIdentifier.Value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyIdentifier;

        public string DisplayName
        {
            get { return (string)_propertyDisplayName.Value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyDisplayName;

        public Torverex.Scripting.Compatibility.RgbwColor Value
        {
            get { return (Torverex.Scripting.Compatibility.RgbwColor)_propertyValue.Value; }
            // Replaces the whole colour on the content object in one assignment.
            set { _propertyValue.Value = value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyValue;

        public SolidRGBW2DEffect(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyValue = _runtimeContentObject.FindPropertyByIdentifier("Value");
        }

        public Torverex.Content.Model.RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }

    /// <summary>
    /// Two-dimensional version of IntensityAsW1DEffect, binding the same identifiers.
    /// </summary>
    public class IntensityAsW2DEffect : IIntensityAsW2DEffect
    {
        public Torverex.Content.Model.RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }
        private readonly Torverex.Content.Model.RuntimeContentObject _runtimeContentObject;

        public string Identifier
        {
            get { return (string)_propertyIdentifier.Value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyIdentifier;

        public string DisplayName
        {
            get { return (string)_propertyDisplayName.Value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyDisplayName;

        public Torverex.Content.Model.RuntimeContentObject Effect
        {
            // Each read fetches the current value, so a change made elsewhere between two reads
            // shows up on the second.
            get { return (Torverex.Content.Model.RuntimeContentObject)_propertyEffect.Value; }
            set { _propertyEffect.Value = value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyEffect;

        public IntensityAsW2DEffect(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyEffect = _runtimeContentObject.FindPropertyByIdentifier("Effect");
        }

        public Torverex.Content.Model.RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }

    /// <summary>
    /// Built like Expand2Dto3DColorEffect, but its linked object sits under _1DEffect. It likewise
    /// pairs the link with a Ratio value of the RatioUsages enum.
    /// </summary>
    public class Expand1Dto2DRGBWEffect : ISpan1DTo2DRGBWEffect
    {
        public Torverex.Content.Model.RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }
        private readonly Torverex.Content.Model.RuntimeContentObject _runtimeContentObject;

        public string Identifier
        {
            get { return (string)_propertyIdentifier.Value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyIdentifier;

        public string DisplayName
        {
            get { return (string)_propertyDisplayName.Value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyDisplayName;

        public Torverex.Content.Model.RuntimeContentObject _1DEffect
        {
            get { return (Torverex.Content.Model.RuntimeContentObject)_property_1DEffect.Value; }
            set { _property_1DEffect.Value = value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _property_1DEffect;

        public Torverex.Content.Model.PositionMappedEffects.RatioUsages Ratio
        {
            get { return (Torverex.Content.Model.PositionMappedEffects.RatioUsages)_propertyRatio.Value; }
            set { _propertyRatio.Value = value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyRatio;

        public Expand1Dto2DRGBWEffect(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            // The identifier here is _1DEffect, not the _2DEffect used by Expand2Dto3DColorEffect.
            // Copying a constructor between the two classes without changing this string would
            // bind the wrong property.
            _property_1DEffect = _runtimeContentObject.FindPropertyByIdentifier("_1DEffect");
            _propertyRatio = _runtimeContentObject.FindPropertyByIdentifier("Ratio");
        }

        public Torverex.Content.Model.RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }

    /// <summary>
    /// Two-dimensional counterpart of ColorAndIntensityAsRgbw1DEffect, with the same two reference
    /// properties and lookup strings.
    /// </summary>
    public class ColorAndIntensityAsRgbw2DEffect : IColorAndIntensityAsRgbw2DEffect
    {
        public Torverex.Content.Model.RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }
        private readonly Torverex.Content.Model.RuntimeContentObject _runtimeContentObject;

        public string Identifier
        {
            get { return (string)_propertyIdentifier.Value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyIdentifier;

        public string DisplayName
        {
            get { return (string)_propertyDisplayName.Value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyDisplayName;

        public Torverex.Content.Model.RuntimeContentObject IntensityEffect
        {
            get { return (Torverex.Content.Model.RuntimeContentObject)_propertyIntensityEffect.Value; }
            set { _propertyIntensityEffect.Value = value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyIntensityEffect;

        public Torverex.Content.Model.RuntimeContentObject ColorEffect
        {
            // Like IntensityEffect, this throws InvalidCastException if the property holds
            // anything other than a RuntimeContentObject; a null value comes back as null.
            get { return (Torverex.Content.Model.RuntimeContentObject)_propertyColorEffect.Value; }
            set { _propertyColorEffect.Value = value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyColorEffect;

        public ColorAndIntensityAsRgbw2DEffect(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyIntensityEffect = _runtimeContentObject.FindPropertyByIdentifier("IntensityEffect");
            _propertyColorEffect = _runtimeContentObject.FindPropertyByIdentifier("ColorEffect");
        }

        public Torverex.Content.Model.RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }

    /// <summary>
    /// Links to another content object through the Scene identifier, its only member beyond the
    /// common pair. Unlike the solid wrappers, it holds no colour value itself.
    /// </summary>
    public class RgbwSceneEffect : IRgbwSceneEffect
    {
        public Torverex.Content.Model.RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }
        private readonly Torverex.Content.Model.RuntimeContentObject _runtimeContentObject;

        public string Identifier
        {
            get { return (string)_propertyIdentifier.Value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyIdentifier;

        public string DisplayName
        {
            get { return (string)_propertyDisplayName.Value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyDisplayName;

        public Torverex.Content.Model.RuntimeContentObject Scene
        {
            get { return (Torverex.Content.Model.RuntimeContentObject)_propertyScene.Value; }
            // Stores the scene reference directly on the content object; the wrapper keeps no
            // copy.
            set { _propertyScene.Value = value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyScene;

        public RgbwSceneEffect(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyScene = _runtimeContentObject.FindPropertyByIdentifier("Scene");
        }

        public Torverex.Content.Model.RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }

    /// <summary>
    /// Three-dimensional solid RGBW wrapper. SolidColor3DEffect uses the same Value identifier with
    /// a ProPhotoColor type, so a content object whose Value holds a ProPhotoColor cannot be read
    /// through this class without the cast failing.
    /// </summary>
    public class SolidRGBW3DEffect : ISolidRGBW3DEffect
    {
        public Torverex.Content.Model.RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }
        private readonly Torverex.Content.Model.RuntimeContentObject _runtimeContentObject;

        public string Identifier
        {
            get { return (string)_propertyIdentifier.Value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyIdentifier;

        public string DisplayName
        {
            get { return (string)_propertyDisplayName.Value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyDisplayName;

        public Torverex.Scripting.Compatibility.RgbwColor Value
        {
            get { return (Torverex.Scripting.Compatibility.RgbwColor)_propertyValue.Value; }
            set { _propertyValue.Value = value; }
        }
        private readonly Torverex.Content.Model.RuntimeProperty _propertyValue;

        public SolidRGBW3DEffect(Torverex.Content.Model.RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyValue = _runtimeContentObject.FindPropertyByIdentifier("Value");
        }

        /// <summary>
        /// Returns the wrapped object, which has the type that reference setters such as
        /// MappedEffect or Effect accept.
        /// </summary>
        public Torverex.Content.Model.RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }
}
