/*
 * Mirrors an embedded-frame control's properties into a serializable Data object and pushes the
 * whole object to script content as JSON whenever anything changes. OnInitializing fills Data from
 * the design-time specification and sends the first payload. After that, OnPropertyChanged routes
 * each runtime property change to a private updater that overwrites one field and sends again.
 * UpdatedSource and UpdatedVisible set the runtime property instead of Data, so Data changes only
 * through the matching OnPropertyChanged branch. Every send is keyed by Data.ID and Data.ParentID
 * as they stand at that moment.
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
    internal class IFrameControl: ApBaseImpl<ApIFrameData>
    {
        public IFrameControl(RuntimeContent owner, ContentObjectType type, Guid id, object specification) : base(owner, type, id, null, specification)
        {
           
        }

        /// <summary>
        /// Writes the Url property, not Data.Url, so the script payload is refreshed only by the
        /// Url branch of OnPropertyChanged.
        /// </summary>
        public void UpdatedSource(string src)
        {
            SetPropertyValue(ApIFrame.PropertyUrl, src);
        }
        public void UpdatedVisible(bool isVisible)
        {
            SetPropertyValue(ApRect.PropertyVisible, isVisible);
        }


        /// <summary>
        /// Reads every mirrored field before the single send at the end. ActionPadID and
        /// ActionPadDisplayName are not read here and keep whatever Data starts with until their
        /// properties change.
        /// </summary>
        protected override void OnInitializing(DesignTimeContentObject specification)
        {
            base.OnInitializing(specification);
            Data.ID = specification.GetPropertyValue(ApBasic.PropertyId);
            Data.ParentID = specification.GetPropertyValue(ApBasic.PropertyParentId);
            Data.Tag = specification.GetPropertyValue(ApBasic.PropertyTag);
            Data.ZIndex = specification.GetPropertyValue(ApRect.PropertyZIndex);
            Data.LeftTopPosition = specification.GetPropertyValue(ApRect.PropertyPosition);
            Data.WidthHeightSize = specification.GetPropertyValue(ApRect.PropertySize);
            Data.Url = specification.GetPropertyValue(ApIFrame.PropertyUrl);
            Data.IsVisible = specification.GetPropertyValue(ApRect.PropertyVisible);

            // Joins the frame class display name, ID and the last-updated property's identifier
            // with underscores; for parts "A", "7" and "B" the result is "A_7_B".
            Data.SettingsRequest = ApIFrame.Type.ContentClass.DisplayName + "_" + ID + "_" + ApBasic.PropertyLastUpdated.Identifier;
            // Sent once, after all fields are set; moving it above any assignment would send a
            // payload missing that value.
            FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }

        /// <summary>
        /// Compares the changed property's descriptor with each known one in turn; the first match
        /// wins, and anything unmatched gets only base handling. Each cast assumes a value type
        /// (string, int, Size2D or bool), and a property of another generic type throws
        /// InvalidCastException.
        /// </summary>
        protected override void OnPropertyChanged(RuntimeProperty property)
        {
            base.OnPropertyChanged(property);
            if (property.Description == ApBasic.PropertyId)
            {
                UpdatedID(((RuntimeProperty<string>)property).Value);
            }
            else if (property.Description == ApBasic.PropertyParentId)
            {
                UpdatedParentID(((RuntimeProperty<string>)property).Value);
            }
            else if (property.Description == ApBasic.PropertyTag)
            {
                UpdateTag(((RuntimeProperty<string>)property).Value);
            }
            else if (property.Description == ApRect.PropertyZIndex)
            {
                UpdatedZIndex(((RuntimeProperty<int>)property).Value);
            }
            else if (property.Description == BaseContentClass.PropertyIdentifier)
            {
                // These two branches use BaseContentClass descriptors rather than ApBasic or
                // ApRect ones, and they fill ActionPadID and ActionPadDisplayName, which
                // OnInitializing leaves unset.
                UpdatedActionPadId(((RuntimeProperty<string>)property).Value);
            }
            else if (property.Description == BaseContentClass.PropertyDisplayName)
            {
                UpdatedActionPadDisplayName(((RuntimeProperty<string>)property).Value);
            }
            else if (property.Description == ApRect.PropertyPosition)
            {
                UpdatedPositionProperty(((RuntimeProperty<Size2D>)property).Value);
            }
            else if (property.Description == ApRect.PropertySize)
            {
                UpdatedSizeProperty(((RuntimeProperty<Size2D>)property).Value);
            }
            else if (property.Description == ApIFrame.PropertyUrl)
            {
                UpdatedSourceProperty(((RuntimeProperty<string>)property).Value);
            }
            else if (property.Description == ApRect.PropertyVisible)
            {
                UpdatedVisibleProperty(((RuntimeProperty<bool>)property).Value);
            }
        }
        /// <summary>
        /// Each updater below overwrites one Data field and re-serializes the whole object, so
        /// every payload carries all current values, not just the change.
        /// </summary>
        private void UpdatedID(string id)
        {
            Data.ID = id;

            FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }
        /// <summary>
        /// Data.ParentID is updated before the send, so the payload goes out under the new parent
        /// ID.
        /// </summary>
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
        private void UpdateTag(string tag)
        {
            Data.Tag = tag;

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
            Data.WidthHeightSize= size;

            FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }
        private void UpdatedSourceProperty(string src)
        {
            Data.Url = src;

            FireApScriptContentUpdated(Data.ID, JsonHelper.Serialize(Data), Data.ParentID);
        }
    }
}
