/*
 * Exposes a RuntimeContentObject as a typed wrapper that implements ISpan1DTo2DColorEffect, with
 * the nested _1DEffect object and Ratio readable and writable. The constructor caches one handle
 * per property, found by identifier string. Each accessor casts or assigns that handle's Value on
 * every call. Identifier and DisplayName are read-only.
 */
using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;
using Torverex.Content.Model.PositionMappedEffects;

namespace Scripting
{
  public class Expand1Dto2DColorEffect : ISpan1DTo2DColorEffect
  {
    private readonly RuntimeContentObject _runtimeContentObject;
    
    private readonly RuntimeProperty _propertyIdentifier;
    
    private readonly RuntimeProperty _propertyDisplayName;
    
    private readonly RuntimeProperty _property_1DEffect;
    
    private readonly RuntimeProperty _propertyRatio;
    
    public Expand1Dto2DColorEffect(RuntimeContentObject runtimeContentObject)
    {
      _runtimeContentObject = runtimeContentObject;
      _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
      _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
      // The identifier looked up is the literal "_1DEffect", underscore included, which matches
      // the wrapper's property name.
      _property_1DEffect = _runtimeContentObject.FindPropertyByIdentifier("_1DEffect");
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
    /// The Identifier on the Expand1Dto2DColorEffect 
    /// </summary>
    public string Identifier
    {
      get
      {
        return (string)_propertyIdentifier.Value;
      }
    }

    /// <summary>
    /// The DisplayName on the Expand1Dto2DColorEffect 
    /// </summary>
    public string DisplayName
    {
      get
      {
        return (string)_propertyDisplayName.Value;
      }
    }

    /// <summary>
    /// The _1DEffect on the Expand1Dto2DColorEffect 
    /// </summary>
    public RuntimeContentObject _1DEffect
    {
      get
      {
        // A null Value comes back as null, and any stored value that isn't a RuntimeContentObject
        // makes this cast throw.
        return (RuntimeContentObject)_property_1DEffect.Value;
      }
      set 
      {
        _property_1DEffect.Value = value;
      }
    }

    /// <summary>
    /// The Ratio on the Expand1Dto2DColorEffect 
    /// </summary>
    public RatioUsages Ratio
    {
      get
      {
        // Unboxing a null Value to the RatioUsages enum throws.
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
