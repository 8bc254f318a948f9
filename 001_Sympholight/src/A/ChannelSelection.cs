/*
 * Tracks which channel models are selected across the devices of one category, and keeps each
 * model's IsSelected flag in step with the internal set. Single-channel and column calls either
 * replace the selection or add to it. When a range is asked for and an anchor exists, the helpers
 * order the anchor and the clicked channel by channel index, and also by device position for
 * single channels, and SelectRange fills that block. Plain clicks set the anchor, so a range only
 * takes effect after an earlier call has set it. Each public selection call ends by raising
 * SelectionChanged.
 */
using System;
using System.Collections.Generic;
using Sympholight.ContentTab.Scenes.SceneEditorControl.ViewModel;

namespace A;

internal sealed class ChannelSelection {
    private ChannelModel anchorChannel;

    private readonly HashSet<ChannelModel> selectedChannels = new();

    public event EventHandler SelectionChanged;

    /// <summary>
    /// Hands out a fresh copy, so callers cannot change the internal set; the order follows HashSet
    /// enumeration.
    /// </summary>
    public List<ChannelModel> SelectedChannels => new(selectedChannels);

    public void ClearSelection() {
        // Resets each model's flag before the set is emptied. This method raises no
        // SelectionChanged itself; its callers raise it.
        foreach (var channel in selectedChannels) channel.IsSelected = OF.IQ(85811) != 0;
        selectedChannels.Clear();
    }

    public bool IsSelected(ChannelModel channel) {
        return selectedChannels.Contains(channel);
    }

    public ChannelModel AnchorChannel => anchorChannel;

    private void Select(ChannelModel channel) {
        selectedChannels.Add(channel);
        channel.IsSelected = OF.IQ(85815) != 0;
    }

    private void Deselect(ChannelModel channel) {
        selectedChannels.Remove(channel);
        channel.IsSelected = OF.IQ(85819) != 0;
    }

    private void OnSelectionChanged() {
        SelectionChanged?.Invoke(this, EventArgs.Empty);
    }

    public void SelectColumn(ChannelModel channel, bool addToSelection, bool extendRange) {
        if (!addToSelection)
            ClearSelection();

        // The column's last device is the category's device count less a value from OF.IQ, taken
        // from the clicked channel's own category.
        var lastDevice = channel.Parent.ParentCategory.Devices.Count - OF.IQ(85823);
        int firstChannel, lastChannel;
        firstChannel = lastChannel = channel.Index;
        // Without an anchor there is no range to build, so the clicked channel becomes the anchor
        // and only its own index is used.
        if (extendRange && anchorChannel != null) {
            GetChannelRange(channel, out firstChannel, out lastChannel);
        }
        else {
            anchorChannel = channel;
        }

        // A column covers every device from the OF.IQ start position to lastDevice, at the same
        // channel indices.
        SelectRange(OF.IQ(85827), lastDevice, firstChannel, lastChannel);
        OnSelectionChanged();
    }

    public void SelectChannel(ChannelModel channel, bool addToSelection, bool extendRange, bool exclusive = false) {
        // Exclusive mode ignores addToSelection and extendRange: the result is exactly this
        // channel, which also becomes the anchor.
        if (exclusive) {
            ClearSelection();
            Select(channel);
            anchorChannel = channel;
            OnSelectionChanged();
            return;
        }

        if (!addToSelection)
            ClearSelection();

        // Selects a block spanning both the channel indices and the device positions between the
        // anchor and the click. The anchor stays put, so later range clicks extend from the same
        // point.
        if (extendRange && anchorChannel != null) {
            GetChannelRange(channel, out var firstChannel, out var lastChannel);
            GetDeviceRange(channel, out var firstDevice, out var lastDevice);
            SelectRange(firstDevice, lastDevice, firstChannel, lastChannel);
        }
        else if (IsSelected(channel)) {
            Deselect(channel);
        }
        else {
            Select(channel);
            anchorChannel = channel;
        }

        OnSelectionChanged();
    }

    private void SelectRange(int firstDevice, int lastDevice, int firstChannel, int lastChannel) {
        // Devices are reached through the anchor, so the anchor must be non-null; both callers set
        // it or check it first.
        var devices = anchorChannel.Parent.ParentCategory.Devices;
        // Gives up when both channel bounds, or both device bounds, are under the OF.IQ
        // thresholds, or when the category has no devices.
        if (firstChannel < OF.IQ(85831) && lastChannel < OF.IQ(85835) || (firstDevice < OF.IQ(85839) && lastDevice < OF.IQ(85843) || devices.Count == 0))
            return;

        // If only one bound of a pair is under its threshold, it takes the other bound, so that
        // pair shrinks to a single index.
        if (firstDevice < OF.IQ(85847))
            firstDevice = lastDevice;
        if (lastDevice < OF.IQ(85851))
            lastDevice = firstDevice;
        if (firstChannel < OF.IQ(85855))
            firstChannel = lastChannel;
        if (lastChannel < OF.IQ(85859))
            lastChannel = firstChannel;

        // The upfront channel bound check uses the channel count of the device at OF.IQ(85863); each
        // device's loop below also stops at that device's own channel count.
        if (lastDevice > devices.Count || lastChannel > devices[OF.IQ(85863)].Channels.Length)
            return;

        // The inner loop also stops at each device's own channel count, so devices with fewer
        // channels contribute only the channels they have.
        for (var device = firstDevice; device <= lastDevice; device += OF.IQ(85871))
        for (var channel = firstChannel; channel <= lastChannel && channel < devices[device].Channels.Length; channel += OF.IQ(85867))
            Select(devices[device].Channels[channel]);
    }

    /// <summary>
    /// Puts the two indices in order, so first is never greater than last. For example, anchor 5
    /// and click 2 give first 2 and last 5.
    /// </summary>
    private void GetChannelRange(ChannelModel channel, out int first, out int last) {
        if (anchorChannel.Index < channel.Index) {
            first = anchorChannel.Index;
            last = channel.Index;
            return;
        }

        first = channel.Index;
        last = anchorChannel.Index;
    }

    /// <summary>
    /// Device positions come from IndexOf on the anchor's device list and are swapped when needed,
    /// so first ends up no greater than last.
    /// </summary>
    private void GetDeviceRange(ChannelModel channel, out int first, out int last) {
        var devices = anchorChannel.Parent.ParentCategory.Devices;
        first = devices.IndexOf(anchorChannel.Parent);
        last = devices.IndexOf(channel.Parent);
        if (first > last) {
            var temp = first;
            first = last;
            last = temp;
        }
    }
}
