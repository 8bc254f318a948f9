/*
 * Presents a clipping intensity effect content object to scripts as typed members: a mapped effect
 * reference plus offset and size pairs along X and Y. The constructor resolves every property
 * handle once from the wrapped object. Each accessor then reads or writes that handle's Value
 * directly, so the wrapper holds no copies of the values. GetRuntimeContentObject and the
 * RuntimeContentObject property return the same instance.
 */
using Torverex.Content.Model;
using Torverex.Content.Model.IntensityEffects;
using Torverex.Content.Model.IntensityEffects.Effects;
using Torverex.Scripting.Compatibility;
using Torverex.Utils;

namespace Scripting
{
  /// <summary>
  /// Defines a clipping intensity effect.
  /// </summary>
  public class ClippingIntensityEffect : IClippingIntensityEffect
  {
    private readonly RuntimeContentObject _runtimeContentObject;

    private readonly RuntimeProperty _propertyIdentifier;
    private readonly RuntimeProperty _propertyDisplayName;
    private readonly RuntimeProperty _propertyMappedEffect;
    private readonly RuntimeProperty _propertyOffsetX;
    private readonly RuntimeProperty _propertyOffsetY;
    private readonly RuntimeProperty _propertySizeX;
    private readonly RuntimeProperty _propertySizeY;

    public ClippingIntensityEffect(RuntimeContentObject runtimeContentObject)
    {
      _runtimeContentObject = runtimeContentObject;

      // Handles are looked up once; a wrapper keeps whatever these lookups returned for its whole
      // lifetime.
      _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
      _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
      _propertyMappedEffect = _runtimeContentObject.FindPropertyByIdentifier("MappedEffect");
      _propertyOffsetX = _runtimeContentObject.FindPropertyByIdentifier("OffsetX");
      _propertyOffsetY = _runtimeContentObject.FindPropertyByIdentifier("OffsetY");
      _propertySizeX = _runtimeContentObject.FindPropertyByIdentifier("SizeX");
      _propertySizeY = _runtimeContentObject.FindPropertyByIdentifier("SizeY");
    }

    public RuntimeContentObject RuntimeContentObject => _runtimeContentObject;

    public string Identifier => (string)_propertyIdentifier.Value;

    public string DisplayName => (string)_propertyDisplayName.Value;

    public RuntimeContentObject MappedEffect
    {
      // Reads the nested content object the clip works on; a null Value gives null.
      get => (RuntimeContentObject)_propertyMappedEffect.Value;
      set => _propertyMappedEffect.Value = value;
    }

    public double OffsetX
    {
      // The getter unboxes, so the Value must hold a boxed double. A boxed int such as 5 throws
      // InvalidCastException instead of reading as 5.0.
      get => (double)_propertyOffsetX.Value;
      // The setter stores the value boxed as a double, which is the exact type the getter needs.
      set => _propertyOffsetX.Value = (double)value;
    }

    public double OffsetY
    {
      get => (double)_propertyOffsetY.Value;
      set => _propertyOffsetY.Value = (double)value;
    }

    public double SizeX
    {
      get => (double)_propertySizeX.Value;
      set => _propertySizeX.Value = (double)value;
    }

    public double SizeY
    {
      get => (double)_propertySizeY.Value;
      set => _propertySizeY.Value = (double)value;
    }

    public RuntimeContentObject GetRuntimeContentObject()
    {
      return _runtimeContentObject;
    }
  }
}
