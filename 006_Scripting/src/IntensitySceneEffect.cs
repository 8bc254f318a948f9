/*
 * Wraps an intensity scene effect content object whose only settable member is a reference to a
 * scene object. The constructor resolves the Identifier, DisplayName and Scene properties once.
 * The Scene accessor reads and writes through that handle on each call.
 */
using Torverex.Content.Model;
using Torverex.Content.Model.IntensityEffects;
using Torverex.Content.Model.IntensityEffects.Effects;
using Torverex.Scripting.Compatibility;
using Torverex.Utils;

namespace Scripting
{
  /// <summary>
  /// Defines an intensity scene effect.
  /// </summary>
  public class IntensitySceneEffect : IIntensitySceneEffect
  {
    private readonly RuntimeContentObject _runtimeContentObject;

    private readonly RuntimeProperty _propertyIdentifier;
    private readonly RuntimeProperty _propertyDisplayName;
    private readonly RuntimeProperty _propertyScene;

    public IntensitySceneEffect(RuntimeContentObject runtimeContentObject)
    {
      _runtimeContentObject = runtimeContentObject;

      _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
      _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
      // Scene is the only handle with a setter; Identifier and DisplayName stay read-only through
      // this class.
      _propertyScene = _runtimeContentObject.FindPropertyByIdentifier("Scene");
    }

    public RuntimeContentObject RuntimeContentObject => _runtimeContentObject;

    public string Identifier => (string)_propertyIdentifier.Value;

    public string DisplayName => (string)_propertyDisplayName.Value;

    public RuntimeContentObject Scene
    {
      // The scene comes back as a plain RuntimeContentObject, not a typed wrapper, and a null
      // Value gives null.
      get => (RuntimeContentObject)_propertyScene.Value;
      set => _propertyScene.Value = value;
    }

    public RuntimeContentObject GetRuntimeContentObject()
    {
      return _runtimeContentObject;
    }
  }
}
