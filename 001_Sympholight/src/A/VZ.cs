/*
 * Copies and pastes scene values for the editor's active scene, for DALI scenes and for other
 * scenes. The constructor hooks the editor's scene-change event. Each scene change moves the
 * selection handlers to the new scene, and those handlers keep isContiguousSelection current. QQ
 * gates HQ (copy) on that flag, and DQ gates VQ (paste) on a buffer of the right kind. HQ
 * snapshots the selection as DALI scene values or as CopiedValue records. VQ spreads them over the
 * selection and the devices after it, then records commands through the command manager.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using log4net;
using Sympholight.Commands;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;
using Torverex.Devices.Interfaces.Dali;
using Torverex.Scripting.Compatibility;

namespace A
{
	internal sealed class VZ : LZ, IDisposable
	{
		private readonly MZ editor;
		private readonly ICommandManager commandManager;
		private readonly ISystemModel systemModel;
		/// <summary>
		/// Scene view of the editor's active scene. While it is null, QQ and DQ are false and the
		/// handlers are not hooked.
		/// </summary>
		private UE scene;
		/// <summary>
		/// Both selection handlers write this flag, so whichever handler ran last decides it.
		/// </summary>
		private bool isContiguousSelection;
		/// <summary>
		/// After a copy, at most one of the two buffers is non-null, because HQ clears both and
		/// then fills the one that matches the scene kind.
		/// </summary>
		private IList<CopiedValue> copiedValues;
		private IList<DaliSceneValue> copiedDaliValues;

		private readonly ILog log = LogManager.GetLogger("Sympholight", "ContentTab.Scenes.CopyExactPasteContext");
		private bool disposed;
		/// <summary>
		/// For DALI scenes this is the stride between devices in the copied list; it is 16 for a
		/// device copy, and a channel copy counts the selected channels on the first channel's device.
		/// </summary>
		private int valuesPerDevice = 16;

		/// <summary>
		/// Only the editor event is hooked here. Selection handlers are attached when the active
		/// scene changes, so the flag stays false until then.
		/// </summary>
		public VZ(MZ editor, ICommandManager commandManager, ISystemModel systemModel)
		{
			this.editor = editor;
			this.commandManager = commandManager;
			this.systemModel = systemModel;
			this.editor.IQ += OnActiveSceneChanged;
		}

		public void Dispose()
		{
			this.IQ(disposing: true);
		}

		/// <summary>
		/// Runs only once. It unhooks the scene handlers and the editor handler when disposing with
		/// a scene attached.
		/// </summary>
		protected void IQ(bool disposing)
		{
			if (disposed)
			{
				return;
			}
			if (disposing && scene != null)
			{
				scene.Devices.CollectionChanged -= OnSelectedDevicesChanged;
				scene.SelectedDevices.CollectionChanged -= OnSelectedDevicesChanged;
				scene.SelectedChannels.IQ -= OnSelectedChannelsChanged;
				editor.IQ -= OnActiveSceneChanged;
			}
			disposed = true;
		}

		/// <summary>
		/// Copy needs at least one selected device or channel and a selection judged contiguous.
		/// </summary>
		public bool QQ
		{
			get
			{
				if (scene != null && (scene.SelectedDevices.Count > 0 || scene.SelectedChannels.IQ.Count > 0))
				{
					return isContiguousSelection;
				}
				return false;
			}
		}

		/// <summary>
		/// Paste needs a selection and the buffer matching the current scene kind. Only the buffer
		/// kind is checked, so data copied in one scene can be pasted into another scene of the
		/// same kind.
		/// </summary>
		public bool DQ
		{
			get
			{
				if (scene != null && (scene.SelectedDevices.Count > 0 || scene.SelectedChannels.IQ.Count > 0))
				{
					if (scene.IsDaliScene && copiedDaliValues == null)
					{
						return false;
					}
					if (!scene.IsDaliScene)
					{
						return copiedValues != null;
					}
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// When copy is not allowed, this only logs a note for a non-contiguous device selection
		/// and leaves the previous buffers as they were.
		/// </summary>
		public void HQ()
		{
			if (!QQ)
			{
				if (scene != null && scene.SelectedDevices.Count > 0 && !isContiguousSelection)
				{
					log.Info("Copying a smaller range of devices is not supported at this time. Defaulting to Copy (All Channels) mode.");
				}
				return;
			}
			// Clearing both buffers means a later paste into a scene of the other kind is refused
			// by DQ.
			copiedValues = null;
			copiedDaliValues = null;
			if (scene.IsDaliScene)
			{
				copiedDaliValues = new List<DaliSceneValue>();
				List<VE> selectedChannels = scene.SelectedChannels.IQ;
				// Channel copy stores one value per selected channel, in selection order. Example:
				// channels 3 and 4 selected on each of two devices give four values and a stride
				// of 2.
				if (selectedChannels.Count > 1)
				{
					valuesPerDevice = 0;
					YE parent = selectedChannels[0].Parent;
					foreach (VE channel in selectedChannels)
					{
						if (channel.Parent == parent)
						{
							valuesPerDevice++;
						}
						DaliSceneValue channelValue = new DaliSceneValue(((ME)channel).ValueInternal);
						copiedDaliValues.Add(channelValue);
					}
				}
				else
				{
					// Device copy builds four values per selected device from its DALI
					// scene-definition attribute, at offsets 0, 4, 8 and 12.
					valuesPerDevice = 16;
					foreach (YE selectedDevice in scene.SelectedDevices)
					{
						for (int i = 0; i < 16; i += 4)
						{
							DaliSceneValue sceneValue = new DaliSceneValue(((IAttributedElement)selectedDevice.SystemDevice).GetAttributeValue<DaliDeviceSceneDefinition>((IAttributeDescriptor<DaliDeviceSceneDefinition>)DaliBallastType.AttributeSceneDefinition), i);
							copiedDaliValues.Add(sceneValue);
						}
					}
				}
			}
			else
			{
				copiedValues = new List<CopiedValue>();
				// Parent devices bring their sub-devices along, and each record notes whether it
				// came from a sub-device.
				foreach (YE device in ExpandSubDevices(scene.SelectedDevices))
				{
					copiedValues.Add(new CopiedValue(device));
				}
			}
		}

		/// <summary>
		/// When paste is not allowed, this only logs which buffer is missing (for a device
		/// selection) and returns without changes.
		/// </summary>
		public void VQ()
		{
			if (!DQ)
			{
				if (scene != null && scene.SelectedDevices.Count > 0)
				{
					if (scene.IsDaliScene && copiedDaliValues == null)
					{
						log.Info("Cannot paste DALI scene data because DALI scene data was not copied.\nRight click the DALI device and select 'Read DALI Scene'");
						return;
					}
					if (!scene.IsDaliScene && copiedValues == null)
					{
						log.Info("Cannot paste selected design data because selected design data was not copied.\nRight click the divice and select 'Read Selected Design Data'");
					}
				}
				return;
			}
			if (scene.IsDaliScene)
			{
				// The two lists are parallel: each slot that gets written adds the target device's
				// ID and the copied value re-indexed to that slot.
				List<Guid> list = new List<Guid>();
				List<DaliSceneValue> list2 = new List<DaliSceneValue>();
				foreach (VE channel in GetPasteTargetChannels())
				{
					int startDeviceIndex = scene.Devices.IndexOf(channel.Parent);
					// Each target channel starts again at the first copied value and spreads the
					// buffer over its own device and the ones after it in scene order.
					int valueIndex = 0;
					// Example: a two-device copy (eight values, stride 16) pasted at channel index
					// 0 on scene device 3 puts values 0 to 3 on device 3 at slots 0, 4, 8 and 12,
					// and values 4 to 7 on device 4.
					for (int j = startDeviceIndex; j < scene.Devices.Count; j++)
					{
						YE targetDevice = scene.Devices[j];
						// Steps by four to match the copy layout; indices of 16 or more are
						// skipped, but the value index still advances.
						for (int k = channel.Index; k < channel.Index + valuesPerDevice; k += 4)
						{
							if (k < 16)
							{
								list.Add(((IAttributedElement)targetDevice.SystemDevice).ID);
								DaliSceneValue daliSceneValue = copiedDaliValues[valueIndex];
								daliSceneValue.Index = k;
								list2.Add(daliSceneValue);
							}
							valueIndex++;
						}
						// Stops once every copied value has been used. If the scene runs out of
						// devices first, the remaining values are not written.
						if (valueIndex >= copiedDaliValues.Count)
						{
							break;
						}
					}
				}
				NA command = new NA(editor.IQ, list, (byte)0, list2, systemModel);
				commandManager.RecordCommand(command);
				return;
			}
			// Non-DALI paste: the targets start as the expanded selection.
			IReadOnlyList<YE> targetDevices = ExpandSubDevices(scene.SelectedDevices);
			if (scene.Devices.Count > 0)
			{
				// Scanning from the end, this finds the last target that is in the scene and is
				// not its final device, and pasting continues after it. If none qualifies,
				// startIndex stays 0 and every unlisted scene device is appended.
				int startIndex = 0;
				List<YE> list3 = new List<YE>(targetDevices);
				for (int i = targetDevices.Count - 1; i >= 0; i--)
				{
					int deviceIndex = scene.Devices.IndexOf(targetDevices[i]);
					if (deviceIndex != -1 && deviceIndex < scene.Devices.Count - 1)
					{
						startIndex = deviceIndex + 1;
						break;
					}
				}
				// Later devices are added in scene order, with each parent group added whole, so
				// extra copied values run on past the selection. Example: scene [a,b,c,d] with
				// selection [b] gives targets [b,c,d].
				for (int i = startIndex; i < scene.Devices.Count; i++)
				{
					YE followingDevice = scene.Devices[i];
					if (!list3.Contains(followingDevice))
					{
						if (followingDevice.SubDevices.Count > 0)
						{
							list3.Add(followingDevice);
							list3.AddRange(followingDevice.SubDevices);
						}
						else if (followingDevice.Parent != null)
						{
							list3.Add(followingDevice.Parent);
							list3.AddRange(followingDevice.Parent.SubDevices);
						}
						else
						{
							list3.Add(followingDevice);
						}
					}
				}
				targetDevices = list3.AsReadOnly();
			}
			// Each list pairs a target device with the copied value converted to that device's
			// kind.
			List<Tuple<WE<ProPhotoColor>, ProPhotoColor>> list4 = new List<Tuple<WE<ProPhotoColor>, ProPhotoColor>>();
			List<Tuple<WE<RgbwColor>, RgbwColor>> list5 = new List<Tuple<WE<RgbwColor>, RgbwColor>>();
			List<Tuple<WE<HdrIntensity>, HdrIntensity>> list6 = new List<Tuple<WE<HdrIntensity>, HdrIntensity>>();
			int valueIndex2 = 0;
			int targetIndex = 0;
			while (valueIndex2 < copiedValues.Count && targetIndex < targetDevices.Count)
			{
				CopiedValue copiedValue = copiedValues[valueIndex2];
				YE targetDevice = targetDevices[targetIndex];
				// A value copied from a sub-device is not written to a parent device, so values
				// are skipped until one that did not come from a sub-device.
				while (copiedValue.IsSubElement && targetDevice.SubDevices.Count > 0)
				{
					valueIndex2++;
					if (valueIndex2 == copiedValues.Count)
					{
						break;
					}
					copiedValue = copiedValues[valueIndex2];
				}
				if (valueIndex2 == copiedValues.Count)
				{
					break;
				}
				// A top-level value is not written to a sub-device, so targets are skipped.
				// Example: values [A,B] against targets [P, P.s1, P.s2, Q] pair P with A and Q
				// with B.
				while (!copiedValue.IsSubElement && targetDevice.Parent != null)
				{
					targetIndex++;
					if (targetIndex == targetDevices.Count)
					{
						break;
					}
					targetDevice = targetDevices[targetIndex];
				}
				if (targetIndex == targetDevices.Count)
				{
					break;
				}
				// A target of none of the three kinds still uses up one copied value.
				if (targetDevice is RE colorDevice)
				{
					list4.Add(new Tuple<WE<ProPhotoColor>, ProPhotoColor>(colorDevice, copiedValue.ColorValue));
				}
				else if (targetDevice is NE rgbwDevice)
				{
					list5.Add(new Tuple<WE<RgbwColor>, RgbwColor>(rgbwDevice, copiedValue.RgbwValue));
				}
				else if (targetDevice is XE intensityDevice)
				{
					list6.Add(new Tuple<WE<HdrIntensity>, HdrIntensity>(intensityDevice, copiedValue.IntensityValue));
				}
				valueIndex2++;
				targetIndex++;
			}
			// Up to three commands are recorded inside one transaction scope, and a failure is
			// logged rather than rethrown.
			try
			{
				using (commandManager.CreateTransaction("Content Scene Edit", "Content Scene Edit Commands"))
				{
					if (list4.Count > 0)
					{
						commandManager.RecordCommand(new PA<ProPhotoColor>(editor.IQ, list4, editor, editor.IQ.PreviewContent));
					}
					if (list5.Count > 0)
					{
						commandManager.RecordCommand(new PA<RgbwColor>(editor.IQ, list5, editor, editor.IQ.PreviewContent));
					}
					if (list6.Count > 0)
					{
						commandManager.RecordCommand(new PA<HdrIntensity>(editor.IQ, list6, editor, editor.IQ.PreviewContent));
					}
				}
			}
			catch (Exception exception)
			{
				log.Error("Failed to paste scene values:", exception);
			}
		}

		/// <summary>
		/// Moves the handlers from the previous scene to the new one, so only changes in the active
		/// scene update the flag. A null new scene leaves nothing hooked.
		/// </summary>
		private void OnActiveSceneChanged(object sender, YZ e)
		{
			if (scene != null)
			{
				scene.Devices.CollectionChanged -= OnSelectedDevicesChanged;
				scene.SelectedDevices.CollectionChanged -= OnSelectedDevicesChanged;
				scene.SelectedChannels.IQ -= OnSelectedChannelsChanged;
			}
			scene = e.IQ?.SceneVM;
			if (scene != null)
			{
				scene.SelectedDevices.CollectionChanged += OnSelectedDevicesChanged;
				// Changes to the device list also re-run the device check, because scene order
				// decides contiguity.
				scene.Devices.CollectionChanged += OnSelectedDevicesChanged;
				scene.SelectedChannels.IQ += OnSelectedChannelsChanged;
			}
		}

		/// <summary>
		/// The flag becomes true only when two or more selected devices appear, in selection order,
		/// as an unbroken run of scene devices that starts at the first selected one. Example: for
		/// devices [a,b,c,d], the selection [b,c] passes, while [c,b] and [b,d] fail.
		/// </summary>
		private void OnSelectedDevicesChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (scene.SelectedDevices.Count <= 1)
			{
				isContiguousSelection = false;
				return;
			}
			int startIndex = -1;
			YE firstSelected = scene.SelectedDevices[0];
			for (int i = 0; i < scene.Devices.Count; i++)
			{
				if (scene.Devices[i] == firstSelected)
				{
					startIndex = i;
					break;
				}
			}
			if (startIndex < 0)
			{
				isContiguousSelection = false;
				return;
			}
			isContiguousSelection = true;
			for (int j = 0; j < scene.SelectedDevices.Count; j++)
			{
				YE selectedDevice = scene.SelectedDevices[j];
				if (j + startIndex >= scene.Devices.Count)
				{
					isContiguousSelection = false;
					break;
				}
				if (selectedDevice != scene.Devices[j + startIndex])
				{
					isContiguousSelection = false;
					break;
				}
			}
		}

		/// <summary>
		/// Contiguous channels need three things: every device holding a selected channel has the
		/// same set of indices, those indices have no gaps, and those devices form an unbroken run
		/// in scene order. Example: channels 2 and 3 on both b and c of [a,b,c] pass; 2 on b and 3
		/// on c fail.
		/// </summary>
		private void OnSelectedChannelsChanged(object sender, EventArgs e)
		{
			if (scene.SelectedChannels.IQ.Count <= 1 && scene.SelectedDevices.Count <= 1)
			{
				isContiguousSelection = false;
				return;
			}
			// With several devices selected and no channels, the flag is set true here without
			// checking device order.
			if (scene.SelectedChannels.IQ.Count == 0)
			{
				isContiguousSelection = true;
				return;
			}
			List<VE> selectedChannels = scene.SelectedChannels.IQ;
			Dictionary<YE, List<int>> dictionary = new Dictionary<YE, List<int>>();
			foreach (VE channel in selectedChannels)
			{
				if (!dictionary.TryGetValue(channel.Parent, out var value))
				{
					value = new List<int>();
					dictionary.Add(channel.Parent, value);
				}
				value.Add(channel.Index);
			}
			HashSet<int> hashSet = null;
			foreach (KeyValuePair<YE, List<int>> entry in dictionary)
			{
				if (hashSet == null)
				{
					hashSet = new HashSet<int>(entry.Value);
				}
				else if (!hashSet.SetEquals(entry.Value))
				{
					isContiguousSelection = false;
					return;
				}
			}
			if (hashSet == null)
			{
				isContiguousSelection = false;
				return;
			}
			List<int> list = new List<int>(hashSet);
			list.Sort();
			int lastIndex = list.Count - 1;
			int firstChannel = list[0];
			// Sorted distinct indices have no gaps exactly when the span equals the count minus
			// one. Example: for {4,5,6}, 6 minus 4 is 2.
			if (list[lastIndex] - firstChannel != lastIndex)
			{
				isContiguousSelection = false;
				return;
			}
			int count = dictionary.Count;
			if (count == 0)
			{
				isContiguousSelection = false;
				return;
			}
			int startIndex = -1;
			ObservableCollection<YE> devices = scene.Devices;
			for (int j = 0; j < devices.Count; j++)
			{
				if (dictionary.ContainsKey(devices[j]))
				{
					startIndex = j;
					break;
				}
			}
			if (startIndex < 0)
			{
				isContiguousSelection = false;
				return;
			}
			isContiguousSelection = true;
			for (int k = startIndex; k < startIndex + count; k++)
			{
				if (k < devices.Count && !dictionary.ContainsKey(devices[k]))
				{
					isContiguousSelection = false;
					break;
				}
			}
		}

		/// <summary>
		/// For a contiguous channel selection, this returns anchor channels, one for each repeat of
		/// the copied block across devices and across channel positions. VQ spreads the buffer from
		/// each anchor. For any other selection, it returns the selected channels as they are.
		/// </summary>
		private List<VE> GetPasteTargetChannels()
		{
			List<VE> list = new List<VE>();
			List<VE> selectedChannels = scene.SelectedChannels.IQ;
			if (isContiguousSelection && selectedChannels.Count > 0)
			{
				Dictionary<YE, List<int>> dictionary = new Dictionary<YE, List<int>>();
				List<int> value = new List<int>();
				foreach (VE channel in selectedChannels)
				{
					// After this loop, value holds the index list of the last channel's device,
					// which supplies channelCount and firstChannel below.
					if (!dictionary.TryGetValue(channel.Parent, out value))
					{
						value = new List<int>();
						dictionary.Add(channel.Parent, value);
					}
					value.Add(channel.Index);
				}
				int deviceRepeat = 1;
				int channelRepeat = 1;
				// Repeats apply only when the selection is a larger exact multiple of the copied
				// block. Example: four values with stride 2 make a two-device block; four selected
				// devices give deviceRepeat 2, and three give 1.
				int copiedDeviceCount = copiedDaliValues.Count / valuesPerDevice;
				int count = dictionary.Count;
				if (count > copiedDeviceCount && count % copiedDeviceCount == 0)
				{
					deviceRepeat = count / copiedDeviceCount;
				}
				int channelStep = valuesPerDevice;
				int channelCount = value.Count;
				if (channelCount > channelStep && channelCount % channelStep == 0)
				{
					channelRepeat = channelCount / channelStep;
				}
				int firstChannel = value[0];
				int startIndex = -1;
				for (int j = 0; j < scene.Devices.Count; j++)
				{
					if (dictionary.ContainsKey(scene.Devices[j]))
					{
						startIndex = j;
						break;
					}
				}
				if (startIndex < 0)
				{
					return list;
				}
				// Example: with deviceRepeat 2, a two-device block and firstChannel 5, the anchors
				// are channel 5 of the start device and channel 5 of the device two places after
				// it.
				for (int k = 0; k < deviceRepeat; k++)
				{
					YE device = scene.Devices[startIndex + k * copiedDeviceCount];
					for (int l = 0; l < channelRepeat; l++)
					{
						VE targetChannel = device.Channels[firstChannel + l * channelStep];
						list.Add(targetChannel);
					}
				}
				return list;
			}
			return selectedChannels;
		}

		/// <summary>
		/// Widens a selection to whole parent groups. A parent brings all its sub-devices. A
		/// sub-device is replaced by its parent and siblings only when some input device is a
		/// parent; otherwise it stays alone. Example: [s1 of P] stays [s1], while [Q, s1 of P]
		/// becomes [Q, Q's subs, P, P's subs].
		/// </summary>
		private static IReadOnlyList<YE> ExpandSubDevices(IReadOnlyCollection<YE> devices)
		{
			List<YE> list = new List<YE>();
			bool hasParentDevices = devices.Any((YE device) => device.SubDevices.Count > 0);
			foreach (YE device in devices)
			{
				if (list.Contains(device))
				{
					continue;
				}
				if (device.SubDevices.Count > 0)
				{
					list.Add(device);
					list.AddRange(device.SubDevices);
				}
				else if (hasParentDevices && device.Parent != null)
				{
					list.Add(device.Parent);
					list.AddRange(device.Parent.SubDevices);
				}
				else
				{
					list.Add(device);
				}
			}
			return list.AsReadOnly();
		}

		/// <summary>
		/// Holds one device's value in all three value kinds, so a paste can write it to a device
		/// of any kind.
		/// </summary>
		private sealed class CopiedValue
		{
			private readonly ProPhotoColor colorValue;
			private readonly RgbwColor rgbwValue;
			private readonly HdrIntensity intensityValue;
			private readonly bool isSubElement;

			public CopiedValue(YE device)
			{
				// A device of none of the three kinds leaves all three values at their defaults.
				isSubElement = device.Parent != null;
				if (device is RE colorDevice)
				{
					colorValue = colorDevice.Value;
					rgbwValue = new RgbwColor(ColorValue.R, ColorValue.G, ColorValue.B, ColorValue.A);
					// Intensity is the luma-weighted sum of R, G and B, clamped to 0..1, with
					// alpha kept. Example: pure red (1,0,0) gives 0.299.
					float intensity = 0.299f * ColorValue.R + 0.587f * ColorValue.G + 0.114f * ColorValue.B;
					if (intensity < 0f)
					{
						intensity = 0f;
					}
					if (intensity > 1f)
					{
						intensity = 1f;
					}
					intensityValue = new HdrIntensity(intensity) { A = ColorValue.A };
				}
				else if (device is NE rgbwDevice)
				{
					rgbwValue = rgbwDevice.Value;
					colorValue = new ProPhotoColor(RgbwValue.R, RgbwValue.G, RgbwValue.B, RgbwValue.A);
					float intensity = 0.299f * RgbwValue.R + 0.587f * RgbwValue.G + 0.114f * RgbwValue.B;
					// This averages the luma with W. Example: R=G=B=1 and W=0 give 0.5. W is not
					// carried into the colour value.
					intensity = 0.5f * intensity + 0.5f * RgbwValue.W;
					if (intensity < 0f)
					{
						intensity = 0f;
					}
					if (intensity > 1f)
					{
						intensity = 1f;
					}
					intensityValue = new HdrIntensity(intensity) { A = RgbwValue.A };
				}
				else if (device is XE intensityDevice)
				{
					intensityValue = intensityDevice.Value;
					colorValue = new ProPhotoColor(IntensityValue.I, IntensityValue.I, IntensityValue.I, IntensityValue.A);
					rgbwValue = new RgbwColor(IntensityValue.I, IntensityValue.I, IntensityValue.I, IntensityValue.A);
				}
			}

			public ProPhotoColor ColorValue
			{
				get
				{
					return colorValue;
				}
			}

			public RgbwColor RgbwValue
			{
				get
				{
					return rgbwValue;
				}
			}

			public HdrIntensity IntensityValue
			{
				get
				{
					return intensityValue;
				}
			}

			public bool IsSubElement
			{
				get
				{
					return isSubElement;
				}
			}
		}
	}
}
