/*
 * Turns the live timeline into a persistent layout model in the shape PersistentModelReader reads
 * back. SaveToPersistentModel stamps the parent's model version and live-preview flag, then walks
 * the editor's top-level layout items. WriteLayoutItem and WriteLayoutTrack call each other to
 * copy the nested tree of items and tracks, and WriteAnimationTrack handles an item's animation
 * tracks. Empty child collections are left null rather than written as empty lists, and the
 * reader's null checks accept that.
 */
using System.Linq;

namespace Renbevel.Timeline.Control {
  using System;
  using System.Collections.Generic;
  using Sympholight.Timeline.Control.Model;
  using SympholightCore.ShowManagement.Persistence;
  using SympholightCore.ShowManagement.Persistence.TimelineLayoutModel;

  /// <summary>
  /// Contains code for creating a PersistentModel from a TimelineModel 
  /// </summary>
  public sealed class PersistentModelWriter {

    private readonly TimelineModel _parent;

    /// <summary>
    /// Initializes a new instance of the PersistentModelWriter class. 
    /// </summary>
    public PersistentModelWriter(TimelineModel parent) {
      this._parent = parent;
    }


    public PersistentModel SaveToPersistentModel() {
      // The version written here is the one LoadFromPersistentModel compares against, so a saved
      // file reads back only under the same model version.
      PersistentTimelineLayoutModel timeLineModel = new PersistentTimelineLayoutModel {Version = this._parent.GetPersistentModelVersion(), IsLivePreviewEnabled = this._parent.IsLivePreviewEnabled, Layouts = new List<PersistentTimelineLayoutItem>()};
      foreach (var layoutItem in this._parent.Editor.TopLayoutItems) {
        PersistentTimelineLayoutItem item = new PersistentTimelineLayoutItem();
        WriteLayoutItem(layoutItem.Value, item);
        timeLineModel.Layouts.Add(item);
      }
      return timeLineModel;
    }

    public static void WriteLayoutItem(TimelineLayoutItem item, PersistentTimelineLayoutItem target) {
      target.ContentID = item.ContentID;
      target.ID = item.ID;
      target.Start = item.Start;
      target.Length = item.Length;
      target.Offset = item.Offset;
      target.IsAnchoredLeft = item.IsAnchoredLeft;
      target.IsAnchoredRight = item.IsAnchoredRight;
      target.BasedOnTemplate = item.BasedOnTemplateGuid;
      // Without a fade config the fade ID keeps its default value, which the reader still passes
      // to Find on load.
      if (item.FadeInConfig != null) {
        target.FadeInID = item.FadeInConfig.ID;
      }
      if (item.FadeOutConfig != null) {
        target.FadeOutID = item.FadeOutConfig.ID;
      }
      List<TimelineLayoutAnimationTrack> animations = item.GetAnimationTracks().ToList();
      if (animations.Count > 0) {
        target.AnimationTracks = new List<PersistentAnimationTrack>();
        foreach (TimelineLayoutAnimationTrack animation in animations) {
          PersistentAnimationTrack animationTrack = new PersistentAnimationTrack();
          WriteAnimationTrack(animation, animationTrack);
          target.AnimationTracks.Add(animationTrack);
        }
      }
      // Only TimelineLayoutTrack children are kept; children of any other type are not written.
      List<TimelineLayoutTrack> tracks = item.Children.OfType<TimelineLayoutTrack>().ToList();
      if (tracks.Count > 0) {
        target.Tracks = new List<PersistentTimelineLayoutTrack>();
        foreach (TimelineLayoutTrack track in tracks) {
          PersistentTimelineLayoutTrack persistentTrack = new PersistentTimelineLayoutTrack();
          WriteLayoutTrack(track, persistentTrack);
          target.Tracks.Add(persistentTrack);
        }
      }
    }

    public static void WriteLayoutTrack(TimelineLayoutTrack track, PersistentTimelineLayoutTrack target) {
      target.ContentID = track.ContentID;
      // The group ID and its layout's name are written together because GetLayoutGroup needs both
      // to find the group again.
      if (track.Group != null) {
        target.GroupID = track.Group.ID;
        target.GroupLayout = track.Group.Layout.Name;
      }
      target.ID = track.ID;
      // A height within 0.001 of the default is stored as 0. For example, a track at exactly
      // DefaultTrackHeight saves 0, while a track resized to any other height saves its actual
      // height.
      target.TrackHeight = (Math.Abs(track.Height - TimeLineEditor.DefaultTrackHeight) > 0.001) ? track.Height : 0;
      target.IsMuted = track.IsMuted;
      target.IsSolo = track.IsSolo;
      target.IsExpanded = track.IsExpanded;
      List<TimelineLayoutItem> items = track.Children.OfType<TimelineLayoutItem>().ToList();
      if (items.Count > 0) {
        target.Items = new List<PersistentTimelineLayoutItem>();
        foreach (TimelineLayoutItem item in items) {
          PersistentTimelineLayoutItem persistentItem = new PersistentTimelineLayoutItem();
          WriteLayoutItem(item, persistentItem);
          target.Items.Add(persistentItem);
        }
      }
    }

    #region help

    private static void WriteAnimationTrack(TimelineLayoutAnimationTrack track, PersistentAnimationTrack target) {
      target.ContentID = track.ContentID;
      // No track ID is written, so the reader generates a new one on every load.
      target.ParentID = track.AnimationParent.ID;
      target.TrackHeight = (Math.Abs(track.Height - TimeLineEditor.DefaultTrackHeight) > 0.001) ? track.Height : 0;
    }
    #endregion

  }
}
