using System;
using System.Collections.Generic;
using Torverex.Contracts.Common;
using Torverex.Devices.Common;
using Sympholight.Commands;

namespace Sympholight.Dmx.Commands
{
	#region ValueChange
	
	/// <summary>
	/// Applies channel edits and records them as one undoable command per call.
	/// </summary>
	internal sealed class ValueChange<T> : DmxCommandBase
	{
		private readonly ICommandManager commandManager;
		private readonly DmxScene scene;

		public ValueChange(ICommandManager mgr, DmxScene s)
		{
			commandManager = mgr;
			scene = s;
		}

		public ICommandManager UndoRedoManager
		{
			get { return commandManager; }
		}

		public DmxScene Scene
		{
			get { return scene; }
		}
		
		public void ValueChanged(DmxChannel channel, byte value, List<DmxChannel> selectedFeatures)
		{
			DmxDevice<T> device = (DmxDevice<T>)channel.Parent;
			List<int> u = new List<int>();
			List<T> s = new List<T>();

			if (device.IsGroupElement)
			{
				foreach (DmxDevice d in device.SubDevices)
				{
					u.Add(d.ValueTargetIndices[17]);
					d.Channels[channel.Index].ValueInternal = value;
					s.Add(((DmxDevice<T>)d).CreateValueSnapshot());
				}
			}
			else
			{
				u.Add(device.ValueTargetIndices[20]);
				device.Channels[channel.Index].ValueInternal = value;
				s.Add(device.CreateValueSnapshot());

				if (device.Parent != null)
				{
					// Any change to a member clears the parent group's channel value, so the group
					// no longer shows a value its members may not share.
					device.Parent.Channels[channel.Index].ValueInternal = null; //Remove snapshot value due change
				}
			}

			// Looking for any selected devices with the same features and adjust the value
			// Attention, selected devices are only possible with the normal mouse selection
			// behavior. If feature selection is used, the selected devices are always only
			// in the one grid with the one device group.

			if (selectedFeatures != null)
			{
				if (selectedFeatures.Contains(channel))
				{
					foreach (DmxChannel pd in selectedFeatures)
					{
						// The edited channel was already written above, so it is skipped; only
						// channels of the same concrete type are adjusted.
						if (!pd.Equals(channel) && pd.GetType() == channel.GetType())
						{
							DmxDevice<T> pdd = (DmxDevice<T>)pd.Parent;
							if (pdd.IsGroupElement)
							{
								pd.ValueInternal = value; //Edit the Icommand feature value for undo redo record value snapshot

								pdd.CreateValueSnapshot();
								foreach (DmxDevice dmxDevice in pdd.SubDevices)
								{
									u.Add(dmxDevice.ValueTargetIndices[23]);
									dmxDevice.Channels[pd.Index].ValueInternal = value;
									s.Add(((DmxDevice<T>)dmxDevice).CreateValueSnapshot());
								}
							}
							else
							{
								u.Add(pdd.ValueTargetIndices[27]);
								pd.ValueInternal = value; //Edit the Icommand feature value for undo redo record value snapshot
								s.Add(pdd.CreateValueSnapshot());
							}
						}
					}
				}
			}

			// u and s are filled in step, so each target index pairs with the snapshot at the same
			// position.
			UndoRedoManager.RecordCommand(new DmxChannelCommand<T>(Scene, u, s, channel.Type));
		}

		public void ValueIncreased(DmxChannel channel, int value, List<DmxChannel> selectedFeatures)
		{
			List<int> u = new List<int>();
			List<T> s = new List<T>();


			if (channel.UsePercentage)
			{
				// Converts a percentage step to the raw range before it is added, e.g. 10 % with a
				// Maximum of 255 gives Math.Round(25.5) = 26.
				value = (int)Math.Round(value*channel.ChannelValueConverter.Maximum/(double)100);
			}

			// Looking for any selected devices with the same features and adjust the value
			// Attention, selected devices are only possible with the normal mouse selection
			// behavior. If feature selection is used, the selected devices are always only
			// in the one grid with the one device group.
			if (selectedFeatures == null || !selectedFeatures.Contains(channel))
			{
				selectedFeatures = new List<DmxChannel> { channel };
			}
			if (selectedFeatures != null)
			{
				// Other selected channels follow only when the edited channel is part of the
				// selection.
				if (selectedFeatures.Contains(channel))
				{
					foreach (DmxChannel df in selectedFeatures)
					{
						// Unlike ValueChanged, the edited channel itself is not excluded here, so
						// it gets its step inside this loop like every other selected channel of
						// the same type.
						if (df.GetType() == channel.GetType())
						{
							DmxDevice<T> dfd = (DmxDevice<T>) df.Parent;
							if (dfd.IsGroupElement)
							{
								// A missing value counts as 0, and the sum is clamped to 0..255 so
								// a large step cannot wrap the byte.
								var v = (byte) Math.Min(255,
									Math.Max(0, df.ValueInternal.GetValueOrDefault() + value));
								df.ValueInternal = v; //Edit the Icommand feature value for undo redo record value snapshot
								dfd.CreateValueSnapshot();
								foreach (DmxDevice dmxDevice in dfd.SubDevices)
								{
									u.Add(dmxDevice.ValueTargetIndices[29]);
									dmxDevice.Channels[df.Index].ValueInternal = v;
									s.Add(((DmxDevice<T>)dmxDevice).CreateValueSnapshot());
								}
							}
							else
							{
								u.Add(dfd.ValueTargetIndices[33]);
								df.ValueInternal = (byte) Math.Min(255,
									Math.Max(0, df.ValueInternal.GetValueOrDefault() + value)); //Edit the Icommand feature value for undo redo record value snapshot
								s.Add(dfd.CreateValueSnapshot());
							}
						}
					}
				}
			}

			UndoRedoManager.RecordCommand(new DmxChannelCommand<T>(Scene, u, s, channel.Type));
		}
	}

	#endregion
}
