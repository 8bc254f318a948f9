using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Torverex.Content.Model;
using System.Collections.ObjectModel;
using Torverex.Content.Model.ColorEffects.Effects;
using Torverex.Content.Model.Sequencer;
using Torverex.Devices.Arrangement;
using Sympholight.Timeline.Control.TimelineVM;
using Torverex.Content.Model.Animation;

namespace Sympholight.Timeline.Control.Model
{

    /// <summary>
    /// This class represents one item (object) in a layer in the timeline control.
    /// </summary>
    /// <remarks>
    /// <para>For performance sake, only the start, length and sourceLength are stored at maximum resolution.</para>
    /// </remarks>
    public class TimelineLayoutItem : TimelineLayoutObject
    {
        #region Fields

        /// <summary>
        /// The start of the item. This is the same regardless of downsampling.
        /// </summary>
        long start;

        long length;
        long offset;
        long sourceLength;
        bool anchoredLeft;
        bool anchoredRight;
        DesignTimeContentObject fadeInConfig;
        DesignTimeContentObject fadeOutConfig;

        readonly List<TimelineLayoutAnimationTrack> animationTracks = new List<TimelineLayoutAnimationTrack>();
        
        Guid basedOnTemplateGuid;
        ItemVM itemViewModel;
        double angle;
        double pan;
        double tilt;
        double roll;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public TimelineLayoutItem(DesignTimeContentObject contentObject, Guid id, TimeLineEditor editor)
            : base(contentObject, id, editor)
        {
            // Times are read first, then orientation, fades and source length, so one call fills
            // every cached value from content.
            this.RestoreFromContent();

            this.UpdatePropertyValues(contentObject);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public TimelineLayoutItem(
          DesignTimeContentObject contentObject,
          long start,
          long length,
          long offset,
          double angle,
          double pan, 
          double tilt, 
          double roll,
          Guid id,
          TimeLineEditor editor)
          : base(contentObject, id, editor)
        {
            this.start = start;
            this.length = length;
            this.offset = offset;
            this.angle = angle;
            this.pan = pan;
            this.tilt = tilt;
            this.roll = roll;

            // Times come from the arguments here rather than content; only the type-specific
            // values are read from the content object.
            this.UpdatePropertyValues(contentObject);    
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets and sets the start position of the item.
        /// </summary>
        /// <value>A <see cref="Int64"/> that represents the start position of the item, in nominal units, that is, before applying the downsampling factor.</value>
        public long Start
        {
            get
            {
                return this.start;
            }
            internal set
            {
                this.start = value;
            }
        }

        /// <summary>
        /// Gets and sets the length of the item.
        /// </summary>
        /// <value>A <see cref="Int64"/> that represents the length of the item, in nominal units, that is, before applying the downsampling factor.</value>
        public long Length
        {
            get
            {
                return this.length;
            }
            internal set
            {
                this.length = value;
            }
        }

        /// <summary>
        /// Gets and sets the offset of the item.
        /// </summary>
        /// <value>A <see cref="Int64"/> that represents the offset of the item, in nominal units, that is, before applying the downsampling factor.</value>
        public long Offset
        {
            get
            {
                return this.offset;
            }
            internal set
            {
                this.offset = value;
            }
        }

        public long SourceLength
        {
            get
            {
                return this.sourceLength;
            }
            internal set
            {
                this.sourceLength = value;
            }
        }
        
        /// <summary>
        /// Gets and sets the AnchoredLeft value of the item.
        /// If this item has AnchoredLeft = True, then the offset of the item will be fixed
        /// (not move when the start is changed).
        /// </summary>
        public bool IsAnchoredLeft
        {
            get
            {
                return this.anchoredLeft;
            }

            set
            {
                this.anchoredLeft = value;
            }
        }

        public bool IsAnchoredRight
        {
            get
            {
                return this.anchoredRight;
            }

            set
            {
                this.anchoredRight = value;
            }
        }

        public DesignTimeContentObject FadeInConfig
        {
            get { return this.fadeInConfig; }

            set { this.fadeInConfig = value; }
        }

        public DesignTimeContentObject FadeOutConfig
        {
            get { return this.fadeOutConfig; }

            set { this.fadeOutConfig = value; }
        }


        /// <summary>
        /// This provides a means for a template to refer to the object
        /// it is based on.
        /// </summary>
        public Guid BasedOnTemplateGuid
        {
            get { return this.basedOnTemplateGuid; }
            set { this.basedOnTemplateGuid = value; }
        }

        internal ReadOnlyCollection<TimelineLayoutAnimationTrack> AnimationTracks
        {
            get { return this.animationTracks.AsReadOnly(); }
        }

        internal ItemVM ItemViewModel
        {
            get { return this.itemViewModel; }
            set { this.itemViewModel = value; }
        }

        public double Angle
        {
          get { return this.angle; }
          set { this.angle = value; }
        }
        
        public double Pan
        {
          get { return this.pan; }
          set { this.pan = value; }
        }
        
        public double Tilt
        {
          get { return this.tilt; }
          set { this.tilt = value; }
        }

        public double Roll
        {
          get { return this.roll; }
          set { this.roll = value; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Update the in-memory values of this timeline layout item from the Content content object
        /// </summary>
        public void UpdatePropertyValuesFromContent()
        {
            var itemContent = this.Content;

            if (itemContent != null)
            {
                this.UpdatePropertyValues(itemContent);
            }
        }

        internal void UpdatePropertyValues(DesignTimeContentObject itemContent)
        {
            // The kind checks are independent, so an object of several kinds fills every matching
            // group of values.
            if (itemContent.Type.ContentClass.IsKindOf(ChannelGroupEffect2DSequenceItem.Class))
            {
              this.Angle = itemContent.GetPropertyValue(ChannelGroupEffect2DSequenceItem.PropertyAngle);
            }

            if (itemContent.Type.ContentClass.IsKindOf(ChannelGroupEffect3DSequenceItem.Class))
            {
              this.Pan = itemContent.GetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyPan);
              this.Tilt = itemContent.GetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyTilt);
              this.Roll = itemContent.GetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyRoll);
            }

            if (itemContent.Type.ContentClass.IsKindOf(SequenceItem.Class))
            {
                this.FadeInConfig = itemContent.GetPropertyValue(SequenceItem.PropertyFadeInConfiguration);
                this.FadeOutConfig = itemContent.GetPropertyValue(SequenceItem.PropertyFadeOutConfiguration);
            }

            if (itemContent.Type.ContentClass.IsKindOf(MediaVideoEffect.Class))
            {
                var video = itemContent.GetPropertyValue(MediaVideoEffect.PropertyVideo);

                if (video != null)
                {
                    // The video duration is scaled by 1000 and rounded by Convert.ToInt64, e.g.
                    // 2.5 gives 2500.
                    this.SourceLength = Convert.ToInt64(video.Duration * 1000);
                }
            }
        }
        /// <summary>
        /// <para>Finds the TimelineLayoutItem objects in the 
        /// timeline that match the target specified.</para>
        /// <para>Sometimes an animation track
        /// may show that it has a target (TimelineLayoutItem)
        /// but the animation track itself also has a FadeInConfig
        /// and FadeOutConfig.</para>
        /// </summary>
        /// <param name="target"></param>
        public TimelineLayoutItem[] FindAllMatchingItems(Torverex.Content.Model.DesignTimeContentObject target)
        {
            var retval = new List<TimelineLayoutItem>();

            var contentObj = Content;
            // Walks down from the item through each first object-valued property, so a sequence
            // item is followed into its effect; fades are compared at every step against this
            // item's own configs.
            while (contentObj != null)
            {

                if (contentObj == target ||
                    FadeInConfig == target || 
                    FadeOutConfig == target)
                {
                    retval.Add(this);
                }

                // A layered effect is passed through only when it is the item itself; one met
                // deeper ends the walk, so multichannel to sequence to item matches but deeper
                // layering does not.
                if (contentObj.Type.ContentClass.IsKindOf(LayeredEffect.Class) && contentObj != Content)
                {
                    break;  // we don't want to drill down into nested layered effects
                            // in this loop... it can handle one layer of layering,
                            // so that e.g. multichannel -> sequence -> item
                            // works.
                }

                contentObj = GetEffectFromSequenceItem(contentObj);
            }

            // Matches are also gathered from child tracks, so one call returns this item and any
            // nested items that refer to the target.
            foreach (var layoutObject in this.Children)
            {
                var childTrack = layoutObject as TimelineLayoutTrack;
                if (childTrack != null)
                    retval.AddRange(childTrack.FindAllMatchingItems(target));
            }

            return retval.ToArray();

        }
        /// <summary>
        /// Finds the child object with the specified ID.
        /// </summary>
        /// <param name="id"></param>
        public TimelineLayoutObject GetChildById(Guid id)
        {
            // Only direct children are searched; deeper objects are reached through
            // FindByContentObject.
            for (int i = 0; i < this.Children.Count; i++)
            {
                if (this.Children[i].ID.Equals(id))
                    return this.Children[i];
            }
            return null;
        }
        protected override Torverex.Devices.Arrangement.Layout GetLayout()
        {
            return this.Parent?.Layout;
        }

        internal void AddAnimationTrack(TimelineLayoutAnimationTrack timelineLayoutAnimationTrack)
        {
            this.animationTracks.Add(timelineLayoutAnimationTrack);
            timelineLayoutAnimationTrack.Parent = this;
        }

        internal void RemoveAnimationTrack(TimelineLayoutAnimationTrack timelineLayoutAnimationTrack)
        {
            this.animationTracks.Remove(timelineLayoutAnimationTrack);
            timelineLayoutAnimationTrack.Parent = null;
        }
        /// <summary>
        /// Recurse over this object for a matching ID.
        /// </summary>
        /// <param name="contentObject"></param>
        internal override TimelineLayoutObject FindInLayout(DesignTimeContentObject contentObject)
        {

            // Same walk and stop rule as FindAllMatchingItems, but returns on the first match,
            // checking this item, then its animation tracks, then its children.
            var contentObj = Content;
            while (contentObj != null)
            {

                if (contentObj == contentObject ||
                    FadeInConfig == contentObject ||
                    FadeOutConfig == contentObject)
                {
                    return this;
                }

                if (contentObj.Type.ContentClass.IsKindOf(LayeredEffect.Class) && contentObj != Content)
                {
                    break;  // we don't want to drill down into nested layered effects
                            // in this loop... it can handle one layer of layering,
                            // so that e.g. multichannel -> sequence -> item
                            // works.
                }

                contentObj = GetEffectFromSequenceItem(contentObj);
            }

            // Copies are iterated so the lists may change during a lookup without breaking the
            // enumeration.
            foreach (var track in this.animationTracks.ToArray())
            {
                var found = track.FindInLayout(contentObject);
                if (found != null)
                    return found;
            }

            foreach (var childItem in this.Children.ToArray())
            {

                var found = childItem.FindInLayout(contentObject);
                if (found != null)
                    return found;
                
            }

            return null;
        }

        /// <summary>
        /// Update the "in-memory" values from the underlying content object.
        /// </summary>
        internal void RestoreFromContent()
        {
            var item = this.Content;
            if (item == null)
                return;

            if (item.Type.ContentClass.IsKindOf(SequenceItem.Class))
            {
                // Content holds times in a finer unit; dividing by MS_IN_US gives the editor's
                // units, e.g. 2500000 over 1000 gives 2500, truncating any remainder.
                this.start = item.GetPropertyValue(SequenceItem.PropertyStart) / TimeLineEditor.MS_IN_US;
                this.length = item.GetPropertyValue(SequenceItem.PropertyLength) / TimeLineEditor.MS_IN_US;
                this.offset = item.GetPropertyValue(SequenceItem.PropertyOffset) / TimeLineEditor.MS_IN_US;
            }
            else if (item.Type.ContentClass.IsKindOf(EffectLayer.Class))
            {
                this.start = item.GetPropertyValue(EffectLayer.PropertyStart) / TimeLineEditor.MS_IN_US;
                this.length = item.GetPropertyValue(EffectLayer.PropertyLength) / TimeLineEditor.MS_IN_US;
            }
            else if (item.Type.ContentClass.IsKindOf(Sequence.Class))
            {
                // A sequence spans from zero to its maximum length regardless of content.
                this.start = 0;
                this.length = View.TimeLine.MaxShowLength;
            }
            else
            {
                // Any other kind takes the length of the item two levels up, its parent track's
                // parent, and assumes that object is a TimelineLayoutItem; with no such ancestor
                // the current values stay.
                if (Parent?.Parent != null)
                {
                    this.start = 0;
                    this.length = ((TimelineLayoutItem)Parent.Parent).length;
                }
            }
        }

        internal void SetTimes(long startUs, long lengthUs, long offsetUs)
        {
            var item = this.Content;
            if (item != null)
            {
                if (item.Type.ContentClass.IsKindOf(SequenceItem.Class))
                {
                    // The reverse of RestoreFromContent's scaling; only sequence items carry an
                    // offset.
                    item.SetPropertyValue(SequenceItem.PropertyStart, startUs * TimeLineEditor.MS_IN_US);
                    item.SetPropertyValue(SequenceItem.PropertyLength, lengthUs * TimeLineEditor.MS_IN_US);
                    item.SetPropertyValue(SequenceItem.PropertyOffset, offsetUs * TimeLineEditor.MS_IN_US);
                }
                else if (item.Type.ContentClass.IsKindOf(EffectLayer.Class))
                {
                    item.SetPropertyValue(EffectLayer.PropertyStart, startUs * TimeLineEditor.MS_IN_US);
                    item.SetPropertyValue(EffectLayer.PropertyLength, lengthUs * TimeLineEditor.MS_IN_US);
                }

                // Re-reading from content keeps the cached values equal to what was stored,
                // including any change content made when setting them.
                this.RestoreFromContent();
            }
        }

        internal void SetIsEnabled(bool enabled)
        {
            var item = this.Content;

            if (item != null && item.Type.ContentClass.IsKindOf(SequenceItem.Class))
            {
                item.SetPropertyValue(SequenceItem.PropertyIsEnabled, enabled);
            }
            else if (item != null && item.Type.ContentClass.IsKindOf(EffectLayer.Class))
            {
                item.SetPropertyValue(EffectLayer.PropertyIsEnabled, enabled);
            }
            else if (item != null && item.Type.ContentClass.IsKindOf(LayeredEffect.Class))
            {
                item.SetPropertyValue(LayeredEffect.PropertyIsBackgroundEnabled, enabled);
            }
            else
            {
                // The item was not an effect: try to get the layered background
                // effect and set it on that instead.
                var parentLayer = this.Parent?.Parent;
                if (parentLayer != null)
                {
                    var parentLayeredEffect = parentLayer.Content;
                    if (parentLayeredEffect != null)
                        parentLayeredEffect.SetPropertyValue(LayeredEffect.PropertyIsBackgroundEnabled, enabled);
                }
            }

        }

        internal override HashSet<Guid> GetContentElements()
        {
            var retVal = base.GetContentElements();

            // An empty GUID means no template, so it is not added as an asset.
            if (this.BasedOnTemplateGuid != Guid.Empty)
            {
                retVal.Add(this.BasedOnTemplateGuid);
            }

            return retVal;
        }

        /// <summary>
        /// Returns the first object-valued property in the order Properties yields them, or null
        /// when there is none, which ends the walks above.
        /// </summary>
        private static DesignTimeContentObject GetEffectFromSequenceItem(DesignTimeContentObject sequenceItem)
        {

            foreach (var property in sequenceItem.Properties)
            {
                var effect = property.Value as DesignTimeContentObject;

                if (effect != null)
                {
                    return effect;
                }

            }

            return null;
        }

        /// <summary>
        /// Calls AddRef on any items that lack external references.
        /// </summary>
        internal void ValidateExternalReferences()
        {
            var contentObject = this.Content;
            // A reference is added only where none exists, so repeated calls do not stack
            // references; child tracks' items are handled the same way.
            if (contentObject != null && !contentObject.HasExternalReferences)
            {
                contentObject.AddReference();
            }

            if (this.FadeInConfig != null && !this.FadeInConfig.HasExternalReferences)
                this.FadeInConfig.AddReference();

            if (FadeOutConfig != null && !this.FadeOutConfig.HasExternalReferences)
                this.FadeOutConfig.AddReference();

            foreach (var child in this.Children)
            {
                var childTrack = child as TimelineLayoutTrack;
                if (childTrack != null)
                {
                    var itemsInTrack = childTrack.Children.ToArray();
                    for (int itemIdx = 0; itemIdx < itemsInTrack.Length; itemIdx++)
                    {
                        // Every child of a child track is cast to TimelineLayoutItem; any other
                        // type throws here.
                        var itemInTrack = (TimelineLayoutItem)itemsInTrack[itemIdx];
                        itemInTrack.ValidateExternalReferences();
                    }
                }
            }
        }
        /// <summary>
        /// Releases this item's own content and fade configs once each; child items are not
        /// released here.
        /// </summary>
        internal void ReleaseItemReferences()
        {
            var contentObject = this.Content;
            if (contentObject != null)
            {
                contentObject.Release();
            }

            this.FadeInConfig?.Release();

            this.FadeOutConfig?.Release();
        }
        #endregion

    }
}
