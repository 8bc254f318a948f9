/*
 * Keeps a picture control's state in a serializable Data object and pushes the whole object as
 * JSON to script content after initialization, after each runtime property change and on Rebuilt.
 * OnInitializing sends the first complete payload. OnPropertyChanged routes each later change to a
 * private updater that sets one field and sends again. UpdatedImageSource and UpdatedVisible set
 * runtime properties, and Data follows only through the matching OnPropertyChanged branch. The
 * image is held as an ApMedia built from a media library item.
 */
using Torverex.Content.ActionPad;
using SympholightCore.ActionPad;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.ActionPad.Controls.Data;
using Torverex.Content.Model;
using Torverex.Scripting.Compatibility;
using System;

namespace Torverex.Content.ActionPad.Controls
{
    internal class ImageControl: ApBaseImpl<ApImageData>
    {
        public ImageControl(RuntimeContent owner, ContentObjectType type, Guid id, object specification) : base(owner, type, id, null, specification)
        {
        }

        /// <summary>
        /// Re-reads the current path property, rebuilds Data.Media from it and sends again, without
        /// needing a property change.
        /// </summary>
        public override void Rebuilt()
        {
            UpdatedMediaProperty(GetPropertyValue(ApImage.PropertyPath));
        }

        /// <summary>
        /// Stores the media item in the path property. Data.Media is replaced only when the path
        /// branch of OnPropertyChanged runs.
        /// </summary>
        public void UpdatedImageSource(Torverex.Contracts.Internal.Content.IMediaLibraryImageItemInternal src)
        {
            SetPropertyValue(ApImage.PropertyPath, src);
        }
        public void UpdatedVisible(bool isVisible)
        {
            SetPropertyValue(ApRect.PropertyVisible, isVisible);
        }

        /// <summary>
        /// At initialization, position and size are read into Data with the other values, so the
        /// first update already carries them.
        /// </summary>
        protected override void OnInitializing(DesignTimeContentObject specification)
        {
            base.OnInitializing(specification);

            Data.ID = specification.GetPropertyValue(ApBasic.PropertyId);
            Data.ParentID = specification.GetPropertyValue(ApBasic.PropertyParentId);
            Data.LeftTopPosition = specification.GetPropertyValue(ApRect.PropertyPosition);
            Data.WidthHeightSize = specification.GetPropertyValue(ApRect.PropertySize);
            // Tag starts as the specification's type identifier, not its tag property; a later tag
            // property change overwrites it through UpdatedTag.
            Data.Tag = specification.Type.Identifier;
            Data.ZIndex = specification.GetPropertyValue(ApRect.PropertyZIndex);
            // Initialization goes through Data.SetImage, while Rebuilt and later path changes
            // assign a new ApMedia in UpdatedMediaProperty.
            Data.SetImage(specification.GetPropertyValue(ApImage.PropertyPath));
            Data.IsVisible = specification.GetPropertyValue(ApRect.PropertyVisible);
            // Joins the image class display name, ID and the last-updated identifier with
            // underscores; for parts "A", "7" and "B" the result is "A_7_B".
            Data.SettingsRequest = ApImage.Type.ContentClass.DisplayName + "_" + ID + "_" + ApBasic.PropertyLastUpdated.Identifier;
            // Sent once, after every field is set, so the first payload is complete.
            FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        /// <summary>
        /// The first matching descriptor wins, and unmatched properties get only base handling. The
        /// path branch casts to RuntimeProperty of the media item type, so a property of another
        /// value type throws InvalidCastException.
        /// </summary>
        protected override void OnPropertyChanged(RuntimeProperty property)
        {
            base.OnPropertyChanged(property);
            if (property.Description == ApBasic.PropertyId)
            {
                UpdatedId(((RuntimeProperty<string>)property).Value);
            }
            else if (property.Description == ApBasic.PropertyTag)
            {
                UpdatedTag(((RuntimeProperty<string>)property).Value);
            }
            else if (property.Description == ApBasic.PropertyParentId)
            {
                UpdatedParentID(((RuntimeProperty<string>)property).Value);
            }
            else if (property.Description == BaseContentClass.PropertyIdentifier)
            {
                // ActionPadID and ActionPadDisplayName are set only by these two branches and
                // never in OnInitializing.
                UpdatedActionPadId(((RuntimeProperty<string>)property).Value);
            }
            else if (property.Description == BaseContentClass.PropertyDisplayName)
            {
                UpdatedActionPadDisplayName(((RuntimeProperty<string>)property).Value);
            }
            else if (property.Description == ApRect.PropertyZIndex)
            {
                UpdatedZIndex(((RuntimeProperty<int>)property).Value);
            }
            else if (property.Description == ApRect.PropertyPosition)
            {
                UpdatedPositionProperty(((RuntimeProperty<Size2D>)property).Value);
            }
            else if (property.Description == ApRect.PropertySize)
            {
                UpdatedSizeProperty(((RuntimeProperty<Size2D>)property).Value);
            }
            else if (property.Description == ApImage.PropertyPath)
            {
                UpdatedMediaProperty(((RuntimeProperty<Torverex.Contracts.Internal.Content.IMediaLibraryImageItemInternal>)property).Value);
            }
            else if (property.Description == ApRect.PropertyVisible)
            {
                UpdatedVisibleProperty(((RuntimeProperty<bool>)property).Value);
            }
        }

        /// <summary>
        /// Each updater sets one field, then sends the whole re-serialized Data, keyed by the ID
        /// and parent ID current after the change.
        /// </summary>
        private void UpdatedId(string id)
        {
            Data.ID = id;

            FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void UpdatedTag(string tag)
        {
            Data.Tag = tag;

            FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void UpdatedParentID(string parentId)
        {
            Data.ParentID = parentId;

            FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }
        private void UpdatedZIndex(int zIndex)
        {
            Data.ZIndex = zIndex;

            FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }
        private void UpdatedVisibleProperty(bool isVisible)
        {
            Data.IsVisible = isVisible;

            FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }
        private void UpdatedActionPadId(string actionPadId)
        {
            Data.ActionPadID = actionPadId;

            FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }
        private void UpdatedActionPadDisplayName(string actionPadDisplayName)
        {
            Data.ActionPadDisplayName = actionPadDisplayName;

            FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void UpdatedPositionProperty(Size2D position)
        {
            Data.LeftTopPosition = position;

            FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        private void UpdatedSizeProperty(Size2D size)
        {
            Data.WidthHeightSize = size;

            FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        /// <summary>
        /// Wraps the item in a new ApMedia on every call, so Data.Media is replaced rather than
        /// edited in place.
        /// </summary>
        private void UpdatedMediaProperty(Torverex.Contracts.Internal.Content.IMediaLibraryImageItemInternal src)
        {
            Data.Media = new ApMedia(src);

            FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }
    }
}
