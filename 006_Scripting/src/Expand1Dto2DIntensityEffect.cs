/*
 * Gives scripts typed access to a content object that expands a one-dimensional intensity effect
 * to two dimensions. It holds a reference to that 1D effect and a ratio usage setting. Property
 * handles are resolved once in the constructor, and every accessor works through them on the
 * wrapped object.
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
  /// Defines an expand 1d to 2d effect.
  /// </summary>
  public class Expand1Dto2DIntensityEffect : ISpan1DTo2DIntensityEffect
  {
    private readonly RuntimeContentObject _runtimeContentObject;

    private readonly RuntimeProperty _propertyIdentifier;
    private readonly RuntimeProperty _propertyDisplayName;
    private readonly RuntimeProperty _property_1DEffect;
    private readonly RuntimeProperty _propertyRatio;

    public Expand1Dto2DIntensityEffect(RuntimeContentObject runtimeContentObject)
    {
      _runtimeContentObject = runtimeContentObject;

      _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
      _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
      // The key keeps the leading underscore of the member name _1DEffect.
      _property_1DEffect = _runtimeContentObject.FindPropertyByIdentifier("_1DEffect");
      _propertyRatio = _runtimeContentObject.FindPropertyByIdentifier("Ratio");
    }

    public RuntimeContentObject RuntimeContentObject => _runtimeContentObject;

    public string Identifier => (string)_propertyIdentifier.Value;

    public string DisplayName => (string)_propertyDisplayName.Value;

    public RuntimeContentObject _1DEffect
    {
      // Returns the nested 1D effect object, or null when the Value is null.
      get => (RuntimeContentObject)_property_1DEffect.Value;
      set => _property_1DEffect.Value = value;
    }

    public RatioUsages Ratio
    {
      // Setting stores the enum boxed; reading casts it back to RatioUsages.
      get => (RatioUsages)_propertyRatio.Value;
      set => _propertyRatio.Value = value;
    }

    public RuntimeContentObject GetRuntimeContentObject()
    {
      return _runtimeContentObject;
    }
  }
}
