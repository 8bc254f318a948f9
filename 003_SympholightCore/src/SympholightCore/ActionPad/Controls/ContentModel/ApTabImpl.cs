/*
 * Keeps a tab's ApTabData in step with its runtime content object and publishes that data as JSON.
 * OnInitializing copies the design-time properties into Data, OnPropertyChanged routes each
 * changed property to a setter, and each setter ends in UpdateScriptContent, which serializes Data
 * under _itemsLock and fires ApScriptContentUpdated with the parent ID. Data.Items holds one JSON
 * string per child; ItemsChanged rebuilds it and subscribes to each child, and
 * Child_ApScriptContentUpdated swaps in a child's new JSON at its position. The work-area preset
 * and custom size properties update each other through FireApPropertyUpdated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Base.Data.Arrangement;
using Torverex.Scripting.Compatibility;
using Torverex.Content.MediaLibrary;
using Torverex.Content.Model;
using Torverex.Content.ActionPad.Controls.Data;

namespace Torverex.Content.ActionPad.Controls.ContentModel
{
    public class ApTabImpl : ApBaseImpl<ApTabData>
    {
        /// <summary>
        /// Guards Data.Items and _children; it is held while the child list is rebuilt, while a
        /// child's entry is replaced and while Data is serialized, so serialization in this class
        /// does not see Items half rebuilt.
        /// </summary>
        private readonly object _itemsLock = new object();

        /// <summary>
        /// Children this tab is subscribed to; released before each rebuild of Data.Items.
        /// </summary>
        private readonly List<ApImpl> _children = new List<ApImpl>();

        /// <summary>
        /// Passes null as the base constructor's fourth argument; the other values go through
        /// unchanged.
        /// </summary>
        public ApTabImpl(RuntimeContent owner, ContentObjectType type, Guid id, object designTimeObjectIdentificator)
            : base(owner, type, id, null, designTimeObjectIdentificator)
        {
        }

        /// <summary>
        /// Re-reads both image properties and rebuilds BackgroundMedia and PageMedia from them,
        /// publishing JSON twice, once for each image.
        /// </summary>
        public override void Rebuilt()
        {
            OnBackgroundMediaChanged(GetPropertyValue(ApTab.PropertyBackgroundImage));
            OnPageMediaChanged(GetPropertyValue(ApTab.PropertyPageIcon));
        }

        /// <summary>
        /// Copies the design-time values straight into Data rather than through the On...Changed
        /// setters, so no per-property JSON is fired, and publishes once at the end.
        /// </summary>
        protected override void OnInitializing(DesignTimeContentObject specification)
        {
            base.OnInitializing(specification);

            // The check comes after base.OnInitializing, so the base still initializes even when
            // this tab's own data is left as it was.
            if (_shouldSkipUpdate)
            {
                return;
            }

            Data.Text = specification.GetPropertyValue(ApTab.PropertyText);
            Data.SetPageIconPath(specification.GetPropertyValue(ApTab.PropertyPageIcon));
            Data.TextColor.SetActive(specification.GetPropertyValue(ApTab.PropertyTextColor));
            Data.TextColor.SetInactive(specification.GetPropertyValue(ApTab.PropertyTextColorInactive));
            Data.TextColor.SetHover(specification.GetPropertyValue(ApTab.PropertyTextColorHover));
            Data.PageBackground.SetInactive(specification.GetPropertyValue(ApTab.PropertyPageBackgroundColorInactive));
            Data.PageBackground.SetActive(specification.GetPropertyValue(ApTab.PropertyPageBackgroundColorActive));
            Data.PageBackground.SetHover(specification.GetPropertyValue(ApTab.PropertyPageBackgroundColorHover));
            Data.SetBackground(specification.GetPropertyValue(ApTab.PropertyBackground));
            Data.SetBackgroundImage(specification.GetPropertyValue(ApTab.PropertyBackgroundImage));
            Data.BackgroundImageHAlignMode = specification.GetPropertyValue(ApTab.PropertyBackgroundImageHAlign);
            Data.BackgroundImageVAlignMode = specification.GetPropertyValue(ApTab.PropertyBackgroundImageVAlign);
            Data.BackgroundImageStyleMode = specification.GetPropertyValue(ApTab.PropertyBackgroundImageStyle);
            // Only the custom size is read here; the work-area preset property plays no part
            // during initialization.
            Data.WorkAreaPosition = specification.GetPropertyValue(ApTab.PropertyWorkAreaCustom);
            Data.Grid.Show = specification.GetPropertyValue(ApGridSettings.PropertyShowGrid);
            Data.Grid.Snap = specification.GetPropertyValue(ApGridSettings.PropertySnapToGrid);
            Data.Grid.Width = specification.GetPropertyValue(ApGridSettings.PropertyGridWidth);
            Data.Grid.Height = specification.GetPropertyValue(ApGridSettings.PropertyGridHeight);

            // Three parts joined by semicolons: the tab class display name, this object's ID and
            // the identifier of the last-updated property.
            Data.SettingsRequest = ApTab.Type.ContentClass.DisplayName + ";" + ID + ";" + ApBasic.PropertyLastUpdated.Identifier;
            // One publish after every field is set, so listeners receive the complete tab.
            UpdateScriptContent();
        }

        /// <summary>
        /// Matches the property by its descriptor and casts it to the value type that descriptor
        /// carries; a wrong cast type throws InvalidCastException. Each branch returns after its
        /// handler, so at most one handler runs, and a descriptor matching no branch only gets the
        /// base handling.
        /// </summary>
        protected override void OnPropertyChanged(RuntimeProperty property)
        {
            base.OnPropertyChanged(property);

            if (property.Description == ApBasic.PropertyId)
            {
                OnIdChanged(((RuntimeProperty<string>)property).Value);
                return;
            }
            if (property.Description == ApBasic.PropertyParentId)
            {
                OnParentIdChanged(((RuntimeProperty<string>)property).Value);
                return;
            }
            if (property.Description == ApBasic.PropertyTag)
            {
                OnTagChanged(((RuntimeProperty<string>)property).Value);
                return;
            }
            if (property.Description == BaseContentClass.PropertyIdentifier)
            {
                OnActionPadIDChanged(((RuntimeProperty<string>)property).Value);
                return;
            }
            if (property.Description == BaseContentClass.PropertyDisplayName)
            {
                OnActionPadDisplayNameChanged(((RuntimeProperty<string>)property).Value);
                return;
            }
            if (property.Description == ApTab.PropertyText)
            {
                OnTextChanged(((RuntimeProperty<string>)property).Value);
                return;
            }
            if (property.Description == ApTab.PropertyTextColor)
            {
                OnColorActiveChanged(((RuntimeProperty<ProPhotoColor>)property).Value);
                return;
            }
            if (property.Description == ApTab.PropertyTextColorHover)
            {
                OnColorHoverChanged(((RuntimeProperty<ProPhotoColor>)property).Value);
                return;
            }
            if (property.Description == ApTab.PropertyTextColorInactive)
            {
                OnColorInactiveChanged(((RuntimeProperty<ProPhotoColor>)property).Value);
                return;
            }
            if (property.Description == ApTab.PropertyPageBackgroundColorActive)
            {
                OnPageBackgroundColorActiveChanged(((RuntimeProperty<ProPhotoColor>)property).Value);
                return;
            }
            if (property.Description == ApTab.PropertyPageBackgroundColorInactive)
            {
                OnPageBackgroundColorInactiveChanged(((RuntimeProperty<ProPhotoColor>)property).Value);
                return;
            }
            if (property.Description == ApTab.PropertyPageBackgroundColorHover)
            {
                OnPageBackgroundColorHoverChanged(((RuntimeProperty<ProPhotoColor>)property).Value);
                return;
            }
            if (property.Description == ApTab.PropertyPageIcon)
            {
                OnPageMediaChanged(((RuntimeProperty<MediaLibraryImageItem>)property).Value);
                return;
            }
            // The preset and the custom size feed each other; see OnWorkAreaChanged and
            // OnWorkAreaCustomChanged.
            if (property.Description == ApTab.PropertyWorkArea)
            {
                OnWorkAreaChanged(((RuntimeProperty<ApWorkAreaMode>)property).Value);
                return;
            }
            if (property.Description == ApTab.PropertyWorkAreaCustom)
            {
                OnWorkAreaCustomChanged(((RuntimeProperty<Size2D>)property).Value);
                return;
            }
            if (property.Description == ApTab.PropertyBackground)
            {
                OnBackgroundChanged(((RuntimeProperty<ProPhotoGradient>)property).Value);
                return;
            }
            if (property.Description == ApTab.PropertyBackgroundImage)
            {
                OnBackgroundMediaChanged(((RuntimeProperty<MediaLibraryImageItem>)property).Value);
                return;
            }
            if (property.Description == ApTab.PropertyBackgroundImageHAlign)
            {
                OnBackgroundImageHAlignChanged(((RuntimeProperty<ApHorizontalAlignmentMode>)property).Value);
                return;
            }
            if (property.Description == ApTab.PropertyBackgroundImageStyle)
            {
                OnBackgroundImageStyleChanged(((RuntimeProperty<ApTabAlignmentMode>)property).Value);
                return;
            }
            if (property.Description == ApTab.PropertyBackgroundImageVAlign)
            {
                OnBackgroundImageVAlignChanged(((RuntimeProperty<ApVerticalAlignmentMode>)property).Value);
                return;
            }
            if (property.Description == ApGridSettings.PropertyShowGrid)
            {
                OnGridShowChanged(((RuntimeProperty<bool>)property).Value);
                return;
            }
            if (property.Description == ApGridSettings.PropertySnapToGrid)
            {
                OnGridSnapChanged(((RuntimeProperty<bool>)property).Value);
                return;
            }
            if (property.Description == ApGridSettings.PropertyGridWidth)
            {
                OnGridWidthChanged(((RuntimeProperty<int>)property).Value);
                return;
            }
            if (property.Description == ApGridSettings.PropertyGridHeight)
            {
                OnGridHeightChanged(((RuntimeProperty<int>)property).Value);
                return;
            }

            // A new child list rebuilds Data.Items from the children's current JSON.
            if (property.Description == ApTab.PropertyChildItems)
            {
                ItemsChanged(((RuntimeProperty<IList<RuntimeContentObject>>)property).Value);
            }
        }

        /// <summary>
        /// Drops every child subscription, then subscribes to each non-null child in list order and
        /// stores its Json, so Items[i] matches the i-th non-null child. For example, items [a,
        /// null, b] give _children [a, b] and Items [a.Json, b.Json]; an empty list clears both and
        /// still publishes. A null list or the skip flag leaves the old children and Items in
        /// place.
        /// </summary>
        private void ItemsChanged(IList<RuntimeContentObject> items)
        {
            if (_shouldSkipUpdate)
            {
                return;
            }

            if (items == null)
            {
                return;
            }

            // Held for the whole rebuild so that a child update, whose handler takes the same
            // lock, cannot replace an entry while the list is half built.
            lock (_itemsLock)
            {
                Data.Items.Clear();
                // Without this, children dropped from the list would keep rewriting Items through
                // their handler.
                foreach (ApImpl child in _children)
                {
                    child.ApScriptContentUpdated -= Child_ApScriptContentUpdated;
                }
                _children.Clear();
                // Null entries are filtered out; the foreach casts each remaining entry to ApImpl,
                // so an entry of any other type throws InvalidCastException partway through the
                // rebuild.
                foreach (
                    ApImpl child in
                        from RuntimeContentObject childObject in items where childObject != null select childObject)
                {
                    // Earlier subscriptions were released above, so each child gets the handler
                    // once.
                    child.ApScriptContentUpdated += Child_ApScriptContentUpdated;
                    _children.Add(child);
                    // Stores the child's JSON as it is now; later changes arrive through
                    // Child_ApScriptContentUpdated.
                    Data.Items.Add(child.Json);
                }
            }
            // Published outside the lock; UpdateScriptContent takes the lock again just for
            // serialization.
            UpdateScriptContent();
        }

        /// <summary>
        /// Serializes all of Data, Items included, under the lock, then fires the event outside it
        /// with Data.ParentID as the second argument, so the lock is not held while the event is
        /// raised.
        /// </summary>
        private void UpdateScriptContent()
        {
            string json;
            lock (_itemsLock)
            {
                json = JsonHelper.Serialize(Data);
            }
            FireApScriptContentUpdated(json, Data.ParentID);
        }

        /// <summary>
        /// Finds the Items entry whose ID equals the updated child's ID and puts the new JSON in
        /// its place. For example, Items [A(ID 1), B(ID 2)] and an update with ID 2 give [A, new
        /// B]; an update with ID 3 changes nothing. Empty JSON or JSON that does not deserialize
        /// also changes nothing. Only Items is updated here; the tab's JSON carries the change the
        /// next time UpdateScriptContent runs.
        /// </summary>
        private void Child_ApScriptContentUpdated(object sender, ApScriptContentUpdatedEventArgs e)
        {
            String json = e.Json;
            if (String.IsNullOrEmpty(json))
            {
                return;
            }

            // Only the ID is compared, so the JSON is read as the base data type whatever kind of
            // control it describes.
            var controlData = JsonHelper.Deserialize<ApBaseData>(json);
            if (controlData == null)
            {
                return;
            }

            lock (_itemsLock)
            {
                int jsonIndex = -1;
                // Each stored string is deserialized in turn; entries that fail to deserialize are
                // skipped, and the first match wins, so a duplicate ID leaves later entries
                // untouched.
                for (int i = 0; i < Data.Items.Count; i++)
                {
                    var childData = JsonHelper.Deserialize<ApBaseData>(Data.Items[i]);
                    if (childData != null)
                    {
                        if (controlData.ID == childData.ID)
                        {
                            jsonIndex = i;
                            break;
                        }
                    }
                }
                if (jsonIndex < 0)
                {
                    return;
                }
                // Removing and inserting at the same index keeps the entry's position, and so the
                // order of the children.
                Data.Items.RemoveAt(jsonIndex);
                Data.Items.Insert(jsonIndex, json);
            }
        }

        private void OnIdChanged(string id)
        {
            Data.ID = id;
            UpdateScriptContent();
        }

        private void OnParentIdChanged(string parentId)
        {
            Data.ParentID = parentId;
            UpdateScriptContent();
        }

        private void OnTagChanged(string tag)
        {
            Data.Tag = tag;
            UpdateScriptContent();
        }

        private void OnActionPadIDChanged(string id)
        {
            Data.ActionPadID = id;
            UpdateScriptContent();
        }

        private void OnActionPadDisplayNameChanged(string name)
        {
            Data.ActionPadDisplayName = name;
            UpdateScriptContent();
        }

        private void OnBackgroundChanged(ProPhotoGradient gradient)
        {
            Data.SetBackground(gradient);
            UpdateScriptContent();
        }

        private void OnBackgroundImageHAlignChanged(ApHorizontalAlignmentMode horizontalAlignment)
        {
            Data.BackgroundImageHAlignMode = horizontalAlignment;
            UpdateScriptContent();
        }

        private void OnBackgroundImageStyleChanged(ApTabAlignmentMode style)
        {
            Data.BackgroundImageStyleMode = style;
            UpdateScriptContent();
        }

        private void OnBackgroundImageVAlignChanged(ApVerticalAlignmentMode verticalAlignment)
        {
            Data.BackgroundImageVAlignMode = verticalAlignment;
            UpdateScriptContent();
        }

        /// <summary>
        /// Replaces the whole ApMedia object with one built from the new image rather than updating
        /// the old one.
        /// </summary>
        private void OnBackgroundMediaChanged(MediaLibraryImageItem image)
        {
            Data.BackgroundMedia = new ApMedia(image);
            UpdateScriptContent();
        }

        private void OnTextChanged(string text)
        {
            Data.Text = text;
            UpdateScriptContent();
        }

        private void OnColorActiveChanged(ProPhotoColor color)
        {
            Data.TextColor.SetActive(color);
            UpdateScriptContent();
        }

        private void OnColorHoverChanged(ProPhotoColor color)
        {
            Data.TextColor.SetHover(color);
            UpdateScriptContent();
        }

        private void OnColorInactiveChanged(ProPhotoColor color)
        {
            Data.TextColor.SetInactive(color);
            UpdateScriptContent();
        }

        private void OnPageBackgroundColorActiveChanged(ProPhotoColor color)
        {
            Data.PageBackground.SetActive(color);
            UpdateScriptContent();
        }

        private void OnPageBackgroundColorInactiveChanged(ProPhotoColor color)
        {
            Data.PageBackground.SetInactive(color);
            UpdateScriptContent();
        }

        private void OnPageBackgroundColorHoverChanged(ProPhotoColor color)
        {
            Data.PageBackground.SetHover(color);
            UpdateScriptContent();
        }

        private void OnPageMediaChanged(MediaLibraryImageItem image)
        {
            Data.PageMedia = new ApMedia(image);
            UpdateScriptContent();
        }

        /// <summary>
        /// Derives the size from the enum member name: WorkArea1024X768 becomes "1024X768" once
        /// "WorkArea" is removed, splits on 'X' into "1024" and "768", and sets WorkAreaPosition to
        /// 1024 by 768. The new size is then reported as the custom-size property value.
        /// </summary>
        private void OnWorkAreaChanged(ApWorkAreaMode mode)
        {
            string[] newValues = mode.ToString().Replace("WorkArea", "").Split('X');
            // A single part means the name has no 'X': WorkAreaCustom becomes "Custom", and a
            // value with no named member prints as a plain number, so both leave the size
            // unchanged.
            if (newValues.Length <= 1)
            {
                return;
            }
            // Every named preset except WorkAreaCustom has the digits-X-digits form, so both parts
            // parse as integers, width first and height second.
            Data.WorkAreaPosition = new Size2D(Convert.ToInt32(newValues[0]), Convert.ToInt32(newValues[1]));
            FireApPropertyUpdated(ApTab.PropertyWorkAreaCustom, Data.WorkAreaPosition);
            UpdateScriptContent();
        }

        /// <summary>
        /// Any size set directly marks the preset as WorkAreaCustom, even when it equals a named
        /// preset's size.
        /// </summary>
        private void OnWorkAreaCustomChanged(Size2D workAreaSize)
        {
            Data.WorkAreaPosition = workAreaSize;
            FireApPropertyUpdated(ApTab.PropertyWorkArea, ApWorkAreaMode.WorkAreaCustom);
            UpdateScriptContent();
        }

        private void OnGridShowChanged(bool show)
        {
            Data.Grid.Show = show;
            UpdateScriptContent();
        }

        private void OnGridSnapChanged(bool snap)
        {
            Data.Grid.Snap = snap;
            UpdateScriptContent();
        }

        private void OnGridWidthChanged(int width)
        {
            Data.Grid.Width = width;
            UpdateScriptContent();
        }

        private void OnGridHeightChanged(int height)
        {
            Data.Grid.Height = height;
            UpdateScriptContent();
        }
    }
}
