/*
 * Rebuilds timeline layouts from a persisted layout model and adds each rebuilt top-level item to
 * the timeline model. Content references are resolved against design-time content.
 * LoadFromPersistentModel rejects anything other than version 1608 of the persisted model, then
 * calls ReadItem for each layout. ReadItem and ReadTrack recurse into each other to build nested
 * items and tracks. They share one set of track ids across the whole load, so a repeated track id
 * is replaced with a fresh one. TimelineLayoutMap also calls both static readers, passing a null
 * id set, which skips that check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Content.Model;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Devices.Arrangement;
using Sympholight;
using Sympholight.Editor;
using Sympholight.Timeline.Control.Model;
using Sympholight.Timeline.Control;
using SympholightCore.ShowManagement.Persistence;
using SympholightCore.ShowManagement.Persistence.TimelineLayoutModel;

namespace A;

internal sealed class PersistentTimelineLayoutModelReader : IPersistentModelReader
{
    public static int cht;

    private readonly DesignTimeContent content;

    private readonly TimeLinePersistence model;

    private readonly log4net.ILog log = log4net.LogManager.GetLogger("TimelineLayoutModelIo");

    public PersistentTimelineLayoutModelReader(TimeLinePersistence timelineModel, DesignTimeContent designTimeContent)
    {
        model = timelineModel;
        content = designTimeContent;
    }

    public Type GetEditableModelType()
    {
        return typeof(TimeLinePersistence);
    }

    public Type GetPersistentModelType()
    {
        return typeof(PersistentTimelineLayoutModel);
    }

    public int GetPersistentModelVersion()
    {
        // Must match the version check in LoadFromPersistentModel; a model with any other version
        // is rejected there.
        return 1608;
    }

    public bool LoadFromPersistentModel(IPersistentModel persistentModel)
    {
        // Uses the design-time content given to the constructor.
        return LoadFromPersistentModel(persistentModel, content);
    }

    public bool LoadFromPersistentModel(IPersistentModel persistentModel, DesignTimeContent designTimeContent)
    {
        // A model of the wrong type is reported with the same version warning as a wrong version.
        if (!(persistentModel is PersistentTimelineLayoutModel) || persistentModel.Version != 1608)
        {
            log.Warn("Timeline model load error because of wrong version!");
            return false;
        }

        // One set for the whole load, so a track id reused in two different layouts is also
        // replaced, not only repeats within one layout.
        var hashSet = new HashSet<Guid>();
        var layoutModel = (PersistentTimelineLayoutModel)persistentModel;
        if (layoutModel.Layouts != null)
        {
            foreach (var persistentTimelineLayoutItem in layoutModel.Layouts)
            {
                ReadItem(persistentTimelineLayoutItem, designTimeContent, model.Editor, hashSet, out var timelineLayoutItem2);
                // A layout whose content cannot be found yields a null item and is left out, and
                // the load still returns true.
                if (timelineLayoutItem2 != null) model.AddLayoutToLayoutDict(timelineLayoutItem2);
            }
        }

        return true;
    }

    public bool UpdateFromPersistentModel(IPersistentModel persistentModel)
    {
        return true;
    }

    public static bool ReadItem(PersistentTimelineLayoutItem persistentItem, DesignTimeContent designTimeContent, TimeLineEditor editor, HashSet<Guid> usedTrackIds,
        out TimelineLayoutItem item)
    {
        // item stays null on every failure path. Any exception is caught and reported only as a
        // false result.
        item = null;
        bool result = true;
        try
        {
            DesignTimeContentObject designTimeContentObject = designTimeContent.Find(persistentItem.ContentID);
            if (designTimeContentObject != null)
            {
                // An empty stored id gets a new Guid, so every item built here has a nonempty id.
                Guid guid = (persistentItem.ID != Guid.Empty) ? persistentItem.ID : Guid.NewGuid();
                var timelineLayoutItem = new TimelineLayoutItem(designTimeContentObject, persistentItem.Start, persistentItem.Length,
                    persistentItem.Offset, persistentItem.Angle, persistentItem.Pan, persistentItem.Tilt, persistentItem.Roll, guid, editor)
                {
                    IsAnchoredLeft = persistentItem.IsAnchoredLeft,
                    IsAnchoredRight = persistentItem.IsAnchoredRight,
                    BasedOnTemplateGuid = persistentItem.BasedOnTemplate
                };
                DesignTimeContentObject fadeInConfig = designTimeContent.Find(persistentItem.FadeInID);
                timelineLayoutItem.FadeInConfig = fadeInConfig;
                DesignTimeContentObject fadeOutConfig = designTimeContent.Find(persistentItem.FadeOutID);
                timelineLayoutItem.FadeOutConfig = fadeOutConfig;
                if (persistentItem.AnimationTracks != null)
                {
                    foreach (var persistentAnimationTrack in persistentItem.AnimationTracks)
                    {
                        AddAnimationTrack(persistentAnimationTrack, designTimeContent, timelineLayoutItem);
                    }
                }

                if (persistentItem.Tracks != null)
                {
                    // Per-item set of content ids seen across all of this item's tracks. Content
                    // that appears in two of its tracks is kept only in the track read first.
                    var hashSet = new HashSet<Guid>();
                    foreach (var persistentTimelineLayoutTrack in persistentItem.Tracks)
                    {
                        if (usedTrackIds != null)
                        {
                            if (usedTrackIds.Contains(persistentTimelineLayoutTrack.ID))
                            {
                                // The persisted track is changed in place, so ReadTrack later
                                // builds the track with this new id.
                                persistentTimelineLayoutTrack.ID = Guid.NewGuid();
                            }

                            usedTrackIds.Add(persistentTimelineLayoutTrack.ID);
                        }

                        if (persistentTimelineLayoutTrack.Items != null)
                        {
                            bool flag = false;
                            // Walking backwards keeps indexes valid while removing. Within one
                            // track, the last copy of a content id survives: items X, Y, X become
                            // Y, X. The persisted list itself is shortened.
                            for (int i = persistentTimelineLayoutTrack.Items.Count - 1; i >= 0; i--)
                            {
                                var persistentTimelineLayoutItem2 = persistentTimelineLayoutTrack.Items[i];
                                if (persistentTimelineLayoutItem2.ContentID != Guid.Empty &&
                                    !hashSet.Add(persistentTimelineLayoutItem2.ContentID))
                                {
                                    persistentTimelineLayoutTrack.Items.RemoveAt(i);
                                    flag = true;
                                }
                            }

                            // A track is skipped only if deduplication emptied it; a track that
                            // was empty already is still read.
                            if (flag && persistentTimelineLayoutTrack.Items.Count == 0)
                            {
                                continue;
                            }
                        }

                        TimelineLayoutTrack timelineLayoutTrack = ReadTrack(persistentTimelineLayoutTrack, designTimeContent, editor, usedTrackIds);
                        if (timelineLayoutTrack != null)
                        {
                            timelineLayoutItem.AddChild(timelineLayoutTrack);
                        }
                    }
                }

                item = timelineLayoutItem;
            }
            else
            {
                // Missing content fails the whole item, including all of its nested tracks.
                ShowFileManager.Log.Warn("Load timeline layout model failed because related content is missing.");
                result = false;
            }
        }
        catch
        {
            result = false;
        }

        return result;
    }

    public static TimelineLayoutTrack ReadTrack(PersistentTimelineLayoutTrack persistentTrack, DesignTimeContent designTimeContent, TimeLineEditor editor,
        HashSet<Guid> usedTrackIds)
    {
        TimelineLayoutTrack track = null;
        try
        {
            Guid guid = (persistentTrack.ID != Guid.Empty) ? persistentTrack.ID : Guid.NewGuid();
            // A nonempty ContentID makes this a content track, whose constructor takes no solo
            // flag. Only when ContentID is empty is the track built from a layout group, which
            // needs both a group id and a layout name.
            if (!object.Equals(persistentTrack.ContentID, Guid.Empty))
            {
                track = new TimelineLayoutTrack(designTimeContent.Find(persistentTrack.ContentID), persistentTrack.TrackHeight, persistentTrack.IsMuted, persistentTrack.IsExpanded, guid, editor);
            }
            else
            {
                if (persistentTrack.GroupID == Guid.Empty || persistentTrack.GroupLayout == null)
                {
                    ShowFileManager.Log.Warn("Timeline layout model error: invalid track configuration.");
                    return null;
                }

                // FindGroup returns null when no group matches, and that null is passed to the
                // constructor as is.
                track = new TimelineLayoutTrack(FindGroup(editor.LayoutEditor, persistentTrack.GroupID, persistentTrack.GroupLayout), persistentTrack.TrackHeight, persistentTrack.IsMuted, persistentTrack.IsSolo, persistentTrack.IsExpanded, guid, editor);
            }

            if (persistentTrack.Items != null)
            {
                // Nested items reuse the same usedTrackIds set, so the duplicate-id check
                // continues deeper down. Items that fail to read are left out.
                foreach (var persistentItem in persistentTrack.Items)
                {
                    TimelineLayoutItem item;
                    ReadItem(persistentItem, designTimeContent, editor, usedTrackIds, out item);
                    if (item != null)
                    {
                        track.AddChild(item);
                    }
                }
            }
        }
        catch
        {
            // After an exception the track built so far is still returned, possibly holding only
            // some of its items.
            ShowFileManager.Log.Warn("Timeline layout model error: invalid track configuration.");
        }

        return track;
    }

    private static void AddAnimationTrack(PersistentAnimationTrack persistentAnimationTrack, DesignTimeContent designTimeContent, TimelineLayoutItem item)
    {
        var designTimeContentObject = designTimeContent.Find(persistentAnimationTrack.ContentID);
        // When the stored parent id does not resolve, the owning item's content is used as the
        // animation parent.
        var designTimeContentObject2 = designTimeContent.Find(persistentAnimationTrack.ParentID) ?? item.Content;
        TimelineLayoutAnimationTrack animationTrack = new TimelineLayoutAnimationTrack(designTimeContentObject, designTimeContentObject2, persistentAnimationTrack.TrackHeight, item.Editor);
        item.AddAnimationTrack(animationTrack);
    }

    private static LayoutGroup FindGroup(LayoutEditor layoutEditor, Guid groupId, string layoutName)
    {
        // Matches the layout by name first, then the group by id, and returns the first match.
        // Null with a warning means nothing matched.
        foreach (Layout layout in layoutEditor.Layouts)
        {
            if (layout.Name == layoutName)
            {
                foreach (LayoutGroup layoutGroup in layout.Groups)
                {
                    if (layoutGroup.ID == groupId)
                    {
                        return layoutGroup;
                    }
                }
            }
        }

        ShowFileManager.Log.Warn("Sympholight group load error: LayoutGroup not found.");
        return null;
    }
}
