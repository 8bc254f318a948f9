/*
 * Wraps a RuntimeContentObject as a typed CircularColorEffect and exposes its named properties as
 * C# properties. The constructor looks up each property handle once by its identifier string. Each
 * getter then reads that handle's current Value and casts it, and each setter writes the typed
 * value back through the same handle. Identifier and DisplayName are read-only here, while the
 * nested RadialEffect object, FillExterior and Ratio can be changed.
 */
using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;
using Torverex.Content.Model.PositionMappedEffects;

namespace Scripting
{
  public class CircularColorEffect : ICircularColorEffect
  {
    private readonly RuntimeContentObject _runtimeContentObject;
    
    private readonly RuntimeProperty _propertyIdentifier;
    
    private readonly RuntimeProperty _propertyDisplayName;
    
    private readonly RuntimeProperty _propertyRadialEffect;
    
    private readonly RuntimeProperty _propertyFillExterior;
    
    private readonly RuntimeProperty _propertyRatio;
    
    /// <summary>
    /// The identifier strings must match the property identifiers on the wrapped object exactly.
    /// The handles are kept in readonly fields, so after construction the wrapper stays tied to
    /// this one object.
    /// </summary>
    public CircularColorEffect(RuntimeContentObject runtimeContentObject)
    {
      _runtimeContentObject = runtimeContentObject;
      _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
      _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
      _propertyRadialEffect = _runtimeContentObject.FindPropertyByIdentifier("RadialEffect");
      _propertyFillExterior = _runtimeContentObject.FindPropertyByIdentifier("FillExterior");
      _propertyRatio = _runtimeContentObject.FindPropertyByIdentifier("Ratio");
    }
    public RuntimeContentObject RuntimeContentObject
    {
      get
      {
        return _runtimeContentObject;
      }
    }

    /// <summary>
    /// The Identifier on the CircularColorEffect 
    /// </summary>
    public string Identifier
    {
      get
      {
        return (string)_propertyIdentifier.Value;
      }
    }

    /// <summary>
    /// The DisplayName on the CircularColorEffect 
    /// </summary>
    public string DisplayName
    {
      get
      {
        return (string)_propertyDisplayName.Value;
      }
    }

    /// <summary>
    /// The RadialEffect on the CircularColorEffect 
    /// </summary>
    public RuntimeContentObject RadialEffect
    {
      get
      {
        return (RuntimeContentObject)_propertyRadialEffect.Value;
      }
      set 
      {
        _propertyRadialEffect.Value = value;
      }
    }

    /// <summary>
    /// The FillExterior on the CircularColorEffect 
    /// </summary>
    public bool FillExterior
    {
      get
      {
        // Unboxing to bool needs the stored Value to be a boxed bool. A null Value, or a value of
        // another type, throws here rather than returning false.
        return (bool)_propertyFillExterior.Value;
      }
      set 
      {
        _propertyFillExterior.Value = value;
      }
    }

    /// <summary>
    /// The Ratio on the CircularColorEffect 
    /// </summary>
    public RatioUsages Ratio
    {
      get
      {
        return (RatioUsages)_propertyRatio.Value;
      }
      set 
      {
        _propertyRatio.Value = value;
      }
    }
    
    
    /// <summary>
    /// Returns the same reference as the RuntimeContentObject property.
    /// </summary>
    public RuntimeContentObject GetRuntimeContentObject()
    {
      return _runtimeContentObject;
    }
    
  }
}
