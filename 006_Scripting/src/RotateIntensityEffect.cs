/*
 * Wraps a rotate intensity effect content object, exposing the effect it maps and a rotation
 * angle. Property handles are found once in the constructor. Each accessor then casts to or from
 * the handle's Value on the wrapped object.
 */
using Torverex.Content.Model;
using Torverex.Content.Model.IntensityEffects;
using Torverex.Content.Model.IntensityEffects.Effects;
using Torverex.Scripting.Compatibility;
using Torverex.Utils;

namespace Scripting
{
  /// <summary>
  /// Defines a rotate intensity effect.
  /// </summary>
  public class RotateIntensityEffect : IRotateIntensityEffect
  {
    private readonly RuntimeContentObject _runtimeContentObject;

    private readonly RuntimeProperty _propertyIdentifier;
    private readonly RuntimeProperty _propertyDisplayName;
    private readonly RuntimeProperty _propertyMappedEffect;
    private readonly RuntimeProperty _propertyAngle;

    public RotateIntensityEffect(RuntimeContentObject runtimeContentObject)
    {
      _runtimeContentObject = runtimeContentObject;

      _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
      _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
      _propertyMappedEffect = _runtimeContentObject.FindPropertyByIdentifier("MappedEffect");
      _propertyAngle = _runtimeContentObject.FindPropertyByIdentifier("Angle");
    }

    public RuntimeContentObject RuntimeContentObject => _runtimeContentObject;

    public string Identifier => (string)_propertyIdentifier.Value;

    public string DisplayName => (string)_propertyDisplayName.Value;

    public RuntimeContentObject MappedEffect
    {
      // Returns the nested effect object, or null when no Value is set.
      get => (RuntimeContentObject)_propertyMappedEffect.Value;
      set => _propertyMappedEffect.Value = value;
    }

    public double Angle
    {
      // Angle is read by unboxing, so the Value must be a boxed double; a boxed int like 90 throws
      // rather than reading as 90.0.
      get => (double)_propertyAngle.Value;
      // The setter boxes as a double, which matches what the getter unboxes.
      set => _propertyAngle.Value = (double)value;
    }

    public RuntimeContentObject GetRuntimeContentObject()
    {
      return _runtimeContentObject;
    }
  }
}
