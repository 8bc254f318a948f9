/*
 * Wraps a spiral intensity effect content object, exposing the nested effect it builds on and its
 * spiral parameters as typed members. The constructor resolves every property handle once. Each
 * accessor then goes straight to the handle's Value on the wrapped object.
 */
using Torverex.Content.Model;
using Torverex.Content.Model.IntensityEffects;
using Torverex.Content.Model.IntensityEffects.Effects;
using Torverex.Content.Model.PositionMappedEffects;
using Torverex.Scripting.Compatibility;
using Torverex.Utils;

namespace Scripting
{
  /// <summary>
  /// Defines a spiral intensity effect.
  /// </summary>
  public class SpiralIntensityEffect : IIntensitySpiralEffect
  {
    private readonly RuntimeContentObject _runtimeContentObject;

    private readonly RuntimeProperty _propertyIdentifier;
    private readonly RuntimeProperty _propertyDisplayName;
    private readonly RuntimeProperty _propertyTangentialEffect;
    private readonly RuntimeProperty _propertyCycles;
    private readonly RuntimeProperty _propertyRadius;
    private readonly RuntimeProperty _propertyRatio;

    public SpiralIntensityEffect(RuntimeContentObject runtimeContentObject)
    {
      _runtimeContentObject = runtimeContentObject;

      // A lookup runs only at construction, and the handles then stay fixed for this wrapper.
      _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
      _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
      _propertyTangentialEffect = _runtimeContentObject.FindPropertyByIdentifier("TangentialEffect");
      _propertyCycles = _runtimeContentObject.FindPropertyByIdentifier("Cycles");
      _propertyRadius = _runtimeContentObject.FindPropertyByIdentifier("Radius");
      _propertyRatio = _runtimeContentObject.FindPropertyByIdentifier("Ratio");
    }

    public RuntimeContentObject RuntimeContentObject => _runtimeContentObject;

    public string Identifier => (string)_propertyIdentifier.Value;

    public string DisplayName => (string)_propertyDisplayName.Value;

    public RuntimeContentObject TangentialEffect
    {
      // The nested effect is a plain RuntimeContentObject; a null Value reads as null, and a Value
      // of another type throws on the cast.
      get => (RuntimeContentObject)_propertyTangentialEffect.Value;
      set => _propertyTangentialEffect.Value = value;
    }

    public double Cycles
    {
      // Cycles is a double, not an int, so fractional counts pass through. The getter needs a
      // boxed double and throws on a boxed int.
      get => (double)_propertyCycles.Value;
      set => _propertyCycles.Value = (double)value;
    }

    public double Radius
    {
      // Radius unboxes the same way, and the setter boxes as double to match.
      get => (double)_propertyRadius.Value;
      set => _propertyRadius.Value = (double)value;
    }

    public RatioUsages Ratio
    {
      // Ratio is stored as the boxed enum and cast back to RatioUsages on read.
      get => (RatioUsages)_propertyRatio.Value;
      set => _propertyRatio.Value = value;
    }

    /// <summary>
    /// Returns the same instance as the RuntimeContentObject property.
    /// </summary>
    public RuntimeContentObject GetRuntimeContentObject()
    {
      return _runtimeContentObject;
    }
  }
}
