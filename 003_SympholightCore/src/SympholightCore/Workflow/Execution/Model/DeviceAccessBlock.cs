/*
 * Turns analog I/O readings from a target device into scaled double outputs, threshold-crossing
 * trigger events and a bitset output. Device event handlers copy each reading into one of two
 * queues inside the owner's synchronization context and then schedule the block. RunInternal later
 * drains those queues, reading counts and dequeuing inside the same context, so the handlers and
 * the run never touch the queues outside it. Ports and properties are collected into per-channel
 * lists as they are created, and list index i serves channel i, so channel order follows creation
 * order. Changing target, device or validity rewires the event subscriptions and discards pending
 * readings.
 */
namespace SympholightCore.Workflow.Execution.Model
{
  using System;
  using System.Collections.Generic;
  using Torverex.Contracts.Internal.Devices;
  using Torverex.Devices.Contracts.Internal.DeviceManagement;
  using Torverex.Devices.Contracts.Internal.Interfaces;
  using Torverex.Devices.Contracts.Internal.Interfaces.AnalogIo;
  using Torverex.Devices.Contracts.Internal.Interfaces.DigitalInput;
  using SympholightCore.Cache.DeviceAccessBlock;
  using SympholightCore.Workflow.Engine;
  using SympholightCore.Workflow.Execution.Engine;
  using SympholightCore.Workflow.Model;

  internal sealed class DeviceAccessBlock : BaseDeviceAccessBlock<IAnalogIoInterface>
  {
    /// <summary>
    /// Each entry pairs raw channel values with per-channel changed flags; both arrays have equal
    /// length, because the analog handler drops readings where they differ.
    /// </summary>
    private readonly Queue<Tuple<int[], bool[]>> m_AnalogQueue = new Queue<Tuple<int[], bool[]>>();
    /// <summary>
    /// Entries are (slot, bitfield) pairs; only the bitfield reaches the bitset output.
    /// </summary>
    private readonly Queue<Tuple<int, int>> m_BitsetQueue = new Queue<Tuple<int, int>>();

    private readonly RuntimeDataPort<long> m_BitsetOutputPort;
    private readonly RuntimeBlockProperty<bool> m_ClampToRangePort;
    private readonly List<RuntimeDataPort<double>> m_AnalogOutputPorts = new List<RuntimeDataPort<double>>();
    private readonly List<PortEvent> m_LowerThresholdExceededPorts = new List<PortEvent>();
    private readonly List<PortEvent> m_UpperThresholdExceededPorts = new List<PortEvent>();
    /// <summary>
    /// Per-channel latches, index-aligned with the matching trigger-port lists, so a threshold
    /// event fires once per excursion instead of on every sample.
    /// </summary>
    private readonly List<bool> m_LowerThresholdToggled = new List<bool>();
    private readonly List<bool> m_UpperThresholdToggled = new List<bool>();
    /// <summary>
    /// These four lists are indexed by channel: the integer bounds give the raw input range and the
    /// float bounds give the target range that values are scaled into.
    /// </summary>
    private readonly List<RuntimeBlockProperty<long>> m_AnalogLowerIntegerThresholdProperties = new List<RuntimeBlockProperty<long>>();
    private readonly List<RuntimeBlockProperty<long>> m_AnalogUpperIntegerThresholdProperties = new List<RuntimeBlockProperty<long>>();
    private readonly List<RuntimeBlockProperty<double>> m_AnalogLowerFloatThresholdProperties = new List<RuntimeBlockProperty<double>>();
    private readonly List<RuntimeBlockProperty<double>> m_AnalogUpperFloatThresholdProperties = new List<RuntimeBlockProperty<double>>();

    /// <summary>
    /// Unsubscribes both handlers from the current interface and clears the input provider before
    /// base teardown, so no later device event enqueues into a destroyed block.
    /// </summary>
    protected override void OnDestroy()
    {
      if (this.AnalogIo != null)
      {
        this.AnalogIo.AnalogValuesChanged -= this.AnalogIo_AnalogValuesChanged;
        this.AnalogIo.DigitalSlotValueChanged -= this.AnalogIo_DigitalSlotValueChanged;
        this.NotifyInputProviderChanged(null);
      }

      base.OnDestroy();
    }

    /// <summary>
    /// The queue counts are refreshed after every dequeue, so readings enqueued while the run is in
    /// progress are also processed in the same run.
    /// </summary>
    protected override bool RunInternal(object initiator, object initiatorDescriptor, RuntimePort remoteInitiator, out List<RuntimeBlock> waitingForBlocks, ref bool blockRequestedReschedule)
    {
      int analogValuesCount = 0;
      int bitsetValuesCount = 0;

      waitingForBlocks = null;

      // Read amount of elements in queues.
      this.Owner.RunInSynchronizationContext(
        () =>
        {
          analogValuesCount = this.m_AnalogQueue.Count;
          bitsetValuesCount = this.m_BitsetQueue.Count;
        }
      );

      // Handle all read analog values.
      while (analogValuesCount > 0)
      {
        Tuple<int[], bool[]> analogValues = null;

        // Dequeue first analog value tuple from queue.
        this.Owner.RunInSynchronizationContext(
          () =>
          {
            analogValues = this.m_AnalogQueue.Dequeue();
            analogValuesCount = this.m_AnalogQueue.Count;
          }
        );

        for (int i = 0; i < analogValues.Item1.Length; i++)
        {
          // Unchanged channels keep their previous output value and latch state.
          if (!analogValues.Item2[i])
          {
            // Value has not changed since last update.
            continue;
          }

          int currentValue = analogValues.Item1[i];
          long lowerIntegerThreshhold = this.m_AnalogLowerIntegerThresholdProperties[i].Value;
          long upperIntegerThresholds = this.m_AnalogUpperIntegerThresholdProperties[i].Value;
          double lowerFloatThreshold = this.m_AnalogLowerFloatThresholdProperties[i].Value;
          double upperFloatThreshold = this.m_AnalogUpperFloatThresholdProperties[i].Value;

          // Linear map from the integer range onto the float range; e.g. raw 512 with bounds
          // 0..1023 and 0.0..10.0 gives 512/1023*10 ≈ 5.005. Equal integer bounds divide by zero
          // in double arithmetic, which yields infinity or NaN rather than an exception.
          double floatValue = ((double)(currentValue - lowerIntegerThreshhold) / (double)(upperIntegerThresholds - lowerIntegerThreshhold) * (upperFloatThreshold - lowerFloatThreshold)) + lowerFloatThreshold;
          // Without clamping, values outside the raw range extrapolate; e.g. raw 1100 with the
          // bounds above gives about 10.75. NaN fails both comparisons and passes through
          // unchanged.
          if (this.m_ClampToRangePort.Value)
          {
            if (floatValue < lowerFloatThreshold)
            {
              floatValue = lowerFloatThreshold;
            }

            if (floatValue > upperFloatThreshold)
            {
              floatValue = upperFloatThreshold;
            }
          }

          // The output is written before the threshold validity check, so a scaled value is still
          // published for a channel with inverted bounds.
          this.m_AnalogOutputPorts[i].SetValueFromOwner(this, floatValue);

          // If thresholds values are invalid, simply exit the function without bothering the rest of the code.
          if (lowerIntegerThreshhold > upperIntegerThresholds || lowerFloatThreshold > upperFloatThreshold)
          {
            // Ends the whole run: the rest of this dequeued reading is dropped, while later analog
            // readings and all bitset entries stay queued.
            return false;
          }

          // Ckeck integer thresholds.
          if (currentValue < lowerIntegerThreshhold)
          {
            // Fires only on the first sample below the bound and re-arms once the value is back at
            // or above it; e.g. with lower 100, the samples 90, 80, 120, 95 fire at 90 and at 95.
            if (!this.m_LowerThresholdToggled[i])
            {
              this.m_LowerThresholdExceededPorts[i].Invoke();
              this.m_LowerThresholdToggled[i] = true;
            }
          }
          else
          {
            this.m_LowerThresholdToggled[i] = false;
          }

          // Same latching as the lower bound, mirrored for values above the upper integer bound.
          if (currentValue > upperIntegerThresholds)
          {
            if (!this.m_UpperThresholdToggled[i])
            {
              this.m_UpperThresholdExceededPorts[i].Invoke();
              this.m_UpperThresholdToggled[i] = true;
            }
          }
          else
          {
            this.m_UpperThresholdToggled[i] = false;
          }
        }
      }

      // Flush all bitset ports.
      while (bitsetValuesCount > 0)
      {
        // Each entry's bitfield is written in turn, so the port ends up holding the newest one;
        // the slot number is not used.
        Tuple<int, int> bitsetValues = null;
        this.Owner.RunInSynchronizationContext(
          () =>
          {
            bitsetValues = this.m_BitsetQueue.Dequeue();
            bitsetValuesCount = this.m_BitsetQueue.Count;
          }
        );

        this.m_BitsetOutputPort.SetValueFromOwner(this, bitsetValues.Item2);
      }

      return true;
    }

    protected override void OnTargetIdChanged(string newTargetId, string oldTargetId)
    {
      base.OnTargetIdChanged(newTargetId, oldTargetId);

      this.UpdateIoSource();
    }

    protected override void OnIsTargetValidChanged(bool isTargetValid)
    {
      base.OnIsTargetValidChanged(isTargetValid);

      if (isTargetValid)
      {
        this.UpdateIoSource();
      }
      else
      {
        this.NotifyInputProviderChanged(null);
        // Pending readings from the previous target are discarded while the target is invalid.
        this.Owner.RunInSynchronizationContext(this.Analog_Clear);
      }
    }

    protected override void OnLiveDeviceChanged(ILiveDevice oldDevice, ILiveDevice newDevice)
    {
      base.OnLiveDeviceChanged(oldDevice, newDevice);

      this.UpdateIoSource();
    }

    /// <summary>
    /// Touches the queues directly; every caller runs it through the owner's synchronization
    /// context.
    /// </summary>
    private void Analog_Clear()
    {
      this.m_AnalogQueue.Clear();
      this.m_BitsetQueue.Clear();
    }

    /// <summary>
    /// Keeps only the newest entry in each queue; e.g. five pending analog readings shrink to the
    /// last one.
    /// </summary>
    private void Analog_KeepLatest()
    {
      while (this.m_AnalogQueue.Count > 1)
      {
        this.m_AnalogQueue.Dequeue();
      }

      while (this.m_BitsetQueue.Count > 1)
      {
        this.m_BitsetQueue.Dequeue();
      }
    }

    /// <summary>
    /// Double data ports become analog outputs in creation order and return early, so they are
    /// never matched by identifier. Trigger ports are matched by identifier substring and each gets
    /// a fresh false latch, keeping the latch and port lists aligned.
    /// </summary>
    protected override void OnPortCreated(RuntimePort port)
    {
      base.OnPortCreated(port);

      RuntimeDataPort<double> outputPort = port as RuntimeDataPort<double>;

      if (outputPort != null)
      {
        this.m_AnalogOutputPorts.Add(outputPort);
        return;
      }

      if (port.Identifier.Contains("LowerThresholdExceededTrigger"))
      {
        this.m_LowerThresholdExceededPorts.Add((PortEvent)port);
        this.m_LowerThresholdToggled.Add(false);
        return;
      }

      if (port.Identifier.Contains("UpperThresholdExceededTrigger"))
      {
        this.m_UpperThresholdExceededPorts.Add((PortEvent)port);
        this.m_UpperThresholdToggled.Add(false);
      }
    }

    protected override void OnPortRemoved(RuntimePort port)
    {
      base.OnPortRemoved(port);

      RuntimeDataPort<double> outputPort = port as RuntimeDataPort<double>;

      if (outputPort != null)
      {
        // Double ports have no latch, so only the port list shrinks.
        DeviceAccessBlock.DeletePort<RuntimeDataPort<double>>(port, this.m_AnalogOutputPorts);
        return;
      }

      if (port.Identifier.Contains("LowerThresholdExceededTrigger"))
      {
        int index = DeviceAccessBlock.DeletePort<PortEvent>(port, this.m_LowerThresholdExceededPorts);
        if (index >= 0 && index < this.m_LowerThresholdToggled.Count)
        {
          // The latch at the removed port's index goes too, so the remaining latches stay aligned
          // with their ports.
          this.m_LowerThresholdToggled.RemoveAt(index);
        }

        return;
      }

      if (port.Identifier.Contains("UpperThresholdExceededTrigger"))
      {
        int index = DeviceAccessBlock.DeletePort<PortEvent>(port, this.m_UpperThresholdExceededPorts);
        if (index >= 0 && index < this.m_UpperThresholdToggled.Count)
        {
          this.m_UpperThresholdToggled.RemoveAt(index);
        }
      }
    }

    /// <summary>
    /// Identifiers containing "Int32" go to the integer lists and the rest to the float lists, each
    /// split by "Lower"/"Upper"; identifiers matching neither word are ignored. A new property may
    /// complete the threshold set, so the oldest queued reading is rechecked for scheduling.
    /// </summary>
    protected override void OnPropertyCreated(RuntimeBlockProperty property)
    {
      Tuple<int[], bool[]> analogValues = null;

      base.OnPropertyCreated(property);

      // Sort properties.
      if (property.Identifier.Contains("Int32"))
      {
        if (property.Identifier.Contains("Lower"))
        {
          this.m_AnalogLowerIntegerThresholdProperties.Add((RuntimeBlockProperty<long>)property);
        }
        else if (property.Identifier.Contains("Upper"))
        {
          this.m_AnalogUpperIntegerThresholdProperties.Add((RuntimeBlockProperty<long>)property);
        }
      }
      else if (property.Identifier.Contains("Lower"))
      {
        this.m_AnalogLowerFloatThresholdProperties.Add((RuntimeBlockProperty<double>)property);
      }
      else if (property.Identifier.Contains("Upper"))
      {
        this.m_AnalogUpperFloatThresholdProperties.Add((RuntimeBlockProperty<double>)property);
      }

      // Check if the block can be scheduled.
      this.Owner.RunInSynchronizationContext(
        () =>
        {
          if (this.m_AnalogQueue.Count > 0)
          {
            analogValues = this.m_AnalogQueue.Peek();
          }
        });

      // Equivalent to the negation of ThresholdsCover for the oldest reading; an empty queue never
      // schedules the block.
      if (analogValues == null ||
        analogValues.Item1.Length > this.m_AnalogLowerIntegerThresholdProperties.Count ||
        analogValues.Item1.Length > this.m_AnalogUpperIntegerThresholdProperties.Count ||
        analogValues.Item1.Length > this.m_AnalogLowerFloatThresholdProperties.Count ||
        analogValues.Item1.Length > this.m_AnalogUpperFloatThresholdProperties.Count)
      {
        return;
      }

      // The block can be scheduled.
      this.Owner.ScheduleBlock(this);
    }

    /// <summary>
    /// Scans from the end, removes only the last entry whose identifier matches and returns its
    /// index, or -1 when nothing matched.
    /// </summary>
    private static int DeletePort<TPort>(RuntimePort port, List<TPort> list)
      where TPort : RuntimePort
    {
      for (int i = list.Count - 1; i >= 0; i--)
      {
        RuntimePort currentPort = list[i];

        if (currentPort.Identifier.Equals(port.Identifier, StringComparison.InvariantCulture))
        {
          list.RemoveAt(i);
          return i;
        }
      }

      return -1;
    }

    /// <summary>
    /// Unlike DeletePort, this removes every matching entry and also any null entry, and it reports
    /// no index.
    /// </summary>
    private static void DeleteProperty<TProperty>(RuntimeBlockProperty property, List<TProperty> list)
      where TProperty : RuntimeBlockProperty
    {
      for (int i = list.Count - 1; i >= 0; i--)
      {
        RuntimeBlockProperty currentProperty = list[i];

        if (currentProperty == null || currentProperty.Identifier.Equals(property.Identifier, StringComparison.InvariantCulture))
        {
          list.RemoveAt(i);
        }
      }
    }

    /// <summary>
    /// Mirrors OnPropertyCreated: the same identifier sorting picks the list to remove from, then
    /// the oldest queued reading is rechecked against the smaller lists.
    /// </summary>
    protected override void OnPropertyRemoved(RuntimeBlockProperty property)
    {
      Tuple<int[], bool[]> analogValues = null;

      base.OnPropertyRemoved(property);

      // Sort properties.
      if (property.Identifier.Contains("Int32"))
      {
        if (property.Identifier.Contains("Lower"))
        {
          DeviceAccessBlock.DeleteProperty(property, this.m_AnalogLowerIntegerThresholdProperties);
        }
        else if (property.Identifier.Contains("Upper"))
        {
          DeviceAccessBlock.DeleteProperty(property, this.m_AnalogUpperIntegerThresholdProperties);
        }
      }
      else if (property.Identifier.Contains("Lower"))
      {
        DeviceAccessBlock.DeleteProperty(property, this.m_AnalogLowerFloatThresholdProperties);
      }
      else if (property.Identifier.Contains("Upper"))
      {
        DeviceAccessBlock.DeleteProperty(property, this.m_AnalogUpperFloatThresholdProperties);
      }

      // Check if the block can be scheduled.
      this.Owner.RunInSynchronizationContext(
        () =>
        {
          if (this.m_AnalogQueue.Count > 0)
          {
            analogValues = this.m_AnalogQueue.Peek();
          }
        });

      if (analogValues == null ||
        analogValues.Item1.Length > this.m_AnalogLowerIntegerThresholdProperties.Count ||
        analogValues.Item1.Length > this.m_AnalogUpperIntegerThresholdProperties.Count ||
        analogValues.Item1.Length > this.m_AnalogLowerFloatThresholdProperties.Count ||
        analogValues.Item1.Length > this.m_AnalogUpperFloatThresholdProperties.Count)
      {
        return;
      }

      // The block can be scheduled.
      this.Owner.ScheduleBlock(this);
    }

    /// <summary>
    /// After subscribing, asks the interface to refresh its inputs so the current values arrive
    /// through the handlers.
    /// </summary>
    protected override void AttachEvents(IAnalogIoInterface ioInterface)
    {
      base.AttachEvents(ioInterface);

      ioInterface.AnalogValuesChanged += this.AnalogIo_AnalogValuesChanged;
      ioInterface.DigitalSlotValueChanged += this.AnalogIo_DigitalSlotValueChanged;

      this.RefreshOutputs();
    }

    protected override void DetachEvents(IAnalogIoInterface ioInterface)
    {
      base.DetachEvents(ioInterface);

      ioInterface.AnalogValuesChanged -= this.AnalogIo_AnalogValuesChanged;
      ioInterface.DigitalSlotValueChanged -= this.AnalogIo_DigitalSlotValueChanged;
    }

    /// <summary>
    /// Ignores its argument and refreshes whatever interface AnalogIo currently returns.
    /// </summary>
    protected override void RefreshOutputs(IAnalogIoInterface analogIo)
    {
      this.RefreshOutputs();
    }

    /// <summary>
    /// Trims both queues to their newest entry before the base flush, so only the latest reading
    /// remains pending.
    /// </summary>
    internal override void FlushOutputPorts()
    {
      this.Owner.RunInSynchronizationContext(this.Analog_KeepLatest);
      base.FlushOutputPorts();
    }

    /// <summary>
    /// Clears the queues and unsubscribes from the current interface, then subscribes to the first
    /// IAnalogIoInterface among the live device's functional interfaces. If there is no live device
    /// or no such interface, the block is left without an input provider.
    /// </summary>
    private void UpdateIoSource()
    {
      this.Owner.RunInSynchronizationContext(this.Analog_Clear);

      if (this.AnalogIo != null)
      {
        this.AnalogIo.AnalogValuesChanged -= this.AnalogIo_AnalogValuesChanged;
        this.AnalogIo.DigitalSlotValueChanged -= this.AnalogIo_DigitalSlotValueChanged;
        this.NotifyInputProviderChanged(null);
      }

      if (this.TargetDevice?.LiveDevice != null)
      {
        IFunctionalInterface[] functionalInterfaces = this.DevicesManager.GetFunctionalInterfaces(this.TargetDevice.LiveDevice);
        if (functionalInterfaces != null)
        {
          for (int i = 0; i < functionalInterfaces.Length; i++)
          {
            if (functionalInterfaces[i] is IAnalogIoInterface analogIo)
            {
              analogIo.AnalogValuesChanged += this.AnalogIo_AnalogValuesChanged;
              analogIo.DigitalSlotValueChanged += this.AnalogIo_DigitalSlotValueChanged;
              this.NotifyInputProviderChanged(analogIo);
              this.RefreshOutputs();
              return;
            }
          }
        }
      }
    }

    private void RefreshOutputs()
    {
      this.AnalogIo?.RefreshInputs();
    }

    /// <summary>
    /// The block is scheduled when no analog reading is pending or the oldest one is fully covered
    /// by threshold properties; otherwise the bitset entry waits in the queue.
    /// </summary>
    private void AnalogIo_DigitalSlotValueChanged(object sender, DigitalSlotValueChangedEventArgs args)
    {
      Tuple<int, int> bitsetValues = new Tuple<int, int>(args.Slot, args.CurrentBitfield);
      Tuple<int[], bool[]> analogValues = null;
      this.Owner.RunInSynchronizationContext(
        () =>
        {
          this.m_BitsetQueue.Enqueue(bitsetValues);
          if (this.m_AnalogQueue.Count > 0)
          {
            analogValues = this.m_AnalogQueue.Peek();
          }
        });

      // Check if the block can be scheduled.
      if (analogValues == null || this.ThresholdsCover(analogValues.Item1.Length))
      {
        this.Owner.ScheduleBlock(this);
      }
    }

    private void AnalogIo_AnalogValuesChanged(object sender, AnalogValuesChangedEventArgs args)
    {
      // The values are copied into new arrays, so the queued reading does not share the event's
      // arrays.
      int[] analogValues = new int[args.CurrentValues.Length];
      bool[] changedSignals = new bool[args.IsValueChanged.Length];

      args.CurrentValues.CopyTo(analogValues, 0);
      args.IsValueChanged.CopyTo(changedSignals, 0);

      // RunInternal indexes both arrays with the same index, so a reading whose lengths differ is
      // discarded.
      if (analogValues.Length != changedSignals.Length)
      {
        return;
      }

      this.Owner.RunInSynchronizationContext(
        () =>
        {
          this.m_AnalogQueue.Enqueue(new Tuple<int[], bool[]>(analogValues, changedSignals));
        });

      // Check if the block can be scheduled.
      if (this.ThresholdsCover(analogValues.Length))
      {
        this.Owner.ScheduleBlock(this);
      }
    }

    /// <summary>
    /// True when each of the four threshold lists has at least one entry per channel; e.g. a
    /// 4-channel reading needs four of each, and zero channels always passes.
    /// </summary>
    private bool ThresholdsCover(int channels)
    {
      return this.m_AnalogLowerIntegerThresholdProperties.Count >= channels &&
        this.m_AnalogUpperIntegerThresholdProperties.Count >= channels &&
        this.m_AnalogLowerFloatThresholdProperties.Count >= channels &&
        this.m_AnalogUpperFloatThresholdProperties.Count >= channels;
    }
  }
}
