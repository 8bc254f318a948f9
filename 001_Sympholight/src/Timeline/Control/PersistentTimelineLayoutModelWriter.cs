using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using SympholightCore.ShowManagement.Persistence;
using SympholightCore.ShowManagement.Persistence.TimelineLayoutModel;
using Sympholight.Timeline.Control.Model;

namespace Sympholight.Timeline.Control
{
	/// <summary>
	/// Persistent timeline layout model writer.
	/// </summary>
	internal sealed class PersistentTimelineLayoutModelWriter : IPersistentModelWriter
	{
        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public PersistentTimelineLayoutModelWriter(TimeLinePersistence layoutModel)
        {
            // The layout model is only read when saving; this writer never modifies it.
            _layoutModel = layoutModel;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the type of the editable model.
        /// </summary>
        public Type GetEditableModelType()
        {
            return typeof(TimeLinePersistence);
        }

        /// <summary>
        /// Gets the type of the persistent model.
        /// </summary>
        public Type GetPersistentModelType()
        {
            return typeof(PersistentTimelineLayoutModel);
        }

        /// <summary>
        /// Gets the current version of the persistent model.
        /// </summary>
        public int GetPersistentModelVersion()
        {
            // This number should be incremented each time that the structure of the layout element changes;
            // i.e. through the addition of new properties on element, or changing method of equating properties.
            return PersistentTimelineLayoutModel.Version;
        }

        /// <summary>
        /// Saves to persistent model.
        /// </summary>
        public IPersistentModel SaveToPersistentModel()
        {
            // A fresh persistent model is built on every save, so nothing from an earlier save
            // carries over.
            var model = new PersistentTimelineLayoutModel();
            ((PersistentModel)model).Version = PersistentTimelineLayoutModel.Version;
            model.Layouts = new List<PersistentTimelineLayoutItem>();

            // Layouts are written in the dictionary's enumeration order. Only the values are used,
            // because each layout also carries its own ID.
            foreach (var pair in _layoutModel.LayoutDict)
            {
                var layout = new PersistentTimelineLayoutItem();

                SaveLayout(pair.Value, layout);

                model.Layouts.Add(layout);
            }
            
            return model;
        }

        /// <summary>
        /// Copies one layout item into its persistent form. It is also used for items nested inside
        /// tracks, so the same field set is written at every nesting level.
        /// </summary>
        public static void SaveLayout(TimelineLayoutItem modelLayout, PersistentTimelineLayoutItem persistentLayout)
        {
            persistentLayout.ContentID = modelLayout.ContentID;
            persistentLayout.ID = modelLayout.ID;
            persistentLayout.Start = modelLayout.Start;
            persistentLayout.Length = modelLayout.Length;
            persistentLayout.Angle = modelLayout.Angle;
            persistentLayout.Pan = modelLayout.Pan;
            persistentLayout.Tilt = modelLayout.Tilt;
            persistentLayout.Roll = modelLayout.Roll;
            persistentLayout.Offset = modelLayout.Offset;
            persistentLayout.IsAnchoredLeft = modelLayout.IsAnchoredLeft;
            persistentLayout.IsAnchoredRight = modelLayout.IsAnchoredRight;
            persistentLayout.BasedOnTemplate = modelLayout.BasedOnTemplateGuid;

            // A fade ID is written only when a fade is configured. Otherwise FadeInID and
            // FadeOutID keep whatever the persistent item already holds.
            if (modelLayout.FadeInConfig != null)
            {
                persistentLayout.FadeInID = modelLayout.FadeInConfig.ID;
            }
            if (modelLayout.FadeOutConfig != null)
            {
                persistentLayout.FadeOutID = modelLayout.FadeOutConfig.ID;
            }

            //save the animation tracks
            var animationTracks = modelLayout.AnimationTracks.ToList();

            // When there are no animation tracks, AnimationTracks stays unset instead of becoming
            // an empty list. Readers must treat a missing list as empty.
            if (animationTracks.Count > 0)
            {
                persistentLayout.AnimationTracks = new List<PersistentAnimationTrack>();

                foreach (var a in animationTracks)
                {
                    var track = new PersistentAnimationTrack();
                    SaveTrack(a, track);

                    persistentLayout.AnimationTracks.Add(track);
                }
            }

            //save the timeline tracks within layout
            var tracks = modelLayout.Children.OfType<TimelineLayoutTrack>().ToList();

            // As with animation tracks, Tracks is left unset when the layout has no timeline
            // tracks.
            if (tracks.Count > 0)
            {
                persistentLayout.Tracks = new List<PersistentTimelineLayoutTrack>();

                foreach (var t in tracks)
                {
                    var track = new PersistentTimelineLayoutTrack();
                    SaveTrack(t, track);

                    persistentLayout.Tracks.Add(track);
                }
            }
        }

        /// <summary>
        /// Writes a timeline track and then its items through SaveLayout, which writes those items'
        /// tracks in turn. The recursion ends at items that have no child tracks.
        /// </summary>
        public static void SaveTrack(TimelineLayoutTrack modelTrack, PersistentTimelineLayoutTrack persistentTrack)
        {
            persistentTrack.ContentID = modelTrack.ContentID;

            //save layout group info
            if (modelTrack.Group != null)
            {
                // Group ID and layout name are written together, and only when the track has a
                // group. The group's Layout is expected to be non-null here.
                persistentTrack.GroupID = modelTrack.Group.ID;
                persistentTrack.GroupLayout = modelTrack.Group.Layout.Name;
            }

            persistentTrack.ID = modelTrack.ID;
            // A height within 1 of the base track height is stored as 0, meaning "default". For
            // example, with a base of 30, a height of 30.5 is saved as 0 and a height of 45 is
            // saved as 45.
            persistentTrack.TrackHeight = Math.Abs(modelTrack.Height - TimeLineEditor.BaseTrackHeight) > 1 ? modelTrack.Height : 0;
            persistentTrack.IsMuted = modelTrack.IsMuted;
            persistentTrack.IsSolo = modelTrack.IsSolo;
            persistentTrack.IsExpanded = modelTrack.IsExpanded;

            //save the items within tracks
            var items = modelTrack.Children.OfType<TimelineLayoutItem>().ToList();

            if (items.Count > 0)
            {
                // Items stays unset when the track holds no layout items.
                persistentTrack.Items = new List<PersistentTimelineLayoutItem>();

                foreach (var t in items)
                {
                    var item = new PersistentTimelineLayoutItem();
                    SaveLayout(t, item);

                    persistentTrack.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Animation tracks keep only their content, parent link and height. The same
        /// near-base-height rule stores 0.
        /// </summary>
        private static void SaveTrack(TimelineLayoutAnimationTrack modelTrack, PersistentAnimationTrack persistentTrack)
        {
            persistentTrack.ContentID = modelTrack.ContentID;
            persistentTrack.ParentID = modelTrack.AnimationParentID;
            // A stored 0 means the default height, as for timeline tracks.
            persistentTrack.TrackHeight = Math.Abs(modelTrack.Height - TimeLineEditor.BaseTrackHeight) > 1 ? modelTrack.Height : 0;
        }

        #endregion

        #region Private variables

        private readonly TimeLinePersistence _layoutModel;

        #endregion

    }
}
