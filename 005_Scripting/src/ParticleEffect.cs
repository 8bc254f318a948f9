/*
 * Typed wrapper that presents a RuntimeContentObject as a ParticleEffect whose Colors collection
 * scripts can read or replace. The constructor finds the handles for Identifier, DisplayName and
 * Colors once, by identifier string. The getters cast each handle's current Value, and the Colors
 * setter assigns a new collection to its handle.
 */
using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;
using Torverex.Content.Model.PositionMappedEffects;

namespace Scripting
{
  public class ParticleEffect : IParticleEffect
  {
    private readonly RuntimeContentObject _runtimeContentObject;
    
    private readonly RuntimeProperty _propertyIdentifier;
    
    private readonly RuntimeProperty _propertyDisplayName;
    
    private readonly RuntimeProperty _propertyColors;
    
    public ParticleEffect(RuntimeContentObject runtimeContentObject)
    {
      _runtimeContentObject = runtimeContentObject;
      _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
      _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
      _propertyColors = _runtimeContentObject.FindPropertyByIdentifier("Colors");
    }
    public RuntimeContentObject RuntimeContentObject
    {
      get
      {
        return _runtimeContentObject;
      }
    }

    /// <summary>
    /// The Identifier on the ParticleEffect 
    /// </summary>
    public string Identifier
    {
      get
      {
        return (string)_propertyIdentifier.Value;
      }
    }

    /// <summary>
    /// The DisplayName on the ParticleEffect 
    /// </summary>
    public string DisplayName
    {
      get
      {
        return (string)_propertyDisplayName.Value;
      }
    }

    /// <summary>
    /// The Colors on the ParticleEffect 
    /// </summary>
    public CollectionPropertyValue<ProPhotoColor> Colors
    {
      get
      {
        // A null Value returns null, and a stored value of any other type makes this cast throw.
        return (CollectionPropertyValue<ProPhotoColor>)_propertyColors.Value;
      }
      set 
      {
        _propertyColors.Value = value;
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
