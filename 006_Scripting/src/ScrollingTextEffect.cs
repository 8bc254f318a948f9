/*
 * Exposes a scrolling text effect content object to scripts through typed members for motion,
 * text, font styling and rendering options. The constructor resolves every property handle once
 * from the wrapped object. After that, each getter unboxes or casts the handle's Value and each
 * setter assigns straight to it. The wrapper keeps no values of its own.
 */
using Torverex.Content.Model;
using Torverex.Content.Model.IntensityEffects;
using Torverex.Content.Model.IntensityEffects.Effects;
using Torverex.Scripting.Compatibility;

namespace Scripting
{
  /// <summary>
  /// Defines a scrolling text effect.
  /// </summary>
  public class ScrollingTextEffect : IScrollingTextEffect
  {
    private readonly RuntimeContentObject _runtimeContentObject;

    private readonly RuntimeProperty _propertyIdentifier;
    private readonly RuntimeProperty _propertyDisplayName;
    private readonly RuntimeProperty _propertyVelocity;
    private readonly RuntimeProperty _propertyChainPaddingFactor;
    private readonly RuntimeProperty _propertyText;
    private readonly RuntimeProperty _propertyFont;
    private readonly RuntimeProperty _propertyBold;
    private readonly RuntimeProperty _propertyItalic;
    private readonly RuntimeProperty _propertyResolution;
    private readonly RuntimeProperty _propertyMode;
    private readonly RuntimeProperty _propertySize;
    private readonly RuntimeProperty _propertyAntiAlias;

    public ScrollingTextEffect(RuntimeContentObject runtimeContentObject)
    {
      _runtimeContentObject = runtimeContentObject;

      // Twelve lookups run once here, so a property the content object gains later is not seen by
      // this wrapper.
      _propertyIdentifier = _runtimeContentObject.FindPropertyByIdentifier("Identifier");
      _propertyDisplayName = _runtimeContentObject.FindPropertyByIdentifier("DisplayName");
      _propertyVelocity = _runtimeContentObject.FindPropertyByIdentifier("Velocity");
      _propertyChainPaddingFactor = _runtimeContentObject.FindPropertyByIdentifier("ChainPaddingFactor");
      _propertyText = _runtimeContentObject.FindPropertyByIdentifier("Text");
      _propertyFont = _runtimeContentObject.FindPropertyByIdentifier("Font");
      _propertyBold = _runtimeContentObject.FindPropertyByIdentifier("Bold");
      _propertyItalic = _runtimeContentObject.FindPropertyByIdentifier("Italic");
      _propertyResolution = _runtimeContentObject.FindPropertyByIdentifier("Resolution");
      _propertyMode = _runtimeContentObject.FindPropertyByIdentifier("Mode");
      _propertySize = _runtimeContentObject.FindPropertyByIdentifier("Size");
      _propertyAntiAlias = _runtimeContentObject.FindPropertyByIdentifier("AntiAlias");
    }

    public RuntimeContentObject RuntimeContentObject => _runtimeContentObject;

    /// <summary>
    /// Both identity members are read-only here; a null Value reads as null through the string
    /// cast.
    /// </summary>
    public string Identifier => (string)_propertyIdentifier.Value;

    public string DisplayName => (string)_propertyDisplayName.Value;

    public double Velocity
    {
      // Velocity, ChainPaddingFactor and Size unbox to double, so their Values must be boxed
      // doubles; a boxed int throws InvalidCastException.
      get => (double)_propertyVelocity.Value;
      set => _propertyVelocity.Value = (double)value;
    }

    public double ChainPaddingFactor
    {
      get => (double)_propertyChainPaddingFactor.Value;
      set => _propertyChainPaddingFactor.Value = (double)value;
    }

    public string Text
    {
      // Text and Font are plain strings, and assigning null passes null on to the property.
      get => (string)_propertyText.Value;
      set => _propertyText.Value = value;
    }

    public string Font
    {
      get => (string)_propertyFont.Value;
      set => _propertyFont.Value = value;
    }

    public bool Bold
    {
      // Bold and Italic each need a boxed bool, and a null Value throws here.
      get => (bool)_propertyBold.Value;
      set => _propertyBold.Value = value;
    }

    public bool Italic
    {
      get => (bool)_propertyItalic.Value;
      set => _propertyItalic.Value = value;
    }

    public int Resolution
    {
      // Resolution unboxes to int, so a boxed long or double in the Value throws
      // InvalidCastException; the setter boxes an int.
      get => (int)_propertyResolution.Value;
      set => _propertyResolution.Value = value;
    }

    public RunningTextRenderModes Mode
    {
      // Mode is stored as the boxed RunningTextRenderModes value and cast back on read.
      get => (RunningTextRenderModes)_propertyMode.Value;
      set => _propertyMode.Value = value;
    }

    public double Size
    {
      get => (double)_propertySize.Value;
      set => _propertySize.Value = (double)value;
    }

    public bool AntiAlias
    {
      get => (bool)_propertyAntiAlias.Value;
      set => _propertyAntiAlias.Value = value;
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
