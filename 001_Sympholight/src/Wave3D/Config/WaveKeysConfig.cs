using Sympholight.Interfaces.Wave3D.Config;
using System;

namespace Sympholight.Wave3D.Config
{
  /// <summary>
  /// Class <see cref="WaveKeysConfig">WaveKeysConfig</see> is a keyholder class.
  /// </summary>
  class WaveKeysConfig : WaveBaseSubConfig, IWaveKeysConfig
  {
    #region Private Member Objects

    /// <summary>
    /// Keys are typed as object and compared with Equals. Boxed numbers or strings with equal
    /// content therefore count as the same key and raise no event.
    /// </summary>
    private object _daliBallastKey;
    private object _daliInputKey;
    private object _intensityKey;
    private object _proPhotoColorKey;
    private object _rgbwColorKey;
    private object _symplTraceKey;

    #endregion

    #region Constructors

    public WaveKeysConfig(IWaveCanvasConfiguration rootConfiguration)
      : base(rootConfiguration)
    {
    }

    #endregion

    #region IWaveKeysConfig Implementation

    #region Events

    /// <summary>
    /// The DaliBallastKeyChanged event.
    /// </summary>
    public event EventHandler DaliBallastKeyChanged;

    /// <summary>
    /// The DaliInputKeyChanged event.
    /// </summary>
    public event EventHandler DaliInputKeyChanged;

    /// <summary>
    /// The IntensityKeyChanged event.
    /// </summary>
    public event EventHandler IntensityKeyChanged;

    /// <summary>
    /// The ProPhotoColorKeyChanged event.
    /// </summary>
    public event EventHandler ProPhotoColorKeyChanged;

    /// <summary>
    /// The RgbwColorKeyChanged event.
    /// </summary>
    public event EventHandler RgbwColorKeyChanged;

    /// <summary>
    /// The SymplTraceKeyChanged event.
    /// </summary>
    public event EventHandler SymplTraceKeyChanged;

    #endregion

    #region Properties

    public object DaliBallastKey
    {
      get { return _daliBallastKey; }
      set
      {
        // When the stored key is null, any assignment raises the event, including a second
        // assignment of null. Once a key is set, only a value that is not equal to it notifies.
        if (_daliBallastKey != null && _daliBallastKey.Equals(value)) return;
        _daliBallastKey = value;
        DaliBallastKeyChanged?.Invoke(this, new EventArgs());
      }
    }

    public object DaliInputKey
    {
      get { return _daliInputKey; }
      set
      {
        if (_daliInputKey != null && _daliInputKey.Equals(value)) return;
        _daliInputKey = value;
        DaliInputKeyChanged?.Invoke(this, new EventArgs());
      }
    }

    /// <summary>
    /// Key for Timeline intensity values.
    /// </summary>
    public object IntensityKey
    {
      get { return _intensityKey; }
      set
      {
        // Listeners that look up timeline intensity values by this key must re-fetch when
        // IntensityKeyChanged fires, because the new key is not passed in the event arguments.
        if (_intensityKey != null && _intensityKey.Equals(value)) return;
        _intensityKey = value;
        IntensityKeyChanged?.Invoke(this, new EventArgs());
      }
    }

    /// <summary>
    /// Key for Timeline PhotoColor (ProPhoto RGB) color values.
    /// </summary>
    public object ProPhotoColorKey
    {
      get { return _proPhotoColorKey; }
      set
      {
        if (_proPhotoColorKey != null && _proPhotoColorKey.Equals(value)) return;
        _proPhotoColorKey = value;
        ProPhotoColorKeyChanged?.Invoke(this, new EventArgs());
      }
    }

    /// <summary>
    /// Key for Timeline RGBW Color values.
    /// </summary>
    public object RgbwColorKey
    {
      get { return _rgbwColorKey; }
      set
      {
        if (_rgbwColorKey != null && _rgbwColorKey.Equals(value)) return;
        _rgbwColorKey = value;
        RgbwColorKeyChanged?.Invoke(this, new EventArgs());
      }
    }

    /// <summary>
    /// Key for Timeline SymplTrace values.
    /// </summary>
    public object SymplTraceKey
    {
      get { return _symplTraceKey; }
      set
      {
        if (_symplTraceKey != null && _symplTraceKey.Equals(value)) return;
        _symplTraceKey = value;
        // This setter passes EventArgs.Empty where the others allocate new EventArgs. Handlers
        // receive an argument with no data either way.
        SymplTraceKeyChanged?.Invoke(this, EventArgs.Empty);
      }
    }

    #endregion

    #endregion
  }
}
