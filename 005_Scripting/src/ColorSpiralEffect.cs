/*
 * Wraps a RuntimeContentObject as a typed ColorSpiralEffect with a nested TangentialEffect object,
 * Cycles, Radius and Ratio. The constructor resolves six property handles by identifier string,
 * once. Every accessor after that reads or writes through its handle, so each read returns what
 * the handle holds at that moment and not a copy taken at construction. Identifier and DisplayName
 * are get-only, and the other four properties can be set.
 */
using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;
using Torverex.Content.Model.PositionMappedEffects;

namespace Scripting
{
  public class ColorSpiralEffect : IColorSpiralEffect
  {
    private readonly RuntimeContentObject _runtimeContentObject;
    
    private readonly RuntimeProperty _propertyIdentifier;
    
    private readonly RuntimeProperty _propertyDisplayName;
    
    private readonly RuntimeProperty _propertyTangentialEffect;
    
    private readonly RuntimeProperty _propertyCycles;
    
    private readonly RuntimeProperty _propertyRadius;
    
    private readonly RuntimeProperty _propertyRatio;
    
    /// <summary>
    /// These strings are the keys the wrapped object is searched by, and they must match its
    /// property identifiers exactly.
    /// </summary>
    public ColorSpiralEffect(RuntimeContentObject runtimeContentObject)
    {
      _runtimeContentObject = runtimeContentObject;
      _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
      _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
      _propertyTangentialEffect = _runtimeContentObject.FindPropertyByIdentifier("TangentialEffect");
      _propertyCycles = _runtimeContentObject.FindPropertyByIdentifier("Cycles");
      _propertyRadius = _runtimeContentObject.FindPropertyByIdentifier("Radius");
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
    /// The Identifier on the ColorSpiralEffect 
    /// </summary>
    public string Identifier
    {
      get
      {
        return (string)_propertyIdentifier.Value;
      }
    }

    /// <summary>
    /// The DisplayName on the ColorSpiralEffect 
    /// </summary>
    public string DisplayName
    {
      get
      {
        return (string)_propertyDisplayName.Value;
      }
    }

    /// <summary>
    /// The TangentialEffect on the ColorSpiralEffect 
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
    /// The Cycles on the ColorSpiralEffect 
    /// </summary>
    public double Cycles
    {
      get
      {
        // Cycles and Radius unbox to double, which works only for a boxed double. A null Value, or
        // a stored value of another numeric type, throws here.
        return (double)_propertyCycles.Value;
      }
      set 
      {
        _propertyCycles.Value = value;
      }
    }

    /// <summary>
    /// The Radius on the ColorSpiralEffect 
    /// </summary>
    public double Radius
    {
      get
      {
        return (double)_propertyRadius.Value;
      }
      set 
      {
        _propertyRadius.Value = value;
      }
    }

    /// <summary>
    /// The Ratio on the ColorSpiralEffect 
    /// </summary>
    public RatioUsages Ratio
    {
      get
      {
        // This enum cast unboxes the stored Value, so a null Value throws instead of giving the
        // enum's default.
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
