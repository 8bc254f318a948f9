/*
 * Wraps a RuntimeContentObject as a typed TangentialColorEffect that carries a nested
 * TangentialEffect object, a Cycles count, a FillExterior flag and a Ratio. The constructor
 * resolves six property handles by identifier string and keeps them for the wrapper's lifetime.
 * Each getter casts the handle's current Value, and each setter assigns through the same handle,
 * so no property value is cached in the wrapper itself. Identifier and DisplayName expose getters
 * only.
 */
using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;
using Torverex.Content.Model.PositionMappedEffects;

namespace Scripting
{
  public class TangentialColorEffect : ITangentialColorEffect
  {
    private readonly RuntimeContentObject _runtimeContentObject;
    
    private readonly RuntimeProperty _propertyIdentifier;
    
    private readonly RuntimeProperty _propertyDisplayName;
    
    private readonly RuntimeProperty _propertyTangentialEffect;
    
    private readonly RuntimeProperty _propertyCycles;
    
    private readonly RuntimeProperty _propertyFillExterior;
    
    private readonly RuntimeProperty _propertyRatio;
    
    /// <summary>
    /// The identifier strings must match the wrapped object's property identifiers exactly. These
    /// handles are resolved only here and stored in readonly fields.
    /// </summary>
    public TangentialColorEffect(RuntimeContentObject runtimeContentObject)
    {
      _runtimeContentObject = runtimeContentObject;
      _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
      _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
      _propertyTangentialEffect = _runtimeContentObject.FindPropertyByIdentifier("TangentialEffect");
      _propertyCycles = _runtimeContentObject.FindPropertyByIdentifier("Cycles");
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
    /// The Identifier on the TangentialColorEffect 
    /// </summary>
    public string Identifier
    {
      get
      {
        return (string)_propertyIdentifier.Value;
      }
    }

    /// <summary>
    /// The DisplayName on the TangentialColorEffect 
    /// </summary>
    public string DisplayName
    {
      get
      {
        return (string)_propertyDisplayName.Value;
      }
    }

    /// <summary>
    /// The TangentialEffect on the TangentialColorEffect 
    /// </summary>
    public RuntimeContentObject TangentialEffect
    {
      get
      {
        return (RuntimeContentObject)_propertyTangentialEffect.Value;
      }
      set 
      {
        _propertyTangentialEffect.Value = value;
      }
    }

    /// <summary>
    /// The Cycles on the TangentialColorEffect 
    /// </summary>
    public double Cycles
    {
      get
      {
        // Cycles is a double, so fractional values such as 2.5 pass through unchanged. Unboxing
        // needs a boxed double and throws on a null Value.
        return (double)_propertyCycles.Value;
      }
      set 
      {
        _propertyCycles.Value = value;
      }
    }

    /// <summary>
    /// The FillExterior on the TangentialColorEffect 
    /// </summary>
    public bool FillExterior
    {
      get
      {
        // A null Value, or a stored value that is not a bool, throws on unboxing rather than
        // reading as false.
        return (bool)_propertyFillExterior.Value;
      }
      set 
      {
        _propertyFillExterior.Value = value;
      }
    }

    /// <summary>
    /// The Ratio on the TangentialColorEffect 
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
