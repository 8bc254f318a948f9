/*
 * Wraps a circular intensity effect content object so scripts can use it through typed members.
 * The constructor looks up each named property once and keeps the handles. Every accessor then
 * goes through the handle's Value, casting the stored object on read and assigning on write. No
 * value is cached in this class, so each read reflects the property's current Value.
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
  /// Defines a circular intensity effect.
  /// </summary>
  public class CircularIntensityEffect : ICircularIntensityEffect
  {
    private readonly RuntimeContentObject _runtimeContentObject;

    private readonly RuntimeProperty _propertyIdentifier;
    private readonly RuntimeProperty _propertyDisplayName;
    private readonly RuntimeProperty _propertyRadialEffect;
    private readonly RuntimeProperty _propertyFillExterior;
    private readonly RuntimeProperty _propertyRatio;

    public CircularIntensityEffect(RuntimeContentObject runtimeContentObject)
    {
      _runtimeContentObject = runtimeContentObject;

      // Lookups run only here, so the handles stay fixed for the wrapper's lifetime, and each key
      // must match the identifier used on the content object.
      _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
      _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
      _propertyRadialEffect = _runtimeContentObject.FindPropertyByIdentifier("RadialEffect");
      _propertyFillExterior = _runtimeContentObject.FindPropertyByIdentifier("FillExterior");
      _propertyRatio = _runtimeContentObject.FindPropertyByIdentifier("Ratio");
    }

    public RuntimeContentObject RuntimeContentObject => _runtimeContentObject;

    public string Identifier => (string)_propertyIdentifier.Value;

    public string DisplayName => (string)_propertyDisplayName.Value;

    public RuntimeContentObject RadialEffect
    {
      // The radial effect is another content object; a null Value reads as null, while a Value of
      // any other type makes the cast throw.
      get => (RuntimeContentObject)_propertyRadialEffect.Value;
      set => _propertyRadialEffect.Value = value;
    }

    public bool FillExterior
    {
      // Unboxing a null Value to bool throws rather than reading as false.
      get => (bool)_propertyFillExterior.Value;
      set => _propertyFillExterior.Value = value;
    }

    public RatioUsages Ratio
    {
      get => (RatioUsages)_propertyRatio.Value;
      set => _propertyRatio.Value = value;
    }

    /// <summary>
    /// Returns the same wrapped instance as the RuntimeContentObject property.
    /// </summary>
    public RuntimeContentObject GetRuntimeContentObject()
    {
      return _runtimeContentObject;
    }
  }
}
