/*
 * Exposes a runtime content object to scripts through typed members. Each constructor looks up the
 * named property handles once and keeps them. Every getter then casts the handle's current value
 * to the member's type, and every setter writes straight back to the same handle, so the content
 * object stays the only store of the data. The vector class repeats the angle class and adds a
 * component and a dimension count.
 */
namespace Scripting
{
  #region Using Directives

  using System.Collections.Generic;
  using Torverex.Content.Model;
  using System;
  using Torverex.Content.Model.Animation;
  using PropertyId = System.UInt16;

  #endregion

  #region Published Classes

  /// <summary>
  /// Typed view over an angle animation's content object: identifier and display name are read-only
  /// here, key frames can be replaced.
  /// </summary>
  public class AngleLinearAnimation : IAngleLinearAnimation
  {
    private readonly RuntimeContentObject _runtimeContentObject;
    private readonly RuntimeProperty      _propertyIdentifier;
    private readonly RuntimeProperty      _propertyDisplayName;
    private readonly RuntimeProperty      _propertyKeyFrames;

    public AngleLinearAnimation(RuntimeContentObject runtimeContentObject)
    {
      _runtimeContentObject   = runtimeContentObject;
      // Each explicit cast throws InvalidCastException during construction if the found property
      // is not a RuntimeProperty.
      _propertyIdentifier     = (RuntimeProperty) _runtimeContentObject.FindPropertyByIdentifier("Identifier");
      _propertyDisplayName    = (RuntimeProperty) _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
      _propertyKeyFrames      = (RuntimeProperty) _runtimeContentObject.FindPropertyByIdentifier("KeyFrames");
    }

    public RuntimeContentObject RuntimeContentObject
    {
      [ScriptActivator]
      get
      {
        return _runtimeContentObject;
      }
    }

    public String Identifier
    {
      [ScriptActivator]
      get
      {
        // A null stored value yields null here rather than throwing, since casting null to String
        // is allowed.
        return (String) _propertyIdentifier.Value;
      }
    }

    public String DisplayName
    {
      [ScriptActivator]
      get
      {
        return (String) _propertyDisplayName.Value;
      }
    }

    public CollectionPropertyValue<KeyValuePair<Int64, Double>> KeyFrames
    {
      [ScriptActivator]
      get
      {
        // Throws InvalidCastException if the stored value is not a collection of Int64 to Double
        // pairs.
        return (CollectionPropertyValue<KeyValuePair<Int64, Double>>) _propertyKeyFrames.Value;
      }

      [ScriptActivator]
      set
      {
        // The new collection goes to the property unchecked; this wrapper does no sorting or
        // validation of the frames.
        _propertyKeyFrames.Value = value;
      }
    }

    /// <summary>
    /// Method form of the RuntimeContentObject property; both return the same reference passed to
    /// the constructor.
    /// </summary>
    public RuntimeContentObject GetRuntimeContentObject()
    {
      return _runtimeContentObject;
    }
  }
  #endregion

  #region Published Classes

  /// <summary>
  /// Same wrapper pattern as AngleLinearAnimation for vector animations, plus a settable component
  /// and dimension count.
  /// </summary>
  public class VectorLinearAnimation : IVectorLinearAnimation
  {
    private readonly RuntimeContentObject _runtimeContentObject;
    private readonly RuntimeProperty      _propertyIdentifier;
    private readonly RuntimeProperty      _propertyDisplayName;
    private readonly RuntimeProperty      _propertyKeyFrames;
    private readonly RuntimeProperty      _propertyComponent;
    private readonly RuntimeProperty      _propertyDimensions;

    public VectorLinearAnimation(RuntimeContentObject runtimeContentObject)
    {
      _runtimeContentObject   = runtimeContentObject;
      _propertyIdentifier     = (RuntimeProperty) _runtimeContentObject.FindPropertyByIdentifier("Identifier");
      _propertyDisplayName    = (RuntimeProperty) _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
      _propertyKeyFrames      = (RuntimeProperty) _runtimeContentObject.FindPropertyByIdentifier("KeyFrames");
      // These two lookups are the only construction difference from the angle wrapper.
      _propertyComponent      = (RuntimeProperty) _runtimeContentObject.FindPropertyByIdentifier("Component");
      _propertyDimensions     = (RuntimeProperty) _runtimeContentObject.FindPropertyByIdentifier("Dimensions");
    }

    public RuntimeContentObject RuntimeContentObject
    {
      [ScriptActivator]
      get
      {
        return _runtimeContentObject;
      }
    }

    public String Identifier
    {
      [ScriptActivator]
      get
      {
        return (String) _propertyIdentifier.Value;
      }
    }

    public String DisplayName
    {
      [ScriptActivator]
      get
      {
        return (String) _propertyDisplayName.Value;
      }
    }

    public CollectionPropertyValue<KeyValuePair<Int64, Double>> KeyFrames
    {
      [ScriptActivator]
      get
      {
        return (CollectionPropertyValue<KeyValuePair<Int64, Double>>) _propertyKeyFrames.Value;
      }

      [ScriptActivator]
      set
      {
        _propertyKeyFrames.Value = value;
      }
    }

    public Torverex.Content.Model.Animation.VectorAnimationComponent Component
    {
      [ScriptActivator]
      get
      {
        return (Torverex.Content.Model.Animation.VectorAnimationComponent) _propertyComponent.Value;
      }

      [ScriptActivator]
      set
      {
        _propertyComponent.Value = value;
      }
    }

    public Int32 Dimensions
    {
      [ScriptActivator]
      get
      {
        // Unboxing cast: a null stored value throws NullReferenceException, and a value boxed as
        // another numeric type throws InvalidCastException.
        return (Int32) _propertyDimensions.Value;
      }

      [ScriptActivator]
      set
      {
        // Stored as a boxed Int32 with no range check, so zero or negative counts are accepted.
        _propertyDimensions.Value = value;
      }
    }

    public RuntimeContentObject GetRuntimeContentObject()
    {
      // Returns the constructor's content object, like the RuntimeContentObject property.
      return _runtimeContentObject;
    }
  }

  #endregion
}
