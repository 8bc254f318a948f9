/*
 * Wraps a RuntimeContentObject as a typed SolidColor2DEffect that holds a single ProPhotoColor.
 * The constructor resolves the Identifier, DisplayName and Value handles by identifier string.
 * Reads cast each handle's current Value. The Value setter writes a new color back through its
 * handle, while Identifier and DisplayName have no setter.
 */
using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;
using Torverex.Content.Model.PositionMappedEffects;

namespace Scripting
{
  public class SolidColor2DEffect : ISolidColor2DEffect
  {
    private readonly RuntimeContentObject _runtimeContentObject;
    
    private readonly RuntimeProperty _propertyIdentifier;
    
    private readonly RuntimeProperty _propertyDisplayName;
    
    private readonly RuntimeProperty _propertyValue;
    
    public SolidColor2DEffect(RuntimeContentObject runtimeContentObject)
    {
      _runtimeContentObject = runtimeContentObject;
      _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
      _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
      _propertyValue = _runtimeContentObject.FindPropertyByIdentifier("Value");
    }
    public RuntimeContentObject RuntimeContentObject
    {
      get
      {
        return _runtimeContentObject;
      }
    }

    /// <summary>
    /// The Identifier on the SolidColor2DEffect 
    /// </summary>
    public string Identifier
    {
      get
      {
        return (string)_propertyIdentifier.Value;
      }
    }

    /// <summary>
    /// The DisplayName on the SolidColor2DEffect 
    /// </summary>
    public string DisplayName
    {
      get
      {
        return (string)_propertyDisplayName.Value;
      }
    }

    /// <summary>
    /// The Value on the SolidColor2DEffect 
    /// </summary>
    public ProPhotoColor Value
    {
      get
      {
        // The outer Value is this wrapper's color property. The inner Value is the raw object held
        // by the "Value" handle, cast here to ProPhotoColor.
        return (ProPhotoColor)_propertyValue.Value;
      }
      set 
      {
        _propertyValue.Value = value;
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
