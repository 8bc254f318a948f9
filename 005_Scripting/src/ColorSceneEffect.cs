/*
 * Gives typed access to a RuntimeContentObject used as a ColorSceneEffect. The constructor caches
 * handles for Identifier, DisplayName and Scene, found by identifier string. The getters read and
 * cast each handle's Value on every call. Only Scene has a setter, which assigns the given object
 * straight to its handle.
 */
using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;
using Torverex.Content.Model.PositionMappedEffects;

namespace Scripting
{
  public class ColorSceneEffect : IColorSceneEffect
  {
    private readonly RuntimeContentObject _runtimeContentObject;
    
    private readonly RuntimeProperty _propertyIdentifier;
    
    private readonly RuntimeProperty _propertyDisplayName;
    
    private readonly RuntimeProperty _propertyScene;
    
    public ColorSceneEffect(RuntimeContentObject runtimeContentObject)
    {
      _runtimeContentObject = runtimeContentObject;
      _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
      _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
      _propertyScene = _runtimeContentObject.FindPropertyByIdentifier("Scene");
    }
    public RuntimeContentObject RuntimeContentObject
    {
      get
      {
        return _runtimeContentObject;
      }
    }

    /// <summary>
    /// The Identifier on the ColorSceneEffect 
    /// </summary>
    public string Identifier
    {
      get
      {
        return (string)_propertyIdentifier.Value;
      }
    }

    /// <summary>
    /// The DisplayName on the ColorSceneEffect 
    /// </summary>
    public string DisplayName
    {
      get
      {
        return (string)_propertyDisplayName.Value;
      }
    }

    /// <summary>
    /// The Scene on the ColorSceneEffect 
    /// </summary>
    public RuntimeContentObject Scene
    {
      get
      {
        // A null Value returns null, and a value that isn't a RuntimeContentObject makes this cast
        // throw.
        return (RuntimeContentObject)_propertyScene.Value;
      }
      set 
      {
        _propertyScene.Value = value;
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
