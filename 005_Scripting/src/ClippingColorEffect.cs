/*
 * Presents a RuntimeContentObject as a typed ClippingColorEffect whose MappedEffect, offsets and
 * sizes scripts can read and change. The constructor looks up seven property handles by identifier
 * string and keeps them. Each accessor goes through its handle on every call, so a read returns
 * what the handle holds at that moment and a write goes straight to the handle, with no value
 * stored in the wrapper. Identifier and DisplayName expose getters only.
 */
using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;
using Torverex.Content.Model.PositionMappedEffects;

namespace Scripting
{
  public class ClippingColorEffect : IClippingColorEffect
  {
    private readonly RuntimeContentObject _runtimeContentObject;
    
    private readonly RuntimeProperty _propertyIdentifier;
    
    private readonly RuntimeProperty _propertyDisplayName;
    
    private readonly RuntimeProperty _propertyMappedEffect;
    
    private readonly RuntimeProperty _propertyOffsetX;
    
    private readonly RuntimeProperty _propertyOffsetY;
    
    private readonly RuntimeProperty _propertySizeX;
    
    private readonly RuntimeProperty _propertySizeY;
    
    /// <summary>
    /// Each string must equal the property's identifier on the wrapped object. The lookups happen
    /// once here, so the accessors below do no search of their own.
    /// </summary>
    public ClippingColorEffect(RuntimeContentObject runtimeContentObject)
    {
      _runtimeContentObject = runtimeContentObject;
      _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
      _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
      _propertyMappedEffect = _runtimeContentObject.FindPropertyByIdentifier("MappedEffect");
      _propertyOffsetX = _runtimeContentObject.FindPropertyByIdentifier("OffsetX");
      _propertyOffsetY = _runtimeContentObject.FindPropertyByIdentifier("OffsetY");
      _propertySizeX = _runtimeContentObject.FindPropertyByIdentifier("SizeX");
      _propertySizeY = _runtimeContentObject.FindPropertyByIdentifier("SizeY");
    }
    public RuntimeContentObject RuntimeContentObject
    {
      get
      {
        return _runtimeContentObject;
      }
    }

    /// <summary>
    /// The Identifier on the ClippingColorEffect 
    /// </summary>
    public string Identifier
    {
      get
      {
        return (string)_propertyIdentifier.Value;
      }
    }

    /// <summary>
    /// The DisplayName on the ClippingColorEffect 
    /// </summary>
    public string DisplayName
    {
      get
      {
        return (string)_propertyDisplayName.Value;
      }
    }

    /// <summary>
    /// The MappedEffect on the ClippingColorEffect 
    /// </summary>
    public RuntimeContentObject MappedEffect
    {
      get
      {
        // The getter casts the stored object to RuntimeContentObject. A null Value comes back as
        // null, and a stored value of any other type makes the cast throw.
        return (RuntimeContentObject)_propertyMappedEffect.Value;
      }
      set 
      {
        _propertyMappedEffect.Value = value;
      }
    }

    /// <summary>
    /// The OffsetX on the ClippingColorEffect 
    /// </summary>
    public double OffsetX
    {
      get
      {
        // Unboxing needs a boxed double, so a stored int such as 5 would throw instead of becoming
        // 5.0. The setter below boxes a double, so values written through it unbox cleanly.
        return (double)_propertyOffsetX.Value;
      }
      set 
      {
        _propertyOffsetX.Value = value;
      }
    }

    /// <summary>
    /// The OffsetY on the ClippingColorEffect 
    /// </summary>
    public double OffsetY
    {
      get
      {
        return (double)_propertyOffsetY.Value;
      }
      set 
      {
        _propertyOffsetY.Value = value;
      }
    }

    /// <summary>
    /// The SizeX on the ClippingColorEffect 
    /// </summary>
    public double SizeX
    {
      get
      {
        return (double)_propertySizeX.Value;
      }
      set 
      {
        _propertySizeX.Value = value;
      }
    }

    /// <summary>
    /// The SizeY on the ClippingColorEffect 
    /// </summary>
    public double SizeY
    {
      get
      {
        return (double)_propertySizeY.Value;
      }
      set 
      {
        _propertySizeY.Value = value;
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
