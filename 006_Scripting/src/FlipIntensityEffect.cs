/*
 * Wraps a flip intensity effect content object, exposing the effect it maps and two flip flags as
 * typed members. The constructor finds each property once by identifier. The getters and setters
 * then go straight to those properties' Values, with no cached copy in between.
 */
using Torverex.Content.Model;
using Torverex.Content.Model.IntensityEffects;
using Torverex.Content.Model.IntensityEffects.Effects;
using Torverex.Scripting.Compatibility;
using Torverex.Utils;

namespace Scripting
{
  /// <summary>
  /// Defines a flip intensity effect.
  /// </summary>
  public class FlipIntensityEffect : IFlipIntensityEffect
  {
    private readonly RuntimeContentObject _runtimeContentObject;

    private readonly RuntimeProperty _propertyIdentifier;
    private readonly RuntimeProperty _propertyDisplayName;
    private readonly RuntimeProperty _propertyMappedEffect;
    private readonly RuntimeProperty _propertyFlipHorizontally;
    private readonly RuntimeProperty _propertyFlipVertically;

    public FlipIntensityEffect(RuntimeContentObject runtimeContentObject)
    {
      _runtimeContentObject = runtimeContentObject;

      _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
      _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
      _propertyMappedEffect = _runtimeContentObject.FindPropertyByIdentifier("MappedEffect");
      _propertyFlipHorizontally = _runtimeContentObject.FindPropertyByIdentifier("FlipHorizontally");
      _propertyFlipVertically = _runtimeContentObject.FindPropertyByIdentifier("FlipVertically");
    }

    public RuntimeContentObject RuntimeContentObject => _runtimeContentObject;

    public string Identifier => (string)_propertyIdentifier.Value;

    public string DisplayName => (string)_propertyDisplayName.Value;

    public RuntimeContentObject MappedEffect
    {
      // Reads the nested MappedEffect object; a null Value reads as null, and a Value of any other
      // type throws on the cast.
      get => (RuntimeContentObject)_propertyMappedEffect.Value;
      set => _propertyMappedEffect.Value = value;
    }

    public bool FlipHorizontally
    {
      // Each flag is stored as its own boxed bool, so a null Value makes this getter throw.
      get => (bool)_propertyFlipHorizontally.Value;
      set => _propertyFlipHorizontally.Value = value;
    }

    public bool FlipVertically
    {
      // This setter writes only the FlipVertically handle, so it leaves FlipHorizontally as it
      // was.
      get => (bool)_propertyFlipVertically.Value;
      set => _propertyFlipVertically.Value = value;
    }

    /// <summary>
    /// Returns the same instance that the RuntimeContentObject property exposes.
    /// </summary>
    public RuntimeContentObject GetRuntimeContentObject()
    {
      return _runtimeContentObject;
    }
  }
}
