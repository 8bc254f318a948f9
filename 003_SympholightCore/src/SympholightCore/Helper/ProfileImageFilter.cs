/*
 * Gathers the media library items that elements of a design-time content refer to, for use as a
 * profile's set of used images. CollectUsedImages passes one shared HashSet through seven
 * class-specific passes. Each pass asks the content for all elements of one class, reads one or
 * two image properties from each element and adds the non-null values. Because the set drops
 * repeats, an image used by both a slider and a button appears once in the returned list.
 */
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.Model;
using Torverex.Content.Model.ColorEffects.Effects;
using Torverex.Contracts.Internal.Content;
using System.Collections.Generic;


using Torverex.Contracts.Content;
using Torverex.Content.ActionPad.Controls.Media;
using Torverex.Content.Model.Text;

namespace SympholightCore.Helper
{
    internal class ProfileImageFilter
    {
        /// <summary>
        /// Content that every pass queries. The passes only read it, so the result reflects the
        /// elements present when CollectUsedImages is called.
        /// </summary>
        private readonly DesignTimeContent m_Content;

        public ProfileImageFilter(DesignTimeContent content)
        {
            m_Content = content;
        }


        /// <summary>
        /// Returns a fresh list on each call. The passes only add to the set, so their order does
        /// not change which items come back. The list order follows the set's enumeration, not the
        /// call order. With no matching elements the result is an empty list, not null.
        /// </summary>
        public List<IMediaLibraryImageItemInternal> CollectUsedImages()
        {
            HashSet<IMediaLibraryImageItemInternal> usedImages = new HashSet<IMediaLibraryImageItemInternal>();
            FilterVideoItems(usedImages);
            FilterMediaImages(usedImages);
            FilterTabImages(usedImages);
            FilterButtonImages(usedImages);
            FilterToggleButtonImages(usedImages);
            FilterImages(usedImages);
            FilterSliderImages(usedImages);

            return new List<IMediaLibraryImageItemInternal>(usedImages);
        }

        private void FilterSliderImages(HashSet<IMediaLibraryImageItemInternal> hashSet)
        {
            var elements = m_Content.GetElementsByClass(ApSlider.Class);
            foreach (var element in elements)
            {
                // Background and thumb are read separately; either may be unset and is then
                // skipped without affecting the other.
                IMediaLibraryImageItemInternal logo = element.GetPropertyValue(ApSlider.PropertyBackground);

                // HashSet accepts null, so this check is what keeps null out of the returned list;
                // every pass repeats it for each property.
                if (logo != null)
                {
                    hashSet.Add(logo);
                }
                logo = element.GetPropertyValue(ApSlider.PropertyThumbImage);

                if (logo != null)
                {
                    hashSet.Add(logo);
                }
            }
        }

        private void FilterImages(HashSet<IMediaLibraryImageItemInternal> hashSet)
        {
            var elements = m_Content.GetElementsByClass(ApImage.Class);
            foreach (var element in elements)
            {
                IMediaLibraryImageItemInternal logo = element.GetPropertyValue(ApImage.PropertyPath);

                if (logo != null)
                {
                    hashSet.Add(logo);
                }
            }
        }

        private void FilterButtonImages(HashSet<IMediaLibraryImageItemInternal> hashSet)
        {
            var elements = m_Content.GetElementsByClass(ApButton.Class);
            foreach (var element in elements)
            {
                // Buttons get their images from the shared background-image properties rather than
                // button-specific ones, so toggle buttons read this same active/inactive pair.
                IMediaLibraryImageItemInternal upLogo = element.GetPropertyValue(ApBackgroundImage.PropertyActiveBackgroundImage);

                if (upLogo != null)
                {
                    hashSet.Add(upLogo);
                }
                IMediaLibraryImageItemInternal downLogo = element.GetPropertyValue(ApBackgroundImage.PropertyInactiveBackgroundImage);

                if (downLogo != null)
                {
                    hashSet.Add(downLogo);
                }
            }
        }
        private void FilterTabImages(HashSet<IMediaLibraryImageItemInternal> hashSet)
        {
            var elements = m_Content.GetElementsByClass(ApTab.Class);
            foreach (var element in elements)
            {
                IMediaLibraryImageItemInternal backgroundImage = element.GetPropertyValue(ApTab.PropertyBackgroundImage);
                if (backgroundImage != null)
                {
                    hashSet.Add(backgroundImage);
                }
                IMediaLibraryImageItemInternal pageIcon = element.GetPropertyValue(ApTab.PropertyPageIcon);

                if (pageIcon != null)
                {
                    hashSet.Add(pageIcon);
                }
            }
        }

        private void FilterMediaImages(HashSet<IMediaLibraryImageItemInternal> hashSet)
        {
            var elements = m_Content.GetElementsByClass(MediaImageEffect.Class);
            foreach (var element in elements)
            {
                IMediaLibraryImageItemInternal image = element.GetPropertyValue(MediaImageEffect.PropertyImage);

                if (image != null)
                {
                    hashSet.Add(image);
                }
            }
        }

        private void FilterVideoItems(HashSet<IMediaLibraryImageItemInternal> hashSet)
        {
            var elements = m_Content.GetElementsByClass(MediaVideoEffect.Class);
            foreach (var element in elements)
            {
                    // Video items go into the image set through a cast to the image item
                    // interface, so the result mixes videos and images under one type.
                    IMediaLibraryVideoItemInternal mediaVideo = element.GetPropertyValue(MediaVideoEffect.PropertyVideo);
                    if (mediaVideo != null)
                    {
                        hashSet.Add((IMediaLibraryImageItemInternal)mediaVideo);
                    }
            }
        }
        private void FilterToggleButtonImages(HashSet<IMediaLibraryImageItemInternal> hashSet)
        {
            var elements = m_Content.GetElementsByClass(ApToggleButton.Class);
            foreach (var element in elements)
            {
                // Same active/inactive pair as for plain buttons; an item used by both kinds of
                // button is stored once.
                IMediaLibraryImageItemInternal upLogo = element.GetPropertyValue(ApBackgroundImage.PropertyActiveBackgroundImage);

                if (upLogo != null)
                {
                    hashSet.Add(upLogo);
                }
                IMediaLibraryImageItemInternal downLogo = element.GetPropertyValue(ApBackgroundImage.PropertyInactiveBackgroundImage);

                if (downLogo != null)
                {
                    hashSet.Add(downLogo);
                }
            }
        }
    }
}
