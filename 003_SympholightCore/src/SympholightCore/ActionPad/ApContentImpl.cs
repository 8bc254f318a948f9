/*
 * Keeps the state of an action-pad container in its Data object and republishes all of it as JSON
 * in the settings property whenever a watched property changes. Child pages arrive through the
 * items property: each tab-type child is copied into Data.Items, kept in m_pageList in the same
 * order, and subscribed to, so its later script updates replace its copy. The navigation methods
 * find the current page through the page id property, falling back to the first page, and select a
 * neighbour by writing that page's id back. OnPropertyChanged mirrors changes to page id and page
 * number into Data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.ActionPad.Controls.Data;
using Torverex.Content.Model;
using Torverex.Contracts.Internal.Content;
using Torverex.Scripting.Compatibility;

namespace SympholightCore.ActionPad
{
    /// <summary>
    /// Runtime object for the ApContent type whose Data is an ApContentData.
    /// </summary>
    internal sealed class ApContentImpl: ApBaseImpl<ApContentData>
    {
        /// <summary>
        /// The html property starts as an empty string and gets its real value in OnInitializing.
        /// </summary>
        public ApContentImpl(Torverex.Content.Model.RuntimeContent owner, Guid id,object designTimeObjectIdentificator) : base(owner, ApContent.Type, id, null,designTimeObjectIdentificator)
        {
            // Created here because SetDataItem and every navigation method read the list, even
            // before any items arrive.
            m_pageList = new List<ApTabImpl>();
            SetPropertyValueInternal(ApContent.PropertyHtml, "");
        }

        /// <summary>
        /// The number is stored as given, with no range check against the page count.
        /// </summary>
        public void SelectPageByPageNumber(int pageNuber)
        {
            SetPropertyValueInternal(ApContent.PropertyPageNumber, pageNuber);
        }
                
        public void SelectPageByPageId(string selectedPageId)
        {
            // Writing an empty id first means the next write differs from the stored value, even
            // when the current page is selected again.
            SetPropertyValueInternal(ApContent.PropertyPageId, string.Empty);
            SetPropertyValueInternal(ApContent.PropertyPageId, selectedPageId);
        }
        
        public void GotoFirstPage()
        {
            // With no pages, nothing is selected.
            var page = m_pageList.FirstOrDefault();
            if (page != null)
            {
                SelectPageByPageId(page.Data.ActionPadID);
            }
        }

        public void GotoPreviousPage()
        {
            // Example: for pages A, B and C with an empty page id, the index is 0, so going back
            // gives -1 and nothing happens. An id that matches no page also gives -1, so Previous
            // does nothing and Next goes to index 0.
            var selectedPageIndex = GetSelectedPageIndex();
            
            if (--selectedPageIndex  >= 0)
            {
                var page = m_pageList[selectedPageIndex];
                SelectPageByPageId(page.Data.ActionPadID);
            }
        }

        public void GotoNextPage()
        {
            var selectedPageIndex = GetSelectedPageIndex();
            
            // Example: with three pages and C (index 2) selected, 3 is not less than 3, so the
            // selection stays on C.
            if (++selectedPageIndex < m_pageList.Count)
            {
                var page = m_pageList[selectedPageIndex];
                SelectPageByPageId(page.Data.ActionPadID);
            }
        }

        public void GotoLastPage()
        {
            var page = m_pageList.LastOrDefault();
            if (page != null)
            {
                SelectPageByPageId(page.Data.ActionPadID);
            }
        }
        protected override void OnInitializing(DesignTimeContentObject specification)
        {
            base.OnInitializing(specification);

            // The request path is the class display name, this object's ID and the settings
            // identifier, joined by slashes. GetHtmlString embeds it, so the html must be rebuilt
            // after it is set.
            Data.SettingsRequest = $"{ApContent.Type.ContentClass.DisplayName}/{ID}/{ApContent.PropertySettings.Identifier}";
            // These design-time values only fill Data. The settings property is not published
            // until a later property change.
            Data.ShowTab = specification.GetPropertyValue(ApContent.PropertyShowTab);
            Data.PageId = specification.GetPropertyValue(ApContent.PropertyPageId);
            Data.SetBackground(specification.GetPropertyValue(ApContent.PropertyBackground));
            Data.SetBackgroundImage(specification.GetPropertyValue(ApContent.PropertyBackgroundImage));
            Data.BackgroundImageHAlignMode = specification.GetPropertyValue(ApContent.PropertyBackgroundImageHAlign);
            Data.BackgroundImageVAlignMode = specification.GetPropertyValue(ApContent.PropertyBackgroundImageVAlign);
            Data.BackgroundImageStyleMode = specification.GetPropertyValue(ApContent.PropertyBackgroundImageStyle);

            SetPropertyValueInternal(ApContent.PropertyHtml, GetHtmlString());
        }
        /// <summary>
        /// Each branch handles one property and returns. Any other property is passed only to the
        /// base class.
        /// </summary>
        protected override void OnPropertyChanged(RuntimeProperty property)
        {
            base.OnPropertyChanged(property);

            if (property.Description == ApContent.PropertyItems)
            {
                SetDataItem(property.Cast<IList<RuntimeContentObject>>().Value);
                // The html is rebuilt only here and in OnInitializing, so it keeps the page number
                // from the last of those calls rather than from later page-number changes.
                SetPropertyValueInternal(ApContent.PropertyHtml, GetHtmlString());
                return;
            }

            if (property.Description == ApContent.PropertyShowTab)
            {
                SetShowTabData(property.Cast<bool>().Value);
                return;
            }

            if (property.Description == ApContent.PropertyPageNumber)
            {
                SetPageNumber(property.Cast<int>().Value);
                return;
            }

            if (property.Description == ApContent.PropertyPageId)
            {
                SetPageId(property.Cast<string>().Value);
                return;
            }

            if (property.Description == ApContent.PropertyBackground)
            {
                SetBackgroundData(property.Cast<ProPhotoGradient>().Value);
                return;
            }

            if (property.Description == ApContent.PropertyBackgroundImage)
            {
                SetBackgroundImageData(property.Cast<IMediaLibraryImageItemInternal>().Value);
                return;
            }

            if (property.Description == ApContent.PropertyBackgroundImageHAlign)
            {
                SetBackgroundImageHAlignData(property.Cast<ApHorizontalAlignmentMode>().Value);
                return;
            }

            if (property.Description == ApContent.PropertyBackgroundImageVAlign)
            {
                SetBackgroundImageVAlignData(property.Cast<ApVerticalAlignmentMode>().Value);
                return;
            }

            if (property.Description == ApContent.PropertyBackgroundImageStyle)
            {
                SetBackgroundImageStyleData(property.Cast<ApArrangementMode>().Value);
            }
        }
        
        /// <summary>
        /// Returns -1 when the id is null, empty or not found. If several pages share an id, the
        /// first one wins.
        /// </summary>
        private int GetPageIndexById(string id)
        {
            if (!String.IsNullOrEmpty(id))
            {
                var tab = m_pageList.Find(page => (id == page.Data.ActionPadID));
                if (tab != null)
                {
                    return m_pageList.IndexOf(tab);
                }
            }

            return -1;
        }

        private int GetSelectedPageIndex()
        {
            // An empty id means the first page, so with pages present the result is 0 rather than
            // -1. With no pages it is -1.
            var pageId = GetPropertyValue(ApContent.PropertyPageId);
            
            if (String.IsNullOrEmpty(pageId) && m_pageList.Count > 0)
            {
                pageId = m_pageList.First().Data.ActionPadID;
            }
            return GetPageIndexById(pageId);
        }
        
        /// <summary>
        /// Rebuilds the page list from scratch. Old pages are unsubscribed before the list is
        /// cleared so they stop updating Data.Items. Children that are not ApTabImpl are skipped,
        /// and a null list still publishes empty settings.
        /// </summary>
        private void SetDataItem(IList<RuntimeContentObject> items)
        {
            Data.Items.Clear();
            if (m_pageList.Count > 0)
            {
                for (int i = 0; i < m_pageList.Count; i++)
                {
                    m_pageList[i].ApScriptContentUpdated -= OnApScriptContentUpdated;
                }

                m_pageList.Clear();
            }
            if (items != null)
            {
                foreach (var runtimeContentObject in items)
                {
                    if (runtimeContentObject is ApTabImpl page)
                    {
                        Data.Items.Add(CreateApContentTabItem(page.Data));
                        page.ApScriptContentUpdated += OnApScriptContentUpdated;
                        m_pageList.Add(page);
                    }
                }
            }
            // A new Guid on each rebuild marks the item list as changed, even when the same pages
            // come back.
            Data.ItemUpdated = Guid.NewGuid();
            SetPropertyValueInternal(ApContent.PropertySettings, JsonHelper.Serialize(Data));
        }

        /// <summary>
        /// Builds a new ApTabData from each listed field, so entries in Data.Items are separate
        /// objects from the pages' own Data. A page's later edits reach them only through
        /// OnApScriptContentUpdated.
        /// </summary>
        private ApTabData CreateApContentTabItem(ApTabData item)
        {
            var result = new ApTabData()
            {
                ID = item.ID,
                ParentID = item.ParentID,
                ActionPadDisplayName = item.ActionPadDisplayName,
                ActionPadID = item.ActionPadID,
                Background = item.Background,
                PageBackground = item.PageBackground,
                Text = item.Text,
                TextColor = item.TextColor,
                WorkAreaPosition = item.WorkAreaPosition,
                BackgroundImageHAlignMode = item.BackgroundImageHAlignMode,
                BackgroundImageStyleMode = item.BackgroundImageStyleMode,
                BackgroundImageVAlignMode = item.BackgroundImageVAlignMode,
                BackgroundMedia = item.BackgroundMedia,
                Grid = item.Grid,
                PageMedia = item.PageMedia,
                SettingsRequest = item.SettingsRequest,
                Tag = item.Tag,
            };
            return result;
        }
        
        private void OnApScriptContentUpdated(object sender, ApScriptContentUpdatedEventArgs e)
        {
            // This is a direct cast, so a sender of another type throws. A null sender passes the
            // check below and is ignored.
            var apTabImpl = (ApBaseImpl<ApTabData>)sender;
            if (apTabImpl?.Data != null)
            {
                for (int j = 0; j < Data.Items.Count; j++)
                {
                    ApTabData item = Data.Items[j];
                    // Items are matched by ID and only the first match is replaced. With no match,
                    // nothing is published.
                    if (item.ID == apTabImpl.Data.ID)
                    {
                        Data.Items[j] = CreateApContentTabItem(apTabImpl.Data);
                        SetPropertyValueInternal(ApContent.PropertySettings, JsonHelper.Serialize(Data));
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// This and the setters below change one field of Data, then serialize the whole Data into
        /// the settings property.
        /// </summary>
        private void SetShowTabData(bool showTab)
        {
            Data.ShowTab = showTab;
            SetPropertyValueInternal(ApContent.PropertySettings, JsonHelper.Serialize(Data));
        }

        private void SetPageNumber(int pageNumber)
        {
            Data.PageNumber = pageNumber;
            SetPropertyValueInternal(ApContent.PropertySettings, JsonHelper.Serialize(Data));
        }
        
        private void SetPageId(string pageId)
        {
            Data.PageId = pageId;
            SetPropertyValueInternal(ApContent.PropertySettings, JsonHelper.Serialize(Data));
        }        
        
        /// <summary>
        /// The html carries only the request path and the page number, not the full settings.
        /// </summary>
        private string GetHtmlString()
        {
            ApContentData apContentData = new ApContentData()
            {
                SettingsRequest = Data.SettingsRequest,
                PageNumber =Data.PageNumber
            };
            return JsonHelper.Serialize(apContentData);
        }

        private void SetBackgroundData(ProPhotoGradient backgroundData)
        {
            Data.SetBackground(backgroundData);
            SetPropertyValueInternal(ApContent.PropertySettings, JsonHelper.Serialize(Data));
        }
        
        private void SetBackgroundImageData(IMediaLibraryImageItemInternal value)
        {
            // The media item is wrapped in a new ApMedia each time the image changes.
            Data.BackgroundMedia = new ApMedia(value);
            SetPropertyValueInternal(ApContent.PropertySettings, JsonHelper.Serialize(Data));
        }
        
        private void SetBackgroundImageHAlignData(ApHorizontalAlignmentMode mode)
        {
            Data.BackgroundImageHAlignMode = mode;
            SetPropertyValueInternal(ApContent.PropertySettings, JsonHelper.Serialize(Data));
        }
        
        private void SetBackgroundImageVAlignData(ApVerticalAlignmentMode mode)
        {
            Data.BackgroundImageVAlignMode = mode;
            SetPropertyValueInternal(ApContent.PropertySettings, JsonHelper.Serialize(Data));
        }
        
        private void SetBackgroundImageStyleData(ApArrangementMode mode)
        {
            Data.BackgroundImageStyleMode = mode;
            SetPropertyValueInternal(ApContent.PropertySettings, JsonHelper.Serialize(Data));
        }
        
        /// <summary>
        /// Holds the ApTabImpl children in items order, matching the order of Data.Items.
        /// </summary>
        private readonly List<ApTabImpl> m_pageList;
    }
}
