/*
 * Rebuilds a timeline from a saved persistent layout model. LoadFromPersistentModel checks the
 * model's type and version, copies the live-preview flag, then hands each top-level layout item to
 * ReadLayoutItem and attaches the results to the parent timeline model. ReadLayoutItem and
 * ReadTrack call each other to restore the nested tree of items and tracks. Content, fade and
 * animation references are resolved through the design-time content store, and group references
 * through the patch editor's layouts. Failures are logged and the failing piece is dropped, so one
 * bad entry does not stop the rest of the load.
 */
namespace Renbevel.Timeline.Control {
  using System;
  using Sympholight.Editor;
  using Sympholight.Timeline.Control.Model;
  using SympholightCore.ContentModel;
  using SympholightCore.Arrangement;

  using log4net;

  using SympholightCore.ShowManagement.Persistence;
  using SympholightCore.ShowManagement.Persistence.TimelineLayoutModel;

  public sealed class PersistentModelReader {
    private readonly DesignTimeContent _contentStore;
    private readonly TimelineModel _parent;
    private readonly ILog _logger = LogManager.GetLogger(@"Renbevel.Timeline.Control.PersistentModelReader");

    /// <summary>
    /// Initializes a new instance of the PersistentModelReader class.
    /// </summary>
    public PersistentModelReader(TimelineModel parent, DesignTimeContent designTimeContent) {
      this._parent = parent;
      this._contentStore = designTimeContent;
    }


    public bool LoadFromPersistentModel(PersistentModel persistentModel) {
      // Both the type and the version must match what the parent model stamps on save; either
      // mismatch rejects the whole file before any state on the parent is changed.
      if (!(persistentModel is PersistentTimelineLayoutModel) || persistentModel.Version != this._parent.GetPersistentModelVersion()) {
        this._logger.Warn(@"loading of file failed because the version of the saved show file is incompatible with this version of Renbevel");
        return false;
      }
      PersistentTimelineLayoutModel persistentTimeLineModel = (PersistentTimelineLayoutModel) persistentModel;
      this._parent.IsLivePreviewEnabled = persistentTimeLineModel.IsLivePreviewEnabled;
      if (persistentTimeLineModel.Layouts != null) {
        // Items that fail to read come back null and are skipped, so a load with some missing
        // items still returns true.
        foreach (PersistentTimelineLayoutItem item in persistentTimeLineModel.Layouts) {
          TimelineLayoutItem layoutItem;
          ReadLayoutItem(item, this._contentStore, this._parent.Editor, out layoutItem);
          if (layoutItem != null) {
            this._parent.AddLayoutItem(layoutItem);
          }
        }
      }
      return true;
    }

    /// <summary>
    /// Returns false with result null when the content ID does not resolve or any exception is
    /// thrown. Result is assigned only after the item and all its children are built, so a caller
    /// never receives a half-built item.
    /// </summary>
    public static bool ReadLayoutItem(PersistentTimelineLayoutItem layoutItem, DesignTimeContent designTimeContent, TimeLineEditor timeLineEditor, out TimelineLayoutItem result) {
      result = null;
      bool success = true;
      try {
        DesignTimeContentObject content = designTimeContent.Find(layoutItem.ContentID);
        if (content != null) {
          // A saved empty ID is replaced with a fresh Guid so each restored item still gets its
          // own identity.
          Guid id = layoutItem.ID != Guid.Empty ? layoutItem.ID : Guid.NewGuid();
          var timelineLayoutItem = new TimelineLayoutItem(content, layoutItem.Start, layoutItem.Length, layoutItem.Offset, id, timeLineEditor) {IsAnchoredLeft = layoutItem.IsAnchoredLeft, IsAnchoredRight = layoutItem.IsAnchoredRight, BasedOnTemplateGuid = layoutItem.BasedOnTemplate};
          // The fade lookups are assigned without the null check applied to the main content, so
          // an unresolved fade ID does not fail the item.
          DesignTimeContentObject fadeInConfig = designTimeContent.Find(layoutItem.FadeInID);
          timelineLayoutItem.FadeInConfig = fadeInConfig;
          DesignTimeContentObject fadeOutConfig = designTimeContent.Find(layoutItem.FadeOutID);
          timelineLayoutItem.FadeOutConfig = fadeOutConfig;
          if (layoutItem.AnimationTracks != null) {
            foreach (PersistentAnimationTrack animation in layoutItem.AnimationTracks) {
              ReadAnimationTrack(animation, designTimeContent, timelineLayoutItem);
            }
          }
          if (layoutItem.Tracks != null) {
            foreach (PersistentTimelineLayoutTrack track in layoutItem.Tracks) {
              // Nested tracks recurse back into ReadLayoutItem for their own items, mirroring the
              // tree that WriteLayoutTrack produces.
              TimelineLayoutTrack node = ReadTrack(track, designTimeContent, timeLineEditor);
              if (node != null) {
                timelineLayoutItem.AddChild(node);
              }
            }
          }
          result = timelineLayoutItem;
        } else {
          ShowFileManager.Log.Warn(@"loaded file does not contain content");
          success = false;
        }
      } catch {
        success = false;
      }
      return success;
    }

    /// <summary>
    /// A non-empty ContentID takes precedence over a group reference, and a track with neither is
    /// logged and yields null. If an exception occurs after the track is constructed, the partly
    /// filled track is still returned with whatever children were added before the failure.
    /// </summary>
    public static TimelineLayoutTrack ReadTrack(PersistentTimelineLayoutTrack persistentTrack, DesignTimeContent designTimeContent, TimeLineEditor timeLineEditor) {
      TimelineLayoutTrack track = null;
      try {
        Guid id = persistentTrack.ID != Guid.Empty ? persistentTrack.ID : Guid.NewGuid();
        if (!Equals(persistentTrack.ContentID, Guid.Empty)) {
          track = new TimelineLayoutTrack(designTimeContent.Find(persistentTrack.ContentID), persistentTrack.TrackHeight, persistentTrack.IsMuted,persistentTrack.IsExpanded, id,null) ;
        } else if (persistentTrack.GroupID != Guid.Empty && persistentTrack.GroupLayout != null) {
          track = new TimelineLayoutTrack(GetLayoutGroup(timeLineEditor.PatchEditor, persistentTrack.GroupID, persistentTrack.GroupLayout), persistentTrack.TrackHeight, persistentTrack.IsMuted, persistentTrack.IsSolo, persistentTrack.IsExpanded, id, null);
        } else {
          ShowFileManager.Log.Warn(@"Could not create track");
          return null;
        }
        if (persistentTrack.Items != null) {
          foreach (PersistentTimelineLayoutItem persistentItem in persistentTrack.Items) {
            TimelineLayoutItem item;
            ReadLayoutItem(persistentItem, designTimeContent, timeLineEditor, out item);
            if (item != null) {
              track.AddChild(item);
            }
          }
        }
      } catch {
        ShowFileManager.Log.Warn(@"Could not create track");
      }
      return track;
    }

    #region help

    private static void ReadAnimationTrack(PersistentAnimationTrack layoutAnimation, DesignTimeContent designTimeContent, TimelineLayoutItem layoutItem) {
      try {
        DesignTimeContentObject content = designTimeContent.Find(layoutAnimation.ContentID);
        DesignTimeContentObject parent = designTimeContent.Find(layoutAnimation.ParentID);
        // A fresh Guid is used every time because WriteAnimationTrack saves no ID for animation
        // tracks.
        var track = new TimelineLayoutAnimationTrack(content, parent,layoutAnimation.TrackHeight,Guid.NewGuid(),null);
        layoutItem.AddAnimationTrack(track);
      } catch (Exception ) {
        // The exception is swallowed, so only this animation track is lost and the owning layout
        // item still loads.
        ShowFileManager.Log.Warn(@"Could not load animation track, the content may have been deleted");
      }
    }

    /// <summary>
    /// Matches the layout by name first and then the group by ID, returning the first hit. When
    /// nothing matches it returns null, and ReadTrack passes that null straight into the track
    /// constructor.
    /// </summary>
    private static LayoutGroup GetLayoutGroup(PatchEditor editor, Guid groupID, string layoutName) {
      foreach (Layout layout in editor.Layouts) {
        if (layout.Name == layoutName) {
          foreach (LayoutGroup group in layout.Groups) {
            if (group.ID == groupID) {
              return group;
            }
          }
        }
      }
      ShowFileManager.Log.Warn(@"failed to load layout group for content item: ");
      return null;
    }

    #endregion
  }
}
