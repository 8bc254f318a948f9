/*
 * Gives typed access to a RuntimeContentObject that acts as a SolidColorFadeEffect2D, with a
 * ProPhotoGradient of Colors and a CyclesPerSecond rate. The constructor looks up the handles for
 * its four properties once, by identifier string. Each accessor then reads and casts, or assigns,
 * the handle's Value on every call. Identifier and DisplayName are read-only.
 */
using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;
using Torverex.Content.Model.PositionMappedEffects;

namespace Scripting
{
  public class SolidColorFadeEffect2D : ISolidColorFadeEffect2D
  {
    private readonly RuntimeContentObject _runtimeContentObject;
    
    private readonly RuntimeProperty _propertyIdentifier;
    
    private readonly RuntimeProperty _propertyDisplayName;
    
    private readonly RuntimeProperty _propertyColors;
    
    private readonly RuntimeProperty _propertyCyclesPerSecond;
    
    public SolidColorFadeEffect2D(RuntimeContentObject runtimeContentObject)
    {
      _runtimeContentObject = runtimeContentObject;
      _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
      _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
      _propertyColors = _runtimeContentObject.FindPropertyByIdentifier("Colors");
      _propertyCyclesPerSecond = _runtimeContentObject.FindPropertyByIdentifier("CyclesPerSecond");
    }
    public RuntimeContentObject RuntimeContentObject
    {
      get
      {
        return _runtimeContentObject;
      }
    }

    /// <summary>
    /// The Identifier on the SolidColorFadeEffect2D 
    /// </summary>
    public string Identifier
    {
      get
      {
        return (string)_propertyIdentifier.Value;
      }
    }

    /// <summary>
    /// The DisplayName on the SolidColorFadeEffect2D 
    /// </summary>
    public string DisplayName
    {
      get
      {
        return (string)_propertyDisplayName.Value;
      }
    }

    /// <summary>
    /// The Colors on the SolidColorFadeEffect2D 
    /// </summary>
    public ProPhotoGradient Colors
    {
      get
      {
        // Although the property is named Colors, the stored value is cast to a single
        // ProPhotoGradient, not to a collection. A value of another type makes this cast throw.
        return (ProPhotoGradient)_propertyColors.Value;
      }
      set 
      {
        _propertyColors.Value = value;
      }
    }

    /// <summary>
    /// The CyclesPerSecond on the SolidColorFadeEffect2D 
    /// </summary>
    public double CyclesPerSecond
    {
      get
      {
        // Unboxing requires a boxed double, so a null Value throws here rather than giving 0.
        return (double)_propertyCyclesPerSecond.Value;
      }
      set 
      {
        _propertyCyclesPerSecond.Value = value;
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
