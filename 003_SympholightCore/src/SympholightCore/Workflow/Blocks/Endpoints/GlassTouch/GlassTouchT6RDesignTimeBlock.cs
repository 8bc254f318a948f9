/*
 * Keeps the ports of a six-button touch panel block in step with its design-time properties. The
 * constructor marks the play/pause button as a toggle button and ranks every known port
 * identifier. OnPropertyChanged then swaps the play/pause ports between toggle-style (on/off) and
 * push-style (short, long start, long stop, double press) ports, clamps the jog increment bounds
 * against each other, and adds or removes the jog offset port. New play/pause ports are placed by
 * rank, so they land next to the matching ports of the numbered buttons.
 */
namespace SympholightCore.Workflow.Blocks.Endpoints.GlassTouch;

using System;
using System.Collections.Generic;
using SympholightCore.Workflow.Blocks.Endpoints.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

internal sealed class GlassTouchT6RDesignTimeBlock : GlassTouchDesignTimeBlock
{
  public GlassTouchT6RDesignTimeBlock(IDesignTimeWorkflowModel model,
                                      string tag,
                                      string targetId,
                                      double x,
                                      double y,
                                      Guid typeKey,
                                      Guid id,
                                      WorkflowScheduleModes mode,
                                      Guid scheduler)
    : base(model,
           GlassTouchT6RBlock.Type,
           tag,
           targetId,
           x,
           y,
           typeKey,
           id,
           mode,
           scheduler)
  {
    SetPropertyValue(GlassTouchT6RBlock.ButtonPlayPauseIsToggleButton, true);

    // Both Show methods read ranks from _portSortOrder, so the ranks are filled in here while the
    // block is built.
    InitializePortSortOrder();
  }

  protected override void OnPropertyChanged(IDesignTimeBlockProperty property)
  {
    if (property.Descriptor == GlassTouchT6RBlock.ButtonPlayPauseIsToggleButton)
    {
      // The value arrives as object and is unboxed to bool: true shows the toggle on/off ports,
      // false shows the four push-style ports.
      bool isToggleButton = (bool)property.Value;
      if (isToggleButton == true)
      {
        ShowToggleButtonPorts();
      }
      else
      {
        ShowPushButtonPorts();
      }
    }
    else if (property.Descriptor == GlassTouchT6RBlock.PropertyJogIncrementMinValue)
    {
      // Min and max clamp each other so that min never ends above max: with max at 5, setting min
      // to 10 writes 5 back into min.
      double maxValue = GetPropertyValue(GlassTouchT6RBlock.PropertyJogIncrementMaxValue);
      var minProperty = (IDesignTimeBlockProperty<double>)property;
      if (minProperty.Value > maxValue)
      {
        minProperty.Value = maxValue;
      }
    }
    else if (property.Descriptor == GlassTouchT6RBlock.PropertyJogIncrementMaxValue)
    {
      // This mirrors the min case: with min at 2, setting max to 1 raises max to 2.
      double minValue = GetPropertyValue(GlassTouchT6RBlock.PropertyJogIncrementMinValue);
      var maxProperty = (IDesignTimeBlockProperty<double>)property;
      if (maxProperty.Value < minValue)
      {
        maxProperty.Value = minValue;
      }
    }
    else if (property.Descriptor == GlassTouchT6RBlock.PropertyEnableJogIncrementOffset)
    {
      bool isEnabled = ((IDesignTimeBlockProperty<bool>)property).Value;
      if (isEnabled == true)
      {
        // The offset port has no rank in _portSortOrder, so it goes at the fixed position 2 rather
        // than by rank. Nothing is inserted if no port is created.
        var portList = CreateDesignTimePorts([GlassTouchT6RBlock.PortJogIncrementAbsoluteOffset]);
        if (portList.Count > 0)
        {
          InsertPort(2, portList[0]);
        }
      }
      else
      {
        // Disabling removes the offset port, found by its descriptor.
        RemovePorts([GetPort(GlassTouchT6RBlock.PortJogIncrementAbsoluteOffset)]);
      }
    }
    else
      base.OnPropertyChanged(property);
  }

  /// <summary>
  /// Gives each port identifier a consecutive rank, grouped by kind of event, with the play/pause
  /// port after the numbered buttons in each group: LED on/off 0, LEDs 1–6 ranks 1–6, beep 7,
  /// on/off pressed 8, buttons pressed 9–14, play/pause pressed 15, the four jog ports 16–19, short
  /// pushes 20–25 and play/pause short push 26, and so on up to play/pause toggle off at 63.
  /// </summary>
  private void InitializePortSortOrder()
  {
    int i = 0;
    _portSortOrder[GlassTouchBlock.LedOnOffState.Identifier] = i++;
    for (int pin = 1; pin <= 6; pin++)
    {
      _portSortOrder[GlassTouchBlock.GetLedStateIdentifier(pin.ToString())] = i++;
    }

    _portSortOrder[GlassTouchBlock.BeepOnce.Identifier] = i++;

    _portSortOrder[GlassTouchBlock.ButtonOnOffIsPressed.Identifier] = i++;
    for (int pin = 1; pin <= 6; pin++)
    {
      _portSortOrder[GlassTouchBlock.GetButtonIsPressedIdentifier(pin.ToString())] = i++;
    }

    _portSortOrder[GlassTouchT6RBlock.ButtonPlayPauseIsPressed.Identifier] = i++;
    _portSortOrder[GlassTouchT6RBlock.PortJogPosition.Identifier] = i++;
    _portSortOrder[GlassTouchT6RBlock.PortJogIncrementAbsolute.Identifier] = i++;
    _portSortOrder[GlassTouchT6RBlock.PortJogIncrementRelative.Identifier] = i++;
    _portSortOrder[GlassTouchT6RBlock.PortJogPush.Identifier] = i++;

    for (int pin = 1; pin <= 6; pin++)
    {
      _portSortOrder[GlassTouchBlock.GetButtonShortPushIdentifier(pin.ToString())] = i++;
    }

    _portSortOrder[GlassTouchT6RBlock.ButtonPlayPauseShortPush.Identifier] = i++;
    for (int pin = 1; pin <= 6; pin++)
    {
      _portSortOrder[GlassTouchBlock.GetButtonLongPushStartIdentifier(pin.ToString())] = i++;
    }

    _portSortOrder[GlassTouchT6RBlock.ButtonPlayPauseLongPushStart.Identifier] = i++;
    for (int pin = 1; pin <= 6; pin++)
    {
      _portSortOrder[GlassTouchBlock.GetButtonLongPushStopIdentifier(pin.ToString())] = i++;
    }

    _portSortOrder[GlassTouchT6RBlock.ButtonPlayPauseLongPushStop.Identifier] = i++;
    for (int pin = 1; pin <= 6; pin++)
    {
      _portSortOrder[GlassTouchBlock.GetButtonDoublePressIdentifier(pin.ToString())] = i++;
    }

    _portSortOrder[GlassTouchT6RBlock.ButtonPlayPauseDoublePress.Identifier] = i++;
    _portSortOrder[GlassTouchBlock.ButtonOnOffToggleOn.Identifier] = i++;
    for (int pin = 1; pin <= 6; pin++)
    {
      _portSortOrder[GlassTouchBlock.GetButtonToggleOnIdentifier(pin.ToString())] = i++;
    }

    _portSortOrder[GlassTouchT6RBlock.ButtonPlayPauseToggleOn.Identifier] = i++;

    _portSortOrder[GlassTouchBlock.ButtonOnOffToggleOff.Identifier] = i++;
    for (int pin = 1; pin <= 6; pin++)
    {
      _portSortOrder[GlassTouchBlock.GetButtonToggleOffIdentifier(pin.ToString())] = i++;
    }

    // The last rank, 63, leaves i unincremented because no rank follows it.
    _portSortOrder[GlassTouchT6RBlock.ButtonPlayPauseToggleOff.Identifier] = i;
  }

  /// <summary>
  /// Switches play/pause to push-style: removes any toggle on/off ports, then creates only those
  /// push-style ports that are absent, so calling it twice adds no duplicates.
  /// </summary>
  private void ShowPushButtonPorts()
  {
    List<IDesignTimePort> portList = new List<IDesignTimePort>();

    IDesignTimePort port = GetPort(GlassTouchT6RBlock.ButtonPlayPauseToggleOn);
    if (port != null) portList.Add(port);

    port = GetPort(GlassTouchT6RBlock.ButtonPlayPauseToggleOff);
    if (port != null) portList.Add(port);

    RemovePorts(portList);

    List<IPortDescriptor> portDescriptorList = new List<IPortDescriptor>();

    port = GetPort(GlassTouchT6RBlock.ButtonPlayPauseShortPush);
    if (port == null) portDescriptorList.Add(GlassTouchT6RBlock.ButtonPlayPauseShortPush);

    port = GetPort(GlassTouchT6RBlock.ButtonPlayPauseLongPushStart);
    if (port == null) portDescriptorList.Add(GlassTouchT6RBlock.ButtonPlayPauseLongPushStart);

    port = GetPort(GlassTouchT6RBlock.ButtonPlayPauseLongPushStop);
    if (port == null) portDescriptorList.Add(GlassTouchT6RBlock.ButtonPlayPauseLongPushStop);

    port = GetPort(GlassTouchT6RBlock.ButtonPlayPauseDoublePress);
    if (port == null) portDescriptorList.Add(GlassTouchT6RBlock.ButtonPlayPauseDoublePress);

    if (portDescriptorList.Count > 0)
    {
      portList = CreateDesignTimePorts(portDescriptorList);

      if (portList.Count > 0)
      {
        // Ports are inserted one at a time in descriptor order, so each later port's position
        // takes account of the ports placed before it.
        for (int i = 0; i < portList.Count; i++)
        {
          bool inserted = false;

          port = portList[i];

          // Example: play/pause short push has rank 26, so it goes in before the first existing
          // port ranked above 26, such as button 1 long push start at 27, which keeps it after the
          // six short-push ports.
          int index = _portSortOrder[port.Identifier];
          // If no existing port has a higher rank, the port is appended to the end of the list.
          for (int j = 0; j < Ports.Count; j++)
          {
            IDesignTimePort p = Ports[j];

            // Ports without a rank, such as the jog offset port, are skipped and never decide the
            // position.
            if (_portSortOrder.TryGetValue(p.Identifier, out var updatedIndex))
            {
              if (updatedIndex > index)
              {
                InsertPort(j, port);

                inserted = true;

                break;
              }
            }
          }

          if (inserted == false)
          {
            AddPorts([port]);
          }
        }
      }
    }
  }

  /// <summary>
  /// This mirrors ShowPushButtonPorts: it removes the four push-style ports and adds any missing
  /// toggle on/off ports, placed by rank. Play/pause toggle on (55) goes in before the first port
  /// ranked above it, for example on/off toggle off at 56.
  /// </summary>
  private void ShowToggleButtonPorts()
  {
    List<IDesignTimePort> portList = new List<IDesignTimePort>();

    IDesignTimePort port = GetPort(GlassTouchT6RBlock.ButtonPlayPauseShortPush);
    if (port != null) portList.Add(port);

    port = GetPort(GlassTouchT6RBlock.ButtonPlayPauseLongPushStart);
    if (port != null) portList.Add(port);

    port = GetPort(GlassTouchT6RBlock.ButtonPlayPauseLongPushStop);
    if (port != null) portList.Add(port);

    port = GetPort(GlassTouchT6RBlock.ButtonPlayPauseDoublePress);
    if (port != null) portList.Add(port);

    RemovePorts(portList);

    List<IPortDescriptor> portDescriptorList = new List<IPortDescriptor>();

    port = GetPort(GlassTouchT6RBlock.ButtonPlayPauseToggleOn);
    if (port == null) portDescriptorList.Add(GlassTouchT6RBlock.ButtonPlayPauseToggleOn);

    port = GetPort(GlassTouchT6RBlock.ButtonPlayPauseToggleOff);
    if (port == null) portDescriptorList.Add(GlassTouchT6RBlock.ButtonPlayPauseToggleOff);

    if (portDescriptorList.Count > 0)
    {
      portList = CreateDesignTimePorts(portDescriptorList);

      if (portList.Count > 0)
      {
        for (int i = 0; i < portList.Count; i++)
        {
          bool inserted = false;

          port = portList[i];

          int index = _portSortOrder[port.Identifier];
          for (int j = 0; j < Ports.Count; j++)
          {
            IDesignTimePort p = Ports[j];

            if (_portSortOrder.TryGetValue(p.Identifier, out var updatedIndex))
            {
              if (updatedIndex > index)
              {
                InsertPort(j, port);

                inserted = true;

                break;
              }
            }
          }

          if (inserted == false)
          {
            AddPorts([port]);
          }
        }
      }
    }
  }
}
