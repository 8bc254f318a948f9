/*
 * Stores two render settings for a Wave3D canvas, a clock divider and a vertical-sync flag, and
 * raises each one's change event only when its value actually changes.
 */
using Sympholight.Interfaces.Wave3D.Config;
using System;

namespace Sympholight.Wave3D.Config
{
  class WaveGraphicsConfig : WaveBaseSubConfig, IWaveGraphicsConfig
  {
    #region Private Member Objects

    private int _clockDivider;
    private bool _vSync;

    #endregion

    #region Constructors

    public WaveGraphicsConfig(IWaveCanvasConfiguration rootConfiguration)
      : base(rootConfiguration)
    {
    }

    #endregion

    #region IWaveGraphicsConfig Implementation

    #region Events

    /// <summary>
    /// The ClockDividerChanged event.
    /// </summary>
    public event EventHandler ClockDividerChanged;

    /// <summary>
    /// The VsyncChanged event.
    /// </summary>
    public event EventHandler VsyncChanged;

    #endregion

    #region Properties

    /// <summary>
    /// The clock divider property.
    /// </summary>
    public int ClockDivider
    {
      get { return _clockDivider; }
      set
      {
        // Value comparison on int, so the event fires only on a real change. The field starts at 0
        // and no range is enforced, so zero or negative values are stored and announced as given.
        if (_clockDivider.Equals(value)) return;
        _clockDivider = value;
        ClockDividerChanged?.Invoke(this, new EventArgs());
      }
    }

    /// <summary>
    /// The Vsync property.
    /// </summary>
    public bool Vsync
    {
      get { return _vSync; }
      set
      {
        // Vsync starts false, so assigning false before any true raises nothing.
        if (_vSync.Equals(value)) return;
        _vSync = value;
        VsyncChanged?.Invoke(this, new EventArgs());
      }
    }


    #endregion

    #endregion

  }
}
