/*
 * Stores per-instance settings for a DALI input device as entries in the inherited _properties
 * store. Each key is the instance prefix from CreatePropIdInpInstancePrefix combined with a
 * property id. Every setter first checks that the instance number indexes into the type array
 * given to the constructor. Type-specific setters also require the entry at that index to match;
 * on failure they return false and write nothing. The push-button and occupancy event-filter
 * setters pack their flags into a bit mask and pass it to the generic event-filter setter.
 */
using Torverex.Contracts.Dali;
using Torverex.Dali;

namespace SympholightCore.DaliSL
{
  public class DaliInputConfiguration : DaliDeviceConfiguration, IDaliInputConfiguration
  {
    /// <summary>
    /// Upper clamp for the poll rate before it is multiplied by 1000: 4294966 * 1000 =
    /// 4,294,966,000, which still fits below uint.MaxValue (4,294,967,295).
    /// </summary>
    const uint MaxInstanceValuePollRate = 4294966u;

    /// <summary>
    /// Index is the instance number and each element is that instance's type; the array reference
    /// is kept as passed, so Instances returns the caller's own array.
    /// </summary>
    readonly InputInstanceTypes[] _instances;

    #region public api

    public DaliInputConfiguration(InputInstanceTypes[] instances)
      : base(DaliDeviceTypes.INP)
    {
      _instances = instances;
    }

    public InputInstanceTypes[] Instances => _instances;

    /// <summary>
    /// Valid for any instance type. Values above the limit are clamped, and the stored value is
    /// value * 1000, so 5 is stored as 5000.
    /// </summary>
    public bool SetInstanceValueRefreshRate(byte instanceNo, uint value)
    {
      if (!IsValidInstance(instanceNo)) return false;
      if (value > MaxInstanceValuePollRate)
        value = MaxInstanceValuePollRate;
      var prop = DaliDevicePropertyIds.CreatePropIdInpInstancePrefix(instanceNo)
        + DaliDevicePropertyIds.PropIdInpInstanceValuePollRateInMs;
      _properties[prop] = value * 1000;
      return true;
    }

    /// <summary>
    /// Writes the raw mask unchanged for any valid instance; the two typed filter setters below
    /// also end up here.
    /// </summary>
    public bool SetInstanceEventFilter(byte instanceNo, uint filter)
    {
      if (!IsValidInstance(instanceNo)) return false;
      var prop = DaliDevicePropertyIds.CreatePropIdInpInstancePrefix(instanceNo) + DaliDevicePropertyIds.PropIdInpInstanceEventFilter;
      _properties[prop] = filter;
      return true;
    }

    /// <summary>
    /// Accepted only for instances whose type is LightSensor; the byte is stored as given. The
    /// three light-sensor setters below follow the same pattern with other property ids.
    /// </summary>
    public bool SetLightSensorReportTimer(byte instanceNo, byte value)
    {
      if (!IsValidInstance(instanceNo, InputInstanceTypes.LightSensor)) return false;
      var prop = DaliDevicePropertyIds.CreatePropIdInpInstancePrefix(instanceNo)
        + DaliDevicePropertyIds.PropIdInpInstanceLsReportTimer;
      _properties[prop] = value;
      return true;
    }

    public bool SetLightSensorHysteresis(byte instanceNo, byte value)
    {
      if (!IsValidInstance(instanceNo, InputInstanceTypes.LightSensor)) return false;
      var prop = DaliDevicePropertyIds.CreatePropIdInpInstancePrefix(instanceNo)
        + DaliDevicePropertyIds.PropIdInpInstanceLsHysteresis;
      _properties[prop] = value;
      return true;
    }

    public bool SetLightSensorDeadtimeTimer(byte instanceNo, byte value)
    {
      if (!IsValidInstance(instanceNo, InputInstanceTypes.LightSensor)) return false;
      var prop = DaliDevicePropertyIds.CreatePropIdInpInstancePrefix(instanceNo)
        + DaliDevicePropertyIds.PropIdInpInstanceLsDeadtimeTimer;
      _properties[prop] = value;
      return true;
    }

    public bool SetLightSensorHysteresisMin(byte instanceNo, byte value)
    {
      if (!IsValidInstance(instanceNo, InputInstanceTypes.LightSensor)) return false;
      var prop = DaliDevicePropertyIds.CreatePropIdInpInstancePrefix(instanceNo)
        + DaliDevicePropertyIds.PropIdInpInstanceLsHysteresisMin;
      _properties[prop] = value;
      return true;
    }

    /// <summary>
    /// Accepted only for PushButton instances; this and the next three timers store the byte
    /// without conversion.
    /// </summary>
    public bool SetPushButtonShortTimer(byte instanceNo, byte value)
    {
      if (!IsValidInstance(instanceNo, InputInstanceTypes.PushButton)) return false;
      var prop = DaliDevicePropertyIds.CreatePropIdInpInstancePrefix(instanceNo)
        + DaliDevicePropertyIds.PropIdInpInstancePbShortTimer;
      _properties[prop] = value;
      return true;
    }

    public bool SetPushButtonDoubleTimer(byte instanceNo, byte value)
    {
      if (!IsValidInstance(instanceNo, InputInstanceTypes.PushButton)) return false;
      var prop = DaliDevicePropertyIds.CreatePropIdInpInstancePrefix(instanceNo)
        + DaliDevicePropertyIds.PropIdInpInstancePbDoubleTimer;
      _properties[prop] = value;
      return true;
    }

    public bool SetPushButtonRepeatTimer(byte instanceNo, byte value)
    {
      if (!IsValidInstance(instanceNo, InputInstanceTypes.PushButton)) return false;
      var prop = DaliDevicePropertyIds.CreatePropIdInpInstancePrefix(instanceNo)
        + DaliDevicePropertyIds.PropIdInpInstancePbRepeatTimer;
      _properties[prop] = value;
      return true;
    }

    public bool SetPushButtonStuckTimer(byte instanceNo, byte value)
    {
      if (!IsValidInstance(instanceNo, InputInstanceTypes.PushButton)) return false;
      var prop = DaliDevicePropertyIds.CreatePropIdInpInstancePrefix(instanceNo)
        + DaliDevicePropertyIds.PropIdInpInstancePbStuckTimer;
      _properties[prop] = value;
      return true;
    }

    /// <summary>
    /// Bits from low to high: released 1, pressed 2, short 4, double 8, long start 16, long repeat
    /// 32, long stop 64, stuck/free 128. For example, short plus double gives 4 | 8 = 12. The
    /// result of SetInstanceEventFilter is not needed, because the instance has already passed the
    /// stricter type check.
    /// </summary>
    public bool SetPushButtonEventFilter(byte instanceNo, bool onButtonReleased, bool onButtonPressed,
      bool onShortPress, bool onDoublePress, bool onLongPressStart, bool onLongPressRepeat, bool onLongPressStop,
      bool onButtonStuckOrFree)
    {
      if (!IsValidInstance(instanceNo, InputInstanceTypes.PushButton)) return false;
      uint prop = 0;
      prop |= (uint)(onButtonReleased ? 1 : 0);
      prop |= (uint)(onButtonPressed ? 2 : 0);
      prop |= (uint)(onShortPress ? 4 : 0);
      prop |= (uint)(onDoublePress ? 8 : 0);
      prop |= (uint)(onLongPressStart ? 16 : 0);
      prop |= (uint)(onLongPressRepeat ? 32 : 0);
      prop |= (uint)(onLongPressStop ? 64 : 0);
      prop |= (uint)(onButtonStuckOrFree ? 128 : 0);
      SetInstanceEventFilter(instanceNo, prop);
      return true;
    }

    /// <summary>
    /// Accepted only for OccupancySensor instances; the byte is stored as given, like the other
    /// occupancy timers.
    /// </summary>
    public bool SetOccupancySensorHoldTimer(byte instanceNo, byte value)
    {
      if (!IsValidInstance(instanceNo, InputInstanceTypes.OccupancySensor)) return false;
      var prop = DaliDevicePropertyIds.CreatePropIdInpInstancePrefix(instanceNo)
        + DaliDevicePropertyIds.PropIdInpInstanceOsHoldTimer;
      _properties[prop] = value;
      return true;
    }

    public bool SetOccupancySensorReportTimer(byte instanceNo, byte value)
    {
      if (!IsValidInstance(instanceNo, InputInstanceTypes.OccupancySensor)) return false;
      var prop = DaliDevicePropertyIds.CreatePropIdInpInstancePrefix(instanceNo)
        + DaliDevicePropertyIds.PropIdInpInstanceOsReportTimer;
      _properties[prop] = value;
      return true;
    }

    public bool SetOccupancySensorDeadtimeTimer(byte instanceNo, byte value)
    {
      if (!IsValidInstance(instanceNo, InputInstanceTypes.OccupancySensor)) return false;
      var prop = DaliDevicePropertyIds.CreatePropIdInpInstancePrefix(instanceNo)
        + DaliDevicePropertyIds.PropIdInpInstanceOsDeadtimeTimer;
      _properties[prop] = value;
      return true;
    }

    /// <summary>
    /// Bits: occupied 1, vacant 2, repeat 4, movement 8, no movement 16. For example, occupied plus
    /// vacant gives 3; the upper bits stay zero.
    /// </summary>
    public bool SetOccupancySensorEventFilter(byte instanceNo, bool onOccupied, bool onVacant, bool onRepeat,
      bool onMovement, bool onNoMovement)
    {
      if (!IsValidInstance(instanceNo, InputInstanceTypes.OccupancySensor)) return false;
      uint prop = 0;
      prop |= (uint)(onOccupied ? 1 : 0);
      prop |= (uint)(onVacant ? 2 : 0);
      prop |= (uint)(onRepeat ? 4 : 0);
      prop |= (uint)(onMovement ? 8 : 0);
      prop |= (uint)(onNoMovement ? 16 : 0);
      SetInstanceEventFilter(instanceNo, prop);
      return true;
    }
    #endregion

    /// <summary>
    /// An instance number is valid only if it is below the array length, so an empty array rejects
    /// every number.
    /// </summary>
    bool IsValidInstance(byte instanceNo)
    {
      return Instances.Length > instanceNo;
    }

    /// <summary>
    /// Requires both an in-range index and an exact type match at that index.
    /// </summary>
    bool IsValidInstance(byte instanceNo, InputInstanceTypes type)
    {
      if (!IsValidInstance(instanceNo)) return false;
      return Instances[instanceNo] == type;
    }
  }
}
