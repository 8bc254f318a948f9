/*
 * Keeps an id-indexed registry of timeline layout objects (items, tracks and animation tracks) for
 * one editor. Such objects are created, copied or loaded here so that they are registered as they
 * are built. Initialize must run first: it sets the editor every created object receives and
 * clears the registry. Copies remap content through a map supplied by the caller and drop any part
 * whose content has no entry. The registry is used to avoid track id clashes and to decide which
 * items FindItems returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Configuration;
using Torverex.Devices.Interfaces.Dali.Faders;
using Torverex.Devices.Interfaces.SymplTrace.Topology;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Content.Model;
using SympholightCore.ShowManagement.Persistence.TimelineLayoutModel;
using Sympholight.Timeline.Control;
using Sympholight.Timeline.Control.Model;

namespace A;

internal sealed class TimelineLayoutMap
{
    /// @description A list of device function classes that prohibit tracks for child nodes. 
    /// For such device, the children track should be merged to the parent track.
    internal static List<DeviceFunctionClass> ClassesWithoutChildTracks = new(
    [
        DaliBallastFuncSpec.Class,
        DaliOsmInputFuncSpec.Class,
        DaliStdInputFuncSpec.Class,
        SymplTraceDeviceTypes.SymplTraceDeviceClass,
    ]);

    /// <summary>
    /// Null until Initialize is called; every object built here gets this editor.
    /// </summary>
    private TimeLineEditor editor;
    /// <summary>
    /// A dictionary helps to quickly find the object by the id.
    /// Need this in UPC selection for prevent the repeat appearance of same UPC group in multiple layout groups tracks.
    /// </summary>
    private readonly Dictionary<Guid, TimelineLayoutObject> objectsById = new();

    public void Initialize(TimeLineEditor timeLineEditor)
    {
        editor = timeLineEditor;
        objectsById.Clear();
    }

    public TimelineLayoutItem CopyAndRegisterItem(TimelineLayoutItem source, Dictionary<DesignTimeContentObject, DesignTimeContentObject> contentMap, bool newIds)
    {
        var timelineLayoutItem = CopyItem(source, contentMap, newIds);
        // Registers the whole copied subtree, including animation tracks, not just the top item.
        if (timelineLayoutItem != null)
            RegisterRecursive(timelineLayoutItem);
        return timelineLayoutItem;
    }

    /// <summary>
    /// Keeps the source ids and does not register the copy.
    /// </summary>
    public TimelineLayoutItem CopyItem(TimelineLayoutItem source, Dictionary<DesignTimeContentObject, DesignTimeContentObject> contentMap) => CopyItem(source, contentMap, newIds: false);

    public TimelineLayoutItem Persistent2LayoutObject(PersistentTimelineLayoutItem persistentItem, DesignTimeContent content, TimeLineEditor timeLineEditor)
    {
        TimelineLayoutItem timelineLayoutItem;
        // Passes the stored editor rather than timeLineEditor, and a null id set, so track ids are
        // not deduplicated. Only the top item is registered, not its nested tracks or items.
        PersistentTimelineLayoutModelReader.ReadItem(persistentItem, content, editor, null, out timelineLayoutItem);
        if (timelineLayoutItem != null)
            Register(timelineLayoutItem);
        return timelineLayoutItem;
    }

    public TimelineLayoutItem CreateItem(DesignTimeContentObject content)
    {
        var timelineLayoutItem = new TimelineLayoutItem(content, Guid.NewGuid(), editor);
        Register(timelineLayoutItem);
        return timelineLayoutItem;
    }

    public TimelineLayoutItem CreateItem(DesignTimeContentObject content, long start, long length)
    {
        var timelineLayoutItem = new TimelineLayoutItem(content, start, length, 0L, 0.0, 0.0, 0.0, 0.0, Guid.NewGuid(), editor);
        Register(timelineLayoutItem);
        return timelineLayoutItem;
    }

    public TimelineLayoutTrack DuplicateLayoutObject(LayoutGroup group, Guid id)
    {
        // Uses the caller's id without checking the registry. If the id is already registered,
        // that entry is overwritten to point at this track.
        var timelineLayoutTrack = new TimelineLayoutTrack(group, 70.0, mute: false, solo: false, isExpanded: false, id, editor);
        Register(timelineLayoutTrack);
        return timelineLayoutTrack;
    }

    public TimelineLayoutTrack DuplicateLayoutObject(DesignTimeContentObject content, Guid id)
    {
        var timelineLayoutTrack = new TimelineLayoutTrack(content, 70.0, mute: false, isExpanded: false, id, editor);
        Register(timelineLayoutTrack);
        return timelineLayoutTrack;
    }

    public TimelineLayoutTrack Persistent2LayoutObject(PersistentTimelineLayoutTrack persistentTrack, DesignTimeContent content)
    {
        // A track id already in the registry is replaced in the persisted track itself before
        // reading.
        if (objectsById.ContainsKey(persistentTrack.ID))
            persistentTrack.ID = Guid.NewGuid();
        var timelineLayoutTrack = PersistentTimelineLayoutModelReader.ReadTrack(persistentTrack, content, editor, null);
        // ReadTrack can return null, which Register ignores. Nested items of the track are not
        // registered.
        Register(timelineLayoutTrack);
        return timelineLayoutTrack;
    }

    public void Unregister(TimelineLayoutObject layoutObject)
    {
        if (layoutObject == null) return;
        objectsById.Remove(layoutObject.ID);
    }

    public TimelineLayoutTrack CreateTrack(LayoutGroup group)
    {
        // The group id becomes the track id unless that id is already registered, in which case
        // the track gets a fresh id.
        var id = objectsById.ContainsKey(group.ID) ? Guid.NewGuid() : group.ID;
        var timelineLayoutTrack = new TimelineLayoutTrack(group, 70.0, mute: false, solo: false, isExpanded: false, id, editor);
        Register(timelineLayoutTrack);
        return timelineLayoutTrack;
    }

    public TimelineLayoutTrack CreateTrack(DesignTimeContentObject content)
    {
        var timelineLayoutTrack = new TimelineLayoutTrack(content, 70.0, mute: false, isExpanded: false, Guid.NewGuid(), editor);
        Register(timelineLayoutTrack);
        return timelineLayoutTrack;
    }

    public TimelineLayoutAnimationTrack CreateAnimationTrack(DesignTimeContentObject content, DesignTimeContentObject animationParent)
    {
        var animationTrack = new TimelineLayoutAnimationTrack(content, animationParent, 40.0, editor);
        Register(animationTrack);
        return animationTrack;
    }

    public IEnumerable<TimelineLayoutItem> FindItems(Guid id)
    {
        // An item counts only if none of its nested content objects has this id or is already
        // registered.
        bool canbecontained(TimelineLayoutItem item)
        {
            if (item != null)
                return IsAvailable(item.Content, id);
            return false;
        }

        // An exact id match on a registered item returns just that item. Otherwise the result is a
        // lazy query over the registry, evaluated when enumerated, not when called.
        if (objectsById.TryGetValue(id, out var value) && value is TimelineLayoutItem timelineLayoutItem)
            return new TimelineLayoutItem[]
            {
                timelineLayoutItem
            };
        return from entry in objectsById
            where entry.Value is TimelineLayoutItem
            select entry.Value as TimelineLayoutItem into item
            where canbecontained(item)
            select item;
    }

    internal TimelineLayoutTrack GetOrCreateTrack(TimelineLayoutItem item, LayoutGroup group)
    {
        // The first child track whose group has the same id is reused. This check runs before the
        // class check, so an existing track is returned even for a class in
        // ClassesWithoutChildTracks.
        foreach (TimelineLayoutTrack child in item.Children)
        {
            if (child.Group != null && child.Group.ID == group.ID)
                return child;
        }
        // Merge rule from ClassesWithoutChildTracks: the caller gets null and must fall back to the parent track.
        if (ClassesWithoutChildTracks.Contains<IDeviceFunctionClass>(group.FunctionClass))
            return null;
        var timelineLayoutTrack2 = CreateTrack(group);
        item.AddChild(timelineLayoutTrack2);
        return timelineLayoutTrack2;
    }

    internal IList<TimelineLayoutTrack> GetOrCreateTracks(TimelineLayoutItem item, LayoutGroup group)
    {
        // Checked before the search, so unlike GetOrCreateTrack, existing tracks of such a group
        // are not returned either.
        if (ClassesWithoutChildTracks.Contains<IDeviceFunctionClass>(group.FunctionClass))
            return null;
        var list = new List<TimelineLayoutTrack>();
        foreach (TimelineLayoutTrack child in item.Children)
        {
            if (child.Group != null && child.Group.ID == group.ID)
                list.Add(child);
        }
        // Never returns an empty list: when no track matches, a new one is created, attached and
        // returned.
        if (list.Count == 0)
        {
            var timelineLayoutTrack2 = CreateTrack(group);
            item.AddChild(timelineLayoutTrack2);
            list.Add(timelineLayoutTrack2);
        }
        return list;
    }

    internal void RemoveTracks(TimelineLayoutItem item, LayoutGroup group)
    {
        // Iterates a snapshot because matching children are removed from the item during the loop.
        var array = item.Children.ToArray();
        for (int i = 0; i < array.Length; i += 1)
        {
            var timelineLayoutTrack = (TimelineLayoutTrack)array[i];
            if (timelineLayoutTrack.Group != null && timelineLayoutTrack.Group.ID == group.ID)
            {
                item.RemoveChild(timelineLayoutTrack);
                Unregister(timelineLayoutTrack);
            }
        }
    }

    internal void RegisterRecursive(TimelineLayoutObject layoutObject)
    {
        Register(layoutObject);
        // Animation tracks are registered but not recursed into; recursion through Children covers
        // tracks and items.
        if (layoutObject is TimelineLayoutItem timelineLayoutItem)
        {
            foreach (TimelineLayoutAnimationTrack animationTrack in timelineLayoutItem.AnimationTracks)
            {
                Register(animationTrack);
            }
        }
        foreach (TimelineLayoutObject child in layoutObject.Children)
        {
            RegisterRecursive(child);
        }
    }

    private TimelineLayoutItem CopyItem(TimelineLayoutItem source, Dictionary<DesignTimeContentObject, DesignTimeContentObject> contentMap, bool newIds)
    {
        // A null source or null content yields null. An item whose content has no entry in
        // contentMap is dropped together with its whole subtree.
        if (source?.Content == null)
            return null;
        if (contentMap.TryGetValue(source.Content, out var content))
        {
            var id = newIds ? Guid.NewGuid() : source.ID;
            var item = new TimelineLayoutItem(content, id, editor)
            {
                IsAnchoredLeft = source.IsAnchoredLeft,
                IsAnchoredRight = source.IsAnchoredRight,
                Start = source.Start,
                Length = source.Length,
                Angle = source.Angle,
                Pan = source.Pan,
                Tilt = source.Tilt,
                Roll = source.Roll,
                BasedOnTemplateGuid = source.BasedOnTemplateGuid,
            };
            foreach (TimelineLayoutAnimationTrack item2 in source.AnimationTracks)
            {
                TimelineLayoutAnimationTrack animationTrack = CopyAnimationTrack(item2, contentMap);
                if (animationTrack != null)
                    item.AddAnimationTrack(animationTrack);
            }
            foreach (TimelineLayoutObject child in source.Children)
            {
                TimelineLayoutTrack timelineLayoutTrack = CopyTrack(child as TimelineLayoutTrack, contentMap, newIds);
                if (timelineLayoutTrack != null)
                    item.AddChild(timelineLayoutTrack);
            }
            return item;
        }
        return null;
    }

    private TimelineLayoutTrack CopyTrack(TimelineLayoutTrack source, Dictionary<DesignTimeContentObject, DesignTimeContentObject> contentMap, bool newIds)
    {
        TimelineLayoutTrack timelineLayoutTrack = null;
        Guid id = newIds ? Guid.NewGuid() : source.ID;
        // Group tracks keep the same group object without remapping. Content tracks are copied
        // only if their content has an entry in the map.
        if (source.Group != null)
        {
            timelineLayoutTrack = new TimelineLayoutTrack(source.Group, source.Height, source.IsMuted, source.IsSolo, source.IsExpanded, id, editor);
        }
        else
        {
            DesignTimeContentObject content = source.Content;
            if (content != null && contentMap.TryGetValue(content, out var value))
                timelineLayoutTrack = new TimelineLayoutTrack(value, source.Height, source.IsMuted, source.IsExpanded, id, editor);
        }
        if (timelineLayoutTrack != null)
        {
            foreach (TimelineLayoutObject child in source.Children)
            {
                TimelineLayoutItem timelineLayoutItem = CopyItem(child as TimelineLayoutItem, contentMap, newIds);
                if (timelineLayoutItem != null)
                    timelineLayoutTrack.AddChild(timelineLayoutItem);
            }
            return timelineLayoutTrack;
        }
        return null;
    }

    private TimelineLayoutAnimationTrack CopyAnimationTrack(TimelineLayoutAnimationTrack source, Dictionary<DesignTimeContentObject, DesignTimeContentObject> contentMap)
    {
        // Both the content and the animation parent must have entries in the map, or the animation
        // track is left out.
        if (source.Content == null || source.AnimationParent == null)
            return null;
        if (contentMap.TryGetValue(source.Content, out var value) && contentMap.TryGetValue(source.AnimationParent, out var value2))
            return new TimelineLayoutAnimationTrack(value, value2, source.Height, editor);
        return null;
    }

    /// <summary>
    /// Recursive walk over content-valued properties, not checking the content's own id. Returns
    /// false as soon as a nested object has the given id or is itself registered. Null content, or
    /// content with no such properties, counts as available.
    /// </summary>
    private bool IsAvailable(DesignTimeContentObject content, Guid id)
    {
        if (content != null)
        {
            foreach (DesignTimeProperty property in content.Properties)
            {
                var designTimeContentObject = property.Value as DesignTimeContentObject;
                if (designTimeContentObject != null)
                {
                    if (designTimeContentObject.ID == id)
                        return false;
                    if (objectsById.ContainsKey(designTimeContentObject.ID))
                        return false;
                    if (!IsAvailable(designTimeContentObject, id))
                        return false;
                }
            }
        }
        return true;
    }

    private void Register(TimelineLayoutObject layoutObject)
    {
        if (layoutObject != null)
            objectsById[layoutObject.ID] = layoutObject;
    }
}
