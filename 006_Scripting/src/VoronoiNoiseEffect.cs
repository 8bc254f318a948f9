/*
 * Wraps a Voronoi noise effect content object, exposing its noise settings as typed members: two
 * enum choices and a flag. Property handles are resolved once in the constructor. Each accessor
 * then reads or writes that handle's Value on the wrapped object without keeping a copy.
 */
using Torverex.Content.Model;
using Torverex.Content.Model.IntensityEffects;
using Torverex.Content.Model.IntensityEffects.Effects;
using Torverex.Scripting.Compatibility;
using Torverex.Utils;

namespace Scripting
{
  /// <summary>
  /// Defines a voronoi noise effect.
  /// </summary>
  public class VoronoiNoiseEffect : IVoronoiNoiseEffect
  {
    private readonly RuntimeContentObject _runtimeContentObject;

    private readonly RuntimeProperty _propertyIdentifier;
    private readonly RuntimeProperty _propertyDisplayName;
    private readonly RuntimeProperty _propertyDistanceFunction;
    private readonly RuntimeProperty _propertyKind;
    private readonly RuntimeProperty _propertyBalanced;

    public VoronoiNoiseEffect(RuntimeContentObject runtimeContentObject)
    {
      _runtimeContentObject = runtimeContentObject;

      // Lookups happen only here, so each handle is fixed for this wrapper's lifetime.
      _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
      _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
      _propertyDistanceFunction = _runtimeContentObject.FindPropertyByIdentifier("DistanceFunction");
      _propertyKind = _runtimeContentObject.FindPropertyByIdentifier("Kind");
      _propertyBalanced = _runtimeContentObject.FindPropertyByIdentifier("Balanced");
    }

    public RuntimeContentObject RuntimeContentObject => _runtimeContentObject;

    public string Identifier => (string)_propertyIdentifier.Value;

    public string DisplayName => (string)_propertyDisplayName.Value;

    public VoronoiDistanceMetric DistanceFunction
    {
      // The metric is stored as the boxed VoronoiDistanceMetric value and cast back on read.
      get => (VoronoiDistanceMetric)_propertyDistanceFunction.Value;
      set => _propertyDistanceFunction.Value = value;
    }

    public VoronoiNoiseKind Kind
    {
      // Kind works the same way with VoronoiNoiseKind.
      get => (VoronoiNoiseKind)_propertyKind.Value;
      set => _propertyKind.Value = value;
    }

    public bool Balanced
    {
      // Balanced unboxes to bool, so a null Value throws rather than reading as false.
      get => (bool)_propertyBalanced.Value;
      set => _propertyBalanced.Value = value;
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
