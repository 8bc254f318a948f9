/*
 * Mirrors a tab's runtime properties into an ApTabData snapshot and publishes that snapshot as
 * JSON after every change. OnInitializing fills the snapshot from the design-time specification.
 * OnPropertyChanged then sends each known property to a small handler that updates one field and
 * republishes. The tab also collects the JSON of its child items. It subscribes to each child's
 * content-updated event so it can swap in that child's newer JSON at the same position. Data.Items
 * and Data.Ids are parallel lists, and _lockObj guards both of them as well as serialization.
 */
using System;
using System.Collections.Generic;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.ActionPad.Controls.Data;
using Torverex.Content.Model;
using Torverex.Contracts.Internal.Content;
using Torverex.Scripting.Compatibility;

namespace SympholightCore.ActionPad
{
    /// <summary>
    /// Represents a Action pad tab
    /// </summary>
    public class ApTabImpl : ApBaseImpl<ApTabData>
    {
        /// <summary>
        /// Guards Data.Items, Data.Ids and serialization of Data, so a child-list rebuild, a
        /// single-child replacement and a JSON snapshot cannot interleave and leave the two
        /// parallel lists out of step.
        /// </summary>
        private readonly object _lockObj = new object();

        /// <summary>
        /// Children whose ApScriptContentUpdated this tab is currently subscribed to; released
        /// before each rebuild of the child list.
        /// </summary>
        private readonly List<ApImpl> _subscribedChildren = new List<ApImpl>();

        public ApTabImpl(RuntimeContent owner, ContentObjectType type, Guid id, object designTimeObjectIdentificator) : 
                        base(owner, type, id, null, designTimeObjectIdentificator)
        {
        }

        /// <summary>
        /// Re-applies the current background image and page icon. Each call republishes on its own,
        /// so a rebuild raises the content-updated event twice.
        /// </summary>
        public override void Rebuilt()
        {
            OnBackgroundImageUpdated(GetPropertyValue(ApTab.PropertyBackgroundImage));
            OnPageIconUpdated(GetPropertyValue(ApTab.PropertyPageIcon));
        }

        protected override void OnInitializing(DesignTimeContentObject specification)
        {
            base.OnInitializing(specification);
            // When the base class sets _shouldSkipUpdate, none of the fields below are filled and
            // no event is raised, so Data keeps whatever the base left in it.
            if (_shouldSkipUpdate) return;
            this.Data.ID = specification.GetPropertyValue(ApBasic.PropertyId);
            this.Data.ParentID = specification.GetPropertyValue(ApBasic.PropertyParentId);
            this.Data.Tag = specification.Type.Identifier;
            this.Data.Text = specification.GetPropertyValue(ApTab.PropertyText);
            this.Data.SetPageIconPath(specification.GetPropertyValue(ApTab.PropertyPageIcon));
            this.Data.TextColor.SetActive(specification.GetPropertyValue(ApTab.PropertyTextColor));
            this.Data.TextColor.SetInactive(specification.GetPropertyValue(ApTab.PropertyTextColorInactive));
            this.Data.TextColor.SetHover(specification.GetPropertyValue(ApTab.PropertyTextColorHover));
            this.Data.PageBackground.SetInactive(specification.GetPropertyValue(ApTab.PropertyPageBackgroundColorInactive));
            this.Data.PageBackground.SetActive(specification.GetPropertyValue(ApTab.PropertyPageBackgroundColorActive));
            this.Data.PageBackground.SetHover(specification.GetPropertyValue(ApTab.PropertyPageBackgroundColorHover));
            this.Data.SetBackground(specification.GetPropertyValue(ApTab.PropertyBackground));
            this.Data.SetBackgroundImage(specification.GetPropertyValue(ApTab.PropertyBackgroundImage));
            this.Data.BackgroundImageHAlignMode = specification.GetPropertyValue(ApTab.PropertyBackgroundImageHAlign);
            this.Data.BackgroundImageVAlignMode = specification.GetPropertyValue(ApTab.PropertyBackgroundImageVAlign);
            this.Data.BackgroundImageStyleMode = specification.GetPropertyValue(ApTab.PropertyBackgroundImageStyle);
            this.Data.WorkAreaPosition = specification.GetPropertyValue(ApTab.PropertyWorkAreaCustom);
            this.Data.Grid.Show = specification.GetPropertyValue(ApGridSettings.PropertyShowGrid);
            this.Data.Grid.Snap = specification.GetPropertyValue(ApGridSettings.PropertySnapToGrid);
            this.Data.Grid.Width = specification.GetPropertyValue(ApGridSettings.PropertyGridWidth);
            this.Data.Grid.Height = specification.GetPropertyValue(ApGridSettings.PropertyGridHeight);
            // Builds a query-style string of the form "<content class display name>?id=<this
            // object's Guid>&<LastUpdated property identifier>".
            this.Data.SettingsRequest = ApTab.Type.ContentClass.DisplayName + "?id=" + base.ID.ToString() + "&" + ApBasic.PropertyLastUpdated.Identifier;
            // Published once, after all fields are set, so listeners never see a half-filled
            // snapshot from initialization.
            FireApScriptContentUpdated();
        }

        /// <summary>
        /// Every branch is tested and casts the property to the value type it expects; if a
        /// property's runtime type differs, the cast throws InvalidCastException.
        /// </summary>
        protected override void OnPropertyChanged(RuntimeProperty property)
        {
            base.OnPropertyChanged(property);

            if (property.Description == ApBasic.PropertyId)
                OnIdUpdated(((RuntimeProperty<string>)property).Value);

            if (property.Description == ApBasic.PropertyParentId)
                OnParentIdUpdated(((RuntimeProperty<string>)property).Value);

            if (property.Description == ApBasic.PropertyTag)
                OnOnTagUpdated(((RuntimeProperty<string>)property).Value);

            if (property.Description == BaseContentClass.PropertyIdentifier)
                OnActionPadIdUpdated(((RuntimeProperty<string>)property).Value);

            if (property.Description == BaseContentClass.PropertyDisplayName)
                OnActionPadDisplayNameUpdated(((RuntimeProperty<string>)property).Value);

            if (property.Description == ApTab.PropertyText)
                OnTextUpdated(((RuntimeProperty<string>)property).Value);

            if (property.Description == ApTab.PropertyTextColor)
                OnTextColorUpdated(((RuntimeProperty<ProPhotoColor>)property).Value);

            if (property.Description == ApTab.PropertyTextColorHover)
                OnTextColorHoverUpdated(((RuntimeProperty<ProPhotoColor>)property).Value);

            if (property.Description == ApTab.PropertyTextColorInactive)
                OnTextColorInactiveUpdated(((RuntimeProperty<ProPhotoColor>)property).Value);

            if (property.Description == ApTab.PropertyPageBackgroundColorActive)
                OnPageBackgroundActiveUpdated(((RuntimeProperty<ProPhotoColor>)property).Value);

            if (property.Description == ApTab.PropertyPageBackgroundColorInactive)
                OnPageBackgroundInActiveUpdated(((RuntimeProperty<ProPhotoColor>)property).Value);

            if (property.Description == ApTab.PropertyPageBackgroundColorHover)
                OnPageBackgroundHoverUpdated(((RuntimeProperty<ProPhotoColor>)property).Value);

            if (property.Description == ApTab.PropertyPageIcon)
                OnPageIconUpdated(((RuntimeProperty<IMediaLibraryImageItemInternal>)property).Value);

            if (property.Description == ApTab.PropertyWorkArea)
                OnWorkAreaModeUpdated(((RuntimeProperty<ApWorkAreaMode>)property).Value);

            if (property.Description == ApTab.PropertyWorkAreaCustom)
                OnWorkAreaUpdated(((RuntimeProperty<Size2D>)property).Value);

            if (property.Description == ApTab.PropertyBackground)
                OnBackgroundUpdated(((RuntimeProperty<ProPhotoGradient>)property).Value);

            if (property.Description == ApTab.PropertyBackgroundImage)
                OnBackgroundImageUpdated(((RuntimeProperty<IMediaLibraryImageItemInternal>)property).Value);

            if (property.Description == ApTab.PropertyBackgroundImageHAlign)
                OnBackgroundImageHAlignUpdated(((RuntimeProperty< ApHorizontalAlignmentMode>)property).Value);

            if (property.Description == ApTab.PropertyBackgroundImageStyle)
                OnBackgroundImageStyleUpdated(((RuntimeProperty<ApTabAlignmentMode>)property).Value);

            if (property.Description == ApTab.PropertyBackgroundImageVAlign)
                OnBackgroundImageVAlignUpdated(((RuntimeProperty<ApVerticalAlignmentMode>)property).Value);

            if (property.Description == ApGridSettings.PropertyShowGrid)
                OnShowGridUpdated(((RuntimeProperty<bool>)property).Value);

            if (property.Description == ApGridSettings.PropertySnapToGrid)
                OnSnapToGridUpdated(((RuntimeProperty<bool>)property).Value);

            if (property.Description == ApGridSettings.PropertyGridWidth)
                OnGridWidthUpdated(((RuntimeProperty<int>)property).Value);

            if (property.Description == ApGridSettings.PropertyGridHeight)
                OnGridHeightUpdated(((RuntimeProperty<int>)property).Value);

            if (property.Description == ApTab.PropertyChildItems)
                OnChildItemsUpdate(((RuntimeProperty< IList<RuntimeContentObject>>)property).Value);
        }

        /// <summary>
        /// A null list returns early: the previous items, IDs and subscriptions stay as they are
        /// and no event is raised.
        /// </summary>
        private void OnChildItemsUpdate(IList<RuntimeContentObject> value)
        {
            if (_shouldSkipUpdate) return;
            if (value == null) return;
            lock (_lockObj)
            {
                // Both lists are cleared together so they rebuild with matching indexes.
                Data.Items.Clear();
                Data.Ids.Clear();

                foreach (var child in _subscribedChildren)
                    child.ApScriptContentUpdated -= childObj_ApScriptContentUpdated;
                _subscribedChildren.Clear();

                foreach (var item in value)
                {
                    // Children that are not ApImpl are skipped entirely and get no subscription.
                    var card = item as ApImpl;
                    if (card != null)
                    {
                        // Earlier subscriptions were released above, so each child in the
                        // current list gets the handler once.
                        card.ApScriptContentUpdated += childObj_ApScriptContentUpdated;
                        _subscribedChildren.Add(card);

                        // A child whose JSON deserializes to null stays subscribed but is left out
                        // of Items and Ids. Its later updates then find no matching ID and are
                        // ignored.
                        var itemData = JsonHelper.Deserialize<ApBaseData>(card.Json);
                        if (itemData != null)
                        {
                            // Items and Ids are always added in pairs, so index i in one list
                            // describes the same child as index i in the other.
                            Data.Items.Add(card.Json);
                            Data.Ids.Add(itemData.ID);
                        }
                    }
                }
            }

            // Raised after the lock is released; the helper takes the lock only for serialization,
            // so event handlers run without holding _lockObj.
            FireApScriptContentUpdated();
        }

        /// <summary>
        /// Serializes under the lock to get a consistent view of the child lists, then raises the
        /// event with the tab's own ID and parent ID read outside the lock.
        /// </summary>
        void FireApScriptContentUpdated()
        {
            string json;
            lock (_lockObj)
            {
                json = JsonHelper.Serialize(Data);
            }

            FireApScriptContentUpdated(Data.ID, json, Data.ParentID);
        }

        /// <summary>
        /// Replaces the stored JSON of one child in place so the child order is kept. For example,
        /// with Ids ["a","b","c"] and an update whose JSON has ID "b", index 1 is removed from both
        /// lists and refilled. The tab's own content-updated event is not raised here.
        /// </summary>
        private void childObj_ApScriptContentUpdated(object sender, ApScriptContentUpdatedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.Json)) return;
            
            var itemData = JsonHelper.Deserialize<ApBaseData>(e.Json);
            if (itemData == null) return;
            
            lock (_lockObj)
            {
                int index = -1;
                for (int i = 0; i < Data.Items.Count; i++)
                {
                    // Stops at the shorter list if the two lists ever differ in length, so Ids is
                    // never indexed out of range.
                    if (i >= Data.Ids.Count) break;

                    string itemID = Data.Ids[i];
                    if (itemData.ID == itemID)
                    {
                        index = i;
                        break;
                    }
                }

                // An ID that matches no stored child leaves both lists unchanged.
                if (index >= 0)
                {
                    Data.Items.RemoveAt(index);
                    Data.Ids.RemoveAt(index);

                    Data.Items.Insert(index, e.Json);
                    // The stored ID comes from the event arguments (e.Id), while the match above
                    // used the ID inside the JSON.
                    Data.Ids.Insert(index, e.Id);
                }
            }
        }

        /// <summary>
        /// Like the handlers that follow, this changes one field of Data and then republishes the
        /// whole serialized snapshot, not just the changed value.
        /// </summary>
        private void OnIdUpdated(string value)
        {
            Data.ID = value;
            FireApScriptContentUpdated();
        }

        private void OnParentIdUpdated(string value)
        {
            Data.ParentID = value;
            FireApScriptContentUpdated();
        }

        private void OnOnTagUpdated(string value)
        {
            Data.Tag = value;
            FireApScriptContentUpdated();
        }

        private void OnActionPadIdUpdated(string value)
        {
            Data.ActionPadID = value;
            FireApScriptContentUpdated();
        }

        private void OnActionPadDisplayNameUpdated(string value)
        {
            Data.ActionPadDisplayName = value;
            FireApScriptContentUpdated();
        }

        private void OnBackgroundUpdated(ProPhotoGradient value)
        {
            Data.SetBackground(value);
            FireApScriptContentUpdated();
        }

        private void OnBackgroundImageHAlignUpdated(ApHorizontalAlignmentMode value)
        {
            Data.BackgroundImageHAlignMode = value;
            FireApScriptContentUpdated();
        }

        private void OnBackgroundImageStyleUpdated(ApTabAlignmentMode value)
        {
            Data.BackgroundImageStyleMode = value;
            FireApScriptContentUpdated();
        }

        private void OnBackgroundImageVAlignUpdated(ApVerticalAlignmentMode value)
        {
            Data.BackgroundImageVAlignMode = value;
            FireApScriptContentUpdated();
        }

        private void OnBackgroundImageUpdated(IMediaLibraryImageItemInternal value)
        {
            // A new ApMedia wrapper replaces the previous one on every change, rather than
            // updating the old one in place.
            Data.BackgroundMedia = new ApMedia(value);
            FireApScriptContentUpdated();
        }

        private void OnTextUpdated(string value)
        {
            Data.Text = value;
            FireApScriptContentUpdated();
        }

        private void OnTextColorUpdated(ProPhotoColor value)
        {
            Data.TextColor.SetActive(value);
            FireApScriptContentUpdated();
        }

        private void OnTextColorHoverUpdated(ProPhotoColor value)
        {
            Data.TextColor.SetHover(value);
            FireApScriptContentUpdated();
        }

        private void OnTextColorInactiveUpdated(ProPhotoColor value)
        {
            Data.TextColor.SetInactive(value);
            FireApScriptContentUpdated();
        }

        private void OnPageBackgroundActiveUpdated(ProPhotoColor value)
        {
            Data.PageBackground.SetActive(value);
            FireApScriptContentUpdated();
        }

        private void OnPageBackgroundInActiveUpdated(ProPhotoColor value)
        {
            Data.PageBackground.SetInactive(value);
            FireApScriptContentUpdated();
        }

        private void OnPageBackgroundHoverUpdated(ProPhotoColor value)
        {
            Data.PageBackground.SetHover(value);
            FireApScriptContentUpdated();
        }

        private void OnPageIconUpdated(IMediaLibraryImageItemInternal value)
        {
            Data.PageMedia = new ApMedia(value);
            FireApScriptContentUpdated();
        }

        /// <summary>
        /// Turns a preset enum name into a size. A name such as "WorkArea1024X768" becomes
        /// "1024X768" after the replacements, splits on 'X' into "1024" and "768", and gives
        /// Size2D(1024, 768).
        /// </summary>
        private void OnWorkAreaModeUpdated(ApWorkAreaMode value)
        {
            string workAreaString = value.ToString().Replace("WorkAreaModeTemp_", "").Replace("WorkArea", "");
            var workAreaValues = workAreaString.Split('X');

            // Names without an 'X' give a single part and are ignored, so nothing changes and
            // nothing fires. Non-numeric parts make Convert.ToInt32 throw a FormatException.
            if (workAreaValues.Length > 1)
            {
                Data.WorkAreaPosition = new Size2D(Convert.ToInt32(workAreaValues[0]), Convert.ToInt32(workAreaValues[1]));
                // Pushes the derived size back into the custom size property so it matches the
                // chosen preset.
                this.FireApPropertyUpdated(ApTab.PropertyWorkAreaCustom, this.Data.WorkAreaPosition);
                FireApScriptContentUpdated();
            }
        }

        /// <summary>
        /// An explicit size always switches the mode property to WorkAreaCustom, so the mode never
        /// claims a preset that no longer matches the stored size.
        /// </summary>
        private void OnWorkAreaUpdated(Size2D value)
        {
            Data.WorkAreaPosition = value;
            this.FireApPropertyUpdated(ApTab.PropertyWorkArea, ApWorkAreaMode.WorkAreaCustom);
            FireApScriptContentUpdated();
        }

        private void OnShowGridUpdated(bool value)
        {
            Data.Grid.Show = value;
            FireApScriptContentUpdated();
        }

        private void OnSnapToGridUpdated(bool value)
        {
            Data.Grid.Snap = value;
            FireApScriptContentUpdated();
        }

        private void OnGridWidthUpdated(int value)
        {
            Data.Grid.Width = value;
            FireApScriptContentUpdated();
        }

        private void OnGridHeightUpdated(int value)
        {
            Data.Grid.Height = value;
            FireApScriptContentUpdated();
        }
    }
}
