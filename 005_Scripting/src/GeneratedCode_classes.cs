/*
 * Wraps content objects of a runtime model in typed views. Each class takes one
 * RuntimeContentObject, looks up its named properties once in the constructor, and then exposes
 * them as properties. On every read these cast the stored Value, and on set they write straight
 * back. Six classes expose only Identifier and DisplayName behind IRgbwBlendMode.
 * PropertyKeyframing adds a target object, a property identifier and a specification object. The
 * remaining classes expose a KeyFrames collection of long-keyed pairs whose value type depends on
 * the class. No wrapper keeps its own copy of a value, so a read returns whatever Value holds at
 * that moment.
 */
using System.Collections.Generic;

namespace Scripting
{
    using Torverex.Content;
    using Torverex.Content.Model;
    using Torverex.Content.Model.Animation;
    
    /// <summary>
    /// Exposes a content object as an IRgbwBlendMode with read-only Identifier and DisplayName. It
    /// keeps no state beyond the wrapped object and its two property handles.
    /// </summary>
    public class HardLightRgbwBlending : IRgbwBlendMode
    {
        /// <summary>
        /// The wrapped object. Every later read goes through handles taken from it, so this field
        /// and the handles describe the same object for the wrapper's lifetime.
        /// </summary>
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;

        /// <summary>
        /// Resolves both property handles by identifier once, so later reads skip the lookup. The
        /// handles are stored as returned. What happens for an identifier the object lacks depends
        /// on FindPropertyByIdentifier, and would only show when a getter first reads Value.
        /// </summary>
        public HardLightRgbwBlending(RuntimeContentObject runtimeContentObject)
        {
            // Assigned before the lookups because they are made through this field.
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
        }

        /// <summary>
        /// Returns the same instance as GetRuntimeContentObject, so callers can use either the
        /// property or the method form.
        /// </summary>
        public RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }

        public string Identifier
        {
            // Casts the stored Value on each read. A null value yields null; a non-null value that
            // is not a string throws InvalidCastException.
            get { return (string) _propertyIdentifier.Value; }
        }

        public string DisplayName
        {
            // Same cast rule as Identifier. Because there is no setter, the display name can
            // change only through the wrapped object itself.
            get { return (string) _propertyDisplayName.Value; }
        }

        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }

    /// <summary>
    /// Same shape as HardLightRgbwBlending, with only the class name differing. A change to one
    /// blend-mode wrapper usually has to be repeated in all six.
    /// </summary>
    public class SoftLightRgbwBlending : IRgbwBlendMode
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;

        public SoftLightRgbwBlending(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            // Identifiers are matched as literal strings. Renaming a property in the content model
            // without updating this text leaves the handle set to whatever the lookup returns for
            // an unknown name.
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
        }

        public RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }

        public string Identifier
        {
            // The value is read live, so two reads can differ if something else writes the
            // property between them.
            get { return (string) _propertyIdentifier.Value; }
        }

        public string DisplayName
        {
            get { return (string) _propertyDisplayName.Value; }
        }

        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }

    /// <summary>
    /// Read-only view like the other blend modes; it holds no blending arithmetic, only the two
    /// descriptive strings.
    /// </summary>
    public class DifferenceRgbwBlending : IRgbwBlendMode
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;

        public DifferenceRgbwBlending(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            // Lookups run in constructor order, but each one is a separate call, and neither
            // handle depends on the other.
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
        }

        public RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }

        public string Identifier
        {
            get { return (string) _propertyIdentifier.Value; }
        }

        public string DisplayName
        {
            get { return (string) _propertyDisplayName.Value; }
        }

        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }

    /// <summary>
    /// Identical members to the three classes above; only the type name and constructor tell it
    /// apart.
    /// </summary>
    public class ExclusionRgbwBlending : IRgbwBlendMode
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;

        public ExclusionRgbwBlending(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
        }

        public RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }

        public string Identifier
        {
            // A content object whose Identifier holds a non-string value still constructs fine;
            // the failure only appears here, as InvalidCastException, on the first read.
            get { return (string) _propertyIdentifier.Value; }
        }

        public string DisplayName
        {
            get { return (string) _propertyDisplayName.Value; }
        }

        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }

    /// <summary>
    /// Unlike the four classes before it, the name lacks the Rgbw part, yet it implements the same
    /// interface with the same members. Callers can treat all six interchangeably through
    /// IRgbwBlendMode.
    /// </summary>
    public class ColorOnlyBlending : IRgbwBlendMode
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;

        public ColorOnlyBlending(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
        }

        public RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }

        public string Identifier
        {
            get { return (string) _propertyIdentifier.Value; }
        }

        public string DisplayName
        {
            get { return (string) _propertyDisplayName.Value; }
        }

        /// <summary>
        /// Hands back the wrapped object so callers can reach properties this class does not
        /// expose.
        /// </summary>
        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }

    /// <summary>
    /// Last blend-mode wrapper. It has the same lookup-once, cast-on-read pattern as its five
    /// siblings.
    /// </summary>
    public class WhiteOnlyBlending : IRgbwBlendMode
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;

        public WhiteOnlyBlending(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
        }

        public RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }

        public string Identifier
        {
            get { return (string) _propertyIdentifier.Value; }
        }

        public string DisplayName
        {
            get { return (string) _propertyDisplayName.Value; }
        }

        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }

    /// <summary>
    /// Links a target content object, a property identifier string and a keyframing specification
    /// object. Those three are writable, while Identifier, DisplayName and IsEnabled are read-only
    /// here.
    /// </summary>
    public class PropertyKeyframing : IPropertyKeyframing
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyTarget;
        private readonly RuntimeProperty _propertyPropertyID;
        private readonly RuntimeProperty _propertyKeyframingSpecification;
        private readonly RuntimeProperty _propertyIsEnabled;

        /// <summary>
        /// Resolves six handles up front. Every property below reads or writes through one of them,
        /// never through a second lookup.
        /// </summary>
        public PropertyKeyframing(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyTarget = _runtimeContentObject.FindPropertyByIdentifier("Target");
            _propertyPropertyID = _runtimeContentObject.FindPropertyByIdentifier("PropertyID");
            _propertyKeyframingSpecification = _runtimeContentObject.FindPropertyByIdentifier("KeyframingSpecification");
            _propertyIsEnabled = _runtimeContentObject.FindPropertyByIdentifier("IsEnabled");
        }

        public RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }

        public string Identifier
        {
            get { return (string) _propertyIdentifier.Value; }
        }

        public string DisplayName
        {
            get { return (string) _propertyDisplayName.Value; }
        }

        public RuntimeContentObject Target
        {
            // Cast to RuntimeContentObject; a stored value of another type throws
            // InvalidCastException. For typed access, the result can be passed to a wrapper
            // constructor such as the animation classes in this file.
            get { return (RuntimeContentObject) _propertyTarget.Value; }
            // Assigns the value directly. This class does no check on null or on what kind of
            // object is given.
            set { _propertyTarget.Value = value; }
        }

        public string PropertyID
        {
            // A plain string identifier rather than a handle. Resolving it against Target is left
            // to whoever consumes this object.
            get { return (string) _propertyPropertyID.Value; }
            // Only the string is stored, and nothing here checks it against Target. Target and
            // PropertyID can therefore be set in either order.
            set { _propertyPropertyID.Value = value; }
        }

        public RuntimeContentObject KeyframingSpecification
        {
            // Same cast rule as Target. A caller can wrap the result in one of the animation
            // classes below, depending on its kind.
            get { return (RuntimeContentObject) _propertyKeyframingSpecification.Value; }
            // Replaces the reference held by the content property; the previous object is not
            // touched by this setter.
            set { _propertyKeyframingSpecification.Value = value; }
        }

        public bool IsEnabled
        {
            // Unboxes the stored value. A null value throws NullReferenceException, and a box
            // holding anything other than a bool throws InvalidCastException. The property
            // therefore has to hold a real bool before this is read.
            get { return (bool) _propertyIsEnabled.Value; }
        }

        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }

    /// <summary>
    /// Exposes a KeyFrames collection of pairs with a long key and a bool value. The class holds no
    /// evaluation logic of its own.
    /// </summary>
    public class BooleanStepAnimation : IBooleanStepAnimation
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyKeyFrames;

        public BooleanStepAnimation(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            // The one extra handle beyond Identifier and DisplayName; all key-frame access in this
            // class goes through it.
            _propertyKeyFrames = _runtimeContentObject.FindPropertyByIdentifier("KeyFrames");
        }

        public RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }

        public string Identifier
        {
            get { return (string) _propertyIdentifier.Value; }
        }

        public string DisplayName
        {
            get { return (string) _propertyDisplayName.Value; }
        }

        public CollectionPropertyValue<KeyValuePair<long, bool>> KeyFrames
        {
            // Casts to exactly CollectionPropertyValue<KeyValuePair<long, bool>>. A collection
            // built for another value type, such as KeyValuePair<long, int>, is a different type
            // and fails the cast.
            get { return (CollectionPropertyValue<KeyValuePair<long, bool>>) _propertyKeyFrames.Value; }
            // Replaces the whole collection held by the property rather than editing its entries.
            set { _propertyKeyFrames.Value = value; }
        }

        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }

    /// <summary>
    /// Same layout as BooleanStepAnimation, with int values in the key-frame pairs.
    /// </summary>
    public class IntegerStepAnimation : IIntegerStepAnimation
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyKeyFrames;

        public IntegerStepAnimation(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyKeyFrames = _runtimeContentObject.FindPropertyByIdentifier("KeyFrames");
        }

        public RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }

        public string Identifier
        {
            get { return (string) _propertyIdentifier.Value; }
        }

        public string DisplayName
        {
            get { return (string) _propertyDisplayName.Value; }
        }

        public CollectionPropertyValue<KeyValuePair<long, int>> KeyFrames
        {
            // A frame such as (10, 5) reads back as a KeyValuePair<long, int> with Key 10 and
            // Value 5. Values beyond the int range need LongStepAnimation instead.
            get { return (CollectionPropertyValue<KeyValuePair<long, int>>) _propertyKeyFrames.Value; }
            set { _propertyKeyFrames.Value = value; }
        }

        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }

    /// <summary>
    /// Step wrapper whose key-frame pairs carry long values, giving keys and values the same type.
    /// </summary>
    public class LongStepAnimation : ILongStepAnimation
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyKeyFrames;

        public LongStepAnimation(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyKeyFrames = _runtimeContentObject.FindPropertyByIdentifier("KeyFrames");
        }

        public RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }

        public string Identifier
        {
            get { return (string) _propertyIdentifier.Value; }
        }

        public string DisplayName
        {
            get { return (string) _propertyDisplayName.Value; }
        }

        public CollectionPropertyValue<KeyValuePair<long, long>> KeyFrames
        {
            // The cast target differs from IntegerStepAnimation only in the pair's value type. A
            // collection stored for one of them cannot be read through the other.
            get { return (CollectionPropertyValue<KeyValuePair<long, long>>) _propertyKeyFrames.Value; }
            set { _propertyKeyFrames.Value = value; }
        }

        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }
    
    /// <summary>
    /// Step wrapper with float values, matching the C# float type named Single.
    /// </summary>
    public class SingleStepAnimation : ISingleStepAnimation
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyKeyFrames;

        public SingleStepAnimation(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyKeyFrames = _runtimeContentObject.FindPropertyByIdentifier("KeyFrames");
        }

        public RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }

        public string Identifier
        {
            get { return (string) _propertyIdentifier.Value; }
        }

        public string DisplayName
        {
            get { return (string) _propertyDisplayName.Value; }
        }

        public CollectionPropertyValue<KeyValuePair<long, float>> KeyFrames
        {
            // A float collection and a double collection are separate types here, so
            // SingleStepAnimation and DoubleStepAnimation cannot share stored data.
            get { return (CollectionPropertyValue<KeyValuePair<long, float>>) _propertyKeyFrames.Value; }
            set { _propertyKeyFrames.Value = value; }
        }

        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }
    
    /// <summary>
    /// Step wrapper with double values. AngleStepAnimation and VectorStepAnimation use the same
    /// pair type.
    /// </summary>
    public class DoubleStepAnimation : IDoubleStepAnimation
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyKeyFrames;

        public DoubleStepAnimation(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyKeyFrames = _runtimeContentObject.FindPropertyByIdentifier("KeyFrames");
        }

        public RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }

        public string Identifier
        {
            get { return (string) _propertyIdentifier.Value; }
        }

        public string DisplayName
        {
            get { return (string) _propertyDisplayName.Value; }
        }

        public CollectionPropertyValue<KeyValuePair<long, double>> KeyFrames
        {
            // Reads the same generic type as AngleStepAnimation.KeyFrames, so a collection of that
            // type satisfies either cast.
            get { return (CollectionPropertyValue<KeyValuePair<long, double>>) _propertyKeyFrames.Value; }
            set { _propertyKeyFrames.Value = value; }
        }

        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }
    
    /// <summary>
    /// Stores double values like DoubleStepAnimation. This class applies no unit conversion and no
    /// wrapping of angle values.
    /// </summary>
    public class AngleStepAnimation : IAngleStepAnimation
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyKeyFrames;

        public AngleStepAnimation(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyKeyFrames = _runtimeContentObject.FindPropertyByIdentifier("KeyFrames");
        }

        public RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }

        public string Identifier
        {
            get { return (string) _propertyIdentifier.Value; }
        }

        public string DisplayName
        {
            get { return (string) _propertyDisplayName.Value; }
        }

        public CollectionPropertyValue<KeyValuePair<long, double>> KeyFrames
        {
            get { return (CollectionPropertyValue<KeyValuePair<long, double>>) _propertyKeyFrames.Value; }
            // Assigning here replaces the collection without any normalisation of the double
            // values.
            set { _propertyKeyFrames.Value = value; }
        }

        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }
    
    /// <summary>
    /// Each key frame carries a single double. Component and Dimensions are stored beside the
    /// frames, and how they combine is not decided in this class.
    /// </summary>
    public class VectorStepAnimation : IVectorStepAnimation
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyKeyFrames;
        private readonly RuntimeProperty _propertyComponent;
        private readonly RuntimeProperty _propertyDimensions;

        public VectorStepAnimation(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyKeyFrames = _runtimeContentObject.FindPropertyByIdentifier("KeyFrames");
            _propertyComponent = _runtimeContentObject.FindPropertyByIdentifier("Component");
            // The two extra handles make this the only animation wrapper with more than three
            // lookups.
            _propertyDimensions = _runtimeContentObject.FindPropertyByIdentifier("Dimensions");
        }

        public RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }

        public string Identifier
        {
            get { return (string) _propertyIdentifier.Value; }
        }

        public string DisplayName
        {
            get { return (string) _propertyDisplayName.Value; }
        }

        public CollectionPropertyValue<KeyValuePair<long, double>> KeyFrames
        {
            get { return (CollectionPropertyValue<KeyValuePair<long, double>>) _propertyKeyFrames.Value; }
            set { _propertyKeyFrames.Value = value; }
        }

        public VectorAnimationComponent Component
        {
            // Unboxes to the VectorAnimationComponent enum. The runtime accepts a box holding that
            // enum or its underlying integral type, and throws InvalidCastException otherwise.
            get { return (VectorAnimationComponent) _propertyComponent.Value; }
            set { _propertyComponent.Value = value; }
        }

        public int Dimensions
        {
            // Requires a boxed int exactly. A boxed long or short holding 3 still throws
            // InvalidCastException, because unboxing does not convert numeric types.
            get { return (int) _propertyDimensions.Value; }
            // No range check is made, so 0 or a negative count is stored as given.
            set { _propertyDimensions.Value = value; }
        }

        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }

    /// <summary>
    /// Same members as IntegerStepAnimation. The distinct interface, IIntegerLinearAnimation, lets
    /// callers tell the two apart by type even though their stored data have the same shape.
    /// </summary>
    public class IntegerLinearAnimation : IIntegerLinearAnimation
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyKeyFrames;

        public IntegerLinearAnimation(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyKeyFrames = _runtimeContentObject.FindPropertyByIdentifier("KeyFrames");
        }

        public RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }

        public string Identifier
        {
            get { return (string) _propertyIdentifier.Value; }
        }

        public string DisplayName
        {
            get { return (string) _propertyDisplayName.Value; }
        }

        public CollectionPropertyValue<KeyValuePair<long, int>> KeyFrames
        {
            // Same cast as IntegerStepAnimation.KeyFrames. The wrapper type, not the stored data,
            // marks which kind of animation this is.
            get { return (CollectionPropertyValue<KeyValuePair<long, int>>) _propertyKeyFrames.Value; }
            set { _propertyKeyFrames.Value = value; }
        }

        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }

    /// <summary>
    /// Linear counterpart of LongStepAnimation, told apart only by its interface.
    /// </summary>
    public class LongLinearAnimation : ILongLinearAnimation
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyKeyFrames;

        public LongLinearAnimation(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyKeyFrames = _runtimeContentObject.FindPropertyByIdentifier("KeyFrames");
        }

        public RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }

        public string Identifier
        {
            get { return (string) _propertyIdentifier.Value; }
        }

        public string DisplayName
        {
            get { return (string) _propertyDisplayName.Value; }
        }

        public CollectionPropertyValue<KeyValuePair<long, long>> KeyFrames
        {
            get { return (CollectionPropertyValue<KeyValuePair<long, long>>) _propertyKeyFrames.Value; }
            set { _propertyKeyFrames.Value = value; }
        }

        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }
    
    /// <summary>
    /// Linear counterpart of SingleStepAnimation, with float values in the key-frame pairs.
    /// </summary>
    public class SingleLinearAnimation : ISingleLinearAnimation
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyKeyFrames;

        public SingleLinearAnimation(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyKeyFrames = _runtimeContentObject.FindPropertyByIdentifier("KeyFrames");
        }

        public RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }

        public string Identifier
        {
            get { return (string) _propertyIdentifier.Value; }
        }

        public string DisplayName
        {
            get { return (string) _propertyDisplayName.Value; }
        }

        public CollectionPropertyValue<KeyValuePair<long, float>> KeyFrames
        {
            get { return (CollectionPropertyValue<KeyValuePair<long, float>>) _propertyKeyFrames.Value; }
            // Replaces the whole collection, as in every KeyFrames setter here; adding a single
            // frame goes through the collection object returned by the getter.
            set { _propertyKeyFrames.Value = value; }
        }

        public RuntimeContentObject GetRuntimeContentObject()
        {
            return _runtimeContentObject;
        }
    }
    
    /// <summary>
    /// Linear counterpart of DoubleStepAnimation, with double values in the key-frame pairs.
    /// </summary>
    public class DoubleLinearAnimation : IDoubleLinearAnimation
    {
        private readonly RuntimeContentObject _runtimeContentObject;
        private readonly RuntimeProperty _propertyIdentifier;
        private readonly RuntimeProperty _propertyDisplayName;
        private readonly RuntimeProperty _propertyKeyFrames;

        public DoubleLinearAnimation(RuntimeContentObject runtimeContentObject)
        {
            _runtimeContentObject = runtimeContentObject;
            _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
            _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
            _propertyKeyFrames = _runtimeContentObject.FindPropertyByIdentifier("KeyFrames");
        }

        public RuntimeContentObject RuntimeContentObject
        {
            get { return _runtimeContentObject; }
        }

        public string Identifier
        {
            get { return (string) _propertyIdentifier.Value; }
        }

        public string DisplayName
        {
            get { return (string) _propertyDisplayName.Value; }
        }

        public CollectionPropertyValue<KeyValuePair<long, double>> KeyFrames
        {
            // A stored null passes this cast and is returned as null, so callers should check
            // before using the collection.
            get { return (CollectionPropertyValue<KeyValuePair<long, double>>) _propertyKeyFrames.Value; }
            set { _propertyKeyFrames.Value = value; }
        }

        public RuntimeContentObject GetRuntimeContentObject()
        {
            // Returns the wrapped object, the same instance the RuntimeContentObject property
            // gives.
            return _runtimeContentObject;
        }
    }
}
