/*
 * Wraps a simplex noise effect content object, exposing its noise parameters to scripts as typed
 * members. The constructor resolves each property handle once. Every accessor then reads or writes
 * the handle's Value on the wrapped object, and no value is kept in this class. The members use
 * three numeric types, and each getter's unboxing cast needs the Value to hold exactly its
 * member's type.
 */
using Torverex.Content.Model;
using Torverex.Content.Model.IntensityEffects;
using Torverex.Scripting.Compatibility;
using Torverex.Utils;

namespace Scripting
{
  /// <summary>
  /// Defines a simplex noise effect.
  /// </summary>
  public class SimplexNoiseEffect : ISimplexNoiseEffect
  {
    private readonly RuntimeContentObject _runtimeContentObject;

    private readonly RuntimeProperty _propertyIdentifier;
    private readonly RuntimeProperty _propertyDisplayName;
    private readonly RuntimeProperty _propertyFrequency;
    private readonly RuntimeProperty _propertyAmplitude;
    private readonly RuntimeProperty _propertyPersistence;
    private readonly RuntimeProperty _propertyOctaves;
    private readonly RuntimeProperty _propertyLacunarity;
    private readonly RuntimeProperty _propertyOffset;
    private readonly RuntimeProperty _propertySpeed;

    public SimplexNoiseEffect(RuntimeContentObject runtimeContentObject)
    {
      _runtimeContentObject = runtimeContentObject;

      // Handles are resolved only here, once per wrapper, and are reused by every accessor.
      _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
      _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
      _propertyFrequency = _runtimeContentObject.FindPropertyByIdentifier("Frequency");
      _propertyAmplitude = _runtimeContentObject.FindPropertyByIdentifier("Amplitude");
      _propertyPersistence = _runtimeContentObject.FindPropertyByIdentifier("Persistence");
      _propertyOctaves = _runtimeContentObject.FindPropertyByIdentifier("Octaves");
      _propertyLacunarity = _runtimeContentObject.FindPropertyByIdentifier("Lacunarity");
      _propertyOffset = _runtimeContentObject.FindPropertyByIdentifier("Offset");
      _propertySpeed = _runtimeContentObject.FindPropertyByIdentifier("Speed");
    }

    public RuntimeContentObject RuntimeContentObject => _runtimeContentObject;

    public string Identifier => (string)_propertyIdentifier.Value;

    public string DisplayName => (string)_propertyDisplayName.Value;

    public double Frequency
    {
      // Doubles must be stored boxed as double; a boxed int such as 2 throws on unboxing instead
      // of reading as 2.0.
      get => (double)_propertyFrequency.Value;
      set => _propertyFrequency.Value = (double)value;
    }

    public double Amplitude
    {
      get => (double)_propertyAmplitude.Value;
      set => _propertyAmplitude.Value = (double)value;
    }

    public double Persistence
    {
      get => (double)_propertyPersistence.Value;
      set => _propertyPersistence.Value = (double)value;
    }

    public int Octaves
    {
      // Octaves is the only int here, and it unboxes to int, so a boxed double in the Value
      // throws.
      get => (int)_propertyOctaves.Value;
      set => _propertyOctaves.Value = value;
    }

    public double Lacunarity
    {
      get => (double)_propertyLacunarity.Value;
      set => _propertyLacunarity.Value = (double)value;
    }

    public float Offset
    {
      // Offset is a float, unlike the other numeric members. A boxed double, even 0.0, throws on
      // this unboxing cast, and the setter boxes as float.
      get => (float)_propertyOffset.Value;
      set => _propertyOffset.Value = (float)value;
    }

    public double Speed
    {
      // Speed follows the double rule above, and the setter boxes as double to match the getter.
      get => (double)_propertySpeed.Value;
      set => _propertySpeed.Value = (double)value;
    }

    /// <summary>
    /// Returns the wrapped instance, the same one the RuntimeContentObject property gives.
    /// </summary>
    public RuntimeContentObject GetRuntimeContentObject()
    {
      return _runtimeContentObject;
    }
  }
}
