/*
 * Gathers the distinct media items that a design-time content container's controls and colour
 * effects point to. GetImages creates one HashSet and passes it through seven private passes. Each
 * pass asks the container for the objects of one class, reads one or two item-valued properties
 * from every object and adds the values that are not null. Because everything lands in one set, an
 * item referenced by several objects or properties is returned once, and the order of the passes
 * does not change the contents. The only state is the container given to the constructor, which
 * every call queries afresh.
 */
using System.Collections.Generic;
using Torverex.Contracts.Internal.Content;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.Model;
using Torverex.Content.Model.ColorEffects.Effects;

using System.Collections.ObjectModel;

namespace A
{
    /// <summary>
    /// ContentImageCollector является вспомогательным классом для <see cref="DesignTimeContent"/> - класса-контейнера для DesignTimeContentObject.
    /// Позволяет собрать изображения, используемые в <see cref="DesignTimeContent"/>.
    /// </summary>
    internal class ContentImageCollector
    {
        /// <summary>
        /// The container is stored as given with no null check here, so a null container only fails
        /// once GetImages calls a method on it.
        /// </summary>
        private readonly DesignTimeContent _designTimeContent;

        /// <param name="designTimeContent">Контейнер контента для проекта.</param>
        public ContentImageCollector(DesignTimeContent designTimeContent)
        {
            _designTimeContent = designTimeContent;
        }

        /// <summary>
        /// Получение всех изображений в контенте.
        /// </summary>
        /// <returns>Коллекция <see cref="IMediaLibraryImageItemInternal"/> с изображениями,
        /// используемыми в контенте.</returns>
        public List<IMediaLibraryImageItemInternal> GetImages()
        {
            // A set rather than a list so that, for example, one image used as background by both
            // a button and a toggle button is kept once; a repeated Add just returns false. What
            // counts as the same item follows the item type's Equals and GetHashCode.
            var fs = new HashSet<IMediaLibraryImageItemInternal>();
            // The passes only add to the set, so their order can be changed freely; videos from
            // video effects join the same set as the images.
            AddVideoEffectVideos(fs);
            AddImageEffectImages(fs);
            AddTabImages(fs);
            AddButtonImages(fs);
            AddToggleButtonImages(fs);
            AddImageControlImages(fs);
            AddSliderImages(fs);

            // The set is copied into a new list. Content with no matching objects, or with every
            // property unset, yields an empty list, not null. The list order follows the set's
            // enumeration, not the order of the passes.
            return new List<IMediaLibraryImageItemInternal>(fs);
        }

        /// <summary>
        /// Получение всех изображений в объектах-слайдерах в контенте. Используются фон и изображение ручки.
        /// </summary>
        /// <param name="images">Результат выполнения функции добавляется в этот список.</param>
        private void AddSliderImages(HashSet<IMediaLibraryImageItemInternal> images)
        {
            // Same pattern in every pass: fetch all objects of one class, then probe fixed
            // properties on each of them.
            ReadOnlyCollection<DesignTimeContentObject> designTimeContentObjects =
                _designTimeContent.GetElementsByClass(ApSlider.Class);

            for (int i = 0; i < designTimeContentObjects.Count; ++i)
            {
                DesignTimeContentObject designTimeContentObject = designTimeContentObjects[i];

                // A null value means the property is unset and is skipped. A slider therefore adds
                // zero, one or two items; for example, a background with no thumb image adds one.
                IMediaLibraryImageItemInternal contentImageItem =
                    designTimeContentObject
                        .GetPropertyValue(ApSlider.PropertyBackground);
                if (contentImageItem != null)
                    images.Add(contentImageItem);

                contentImageItem =
                    designTimeContentObject
                        .GetPropertyValue(ApSlider.PropertyThumbImage);
                if (contentImageItem != null)
                    images.Add(contentImageItem);
            }
        }

        /// <summary>
        /// Получение изображений в объектах-изображениях в контенте.
        /// </summary>
        /// <param name="images">Результат выполнения функции добавляется в этот список.</param>
        private void AddImageControlImages(HashSet<IMediaLibraryImageItemInternal> images)
        {
            ReadOnlyCollection<DesignTimeContentObject> designTimeContentObjects =
                _designTimeContent.GetElementsByClass(ApImage.Class);

            for (int i = 0; i < designTimeContentObjects.Count; ++i)
            {
                DesignTimeContentObject designTimeContentObject = designTimeContentObjects[i];

                // Image controls carry a single item, in their path property.
                IMediaLibraryImageItemInternal contentImageItem =
                    designTimeContentObject.GetPropertyValue(ApImage.PropertyPath);
                if (contentImageItem != null)
                    images.Add(contentImageItem);
            }
        }

        /// <summary>
        /// Получение изображений в объектах-кнопках в контенте.
        /// </summary>
        /// <param name="images">Результат выполнения функции добавляется в этот список.</param>
        private void AddButtonImages(HashSet<IMediaLibraryImageItemInternal> images)
        {
            ReadOnlyCollection<DesignTimeContentObject> designTimeContentObjects =
                _designTimeContent.GetElementsByClass(ApButton.Class);

            for (int i = 0; i < designTimeContentObjects.Count; ++i)
            {
                DesignTimeContentObject designTimeContentObject = designTimeContentObjects[i];

                // Buttons are read through the shared ApBackgroundImage properties for the active
                // and inactive states, the same pair that AddToggleButtonImages reads.
                IMediaLibraryImageItemInternal contentImageItem =
                    designTimeContentObject.GetPropertyValue(ApBackgroundImage.PropertyActiveBackgroundImage);
                if (contentImageItem != null)
                    images.Add(contentImageItem);

                contentImageItem =
                    designTimeContentObject.GetPropertyValue(ApBackgroundImage.PropertyInactiveBackgroundImage);
                if (contentImageItem != null)
                    images.Add(contentImageItem);
            }
        }

        /// <summary>
        /// Получение изображений в объектах-вкладках в контенте.
        /// </summary>
        /// <param name="images">Результат выполнения функции добавляется в этот список.</param>
        private void AddTabImages(HashSet<IMediaLibraryImageItemInternal> images)
        {
            ReadOnlyCollection<DesignTimeContentObject> designTimeContentObjects =
                _designTimeContent.GetElementsByClass(ApTab.Class);

            for (int i = 0; i < designTimeContentObjects.Count; ++i)
            {
                DesignTimeContentObject designTimeContentObject = designTimeContentObjects[i];

                IMediaLibraryImageItemInternal contentImageItem =
                    designTimeContentObject.GetPropertyValue(ApTab.PropertyBackgroundImage);
                if (contentImageItem != null)
                    images.Add(contentImageItem);

                // The page icon is read independently of the background, so a tab with only an
                // icon still contributes it.
                contentImageItem = designTimeContentObject.GetPropertyValue(ApTab.PropertyPageIcon);
                if (contentImageItem != null)
                    images.Add(contentImageItem);
            }
        }

        /// <summary>
        /// Получение изображений в фильтрах окрашивания <see cref="MediaImageEffect"/> в контенте.
        /// </summary>
        /// <param name="images">Результат выполнения функции добавляется в этот список.</param>
        private void AddImageEffectImages(HashSet<IMediaLibraryImageItemInternal> images)
        {
            ReadOnlyCollection<DesignTimeContentObject> designTimeContentObjects =
                _designTimeContent.GetElementsByClass(MediaImageEffect.Class);

            for (int i = 0; i < designTimeContentObjects.Count; ++i)
            {
                DesignTimeContentObject designTimeContentObject = designTimeContentObjects[i];

                // Only the image property of each image effect is read.
                IMediaLibraryImageItemInternal contentImageItem =
                    designTimeContentObject.GetPropertyValue(MediaImageEffect.PropertyImage);
                if (contentImageItem != null)
                    images.Add(contentImageItem);
            }
        }

        /// <summary>
        /// Получение видео в фильтрах окрашивания <see cref="MediaVideoEffect"/> в контенте.
        /// </summary>
        /// <param name="images">Результат выполнения функции добавляется в этот список.</param>
        private void AddVideoEffectVideos(HashSet<IMediaLibraryImageItemInternal> images)
        {
            ReadOnlyCollection<DesignTimeContentObject> designTimeContentObjects =
                _designTimeContent.GetElementsByClass(MediaVideoEffect.Class);

            for (int i = 0; i < designTimeContentObjects.Count; ++i)
            {
                DesignTimeContentObject designTimeContentObject = designTimeContentObjects[i];

                // The video property is read as a video item and then cast to the image item
                // interface so it can go into the same set as the images.
                IMediaLibraryVideoItemInternal contentVideoItem =
                    designTimeContentObject.GetPropertyValue(MediaVideoEffect.PropertyVideo);
                if (contentVideoItem != null)
                    images.Add((IMediaLibraryImageItemInternal)contentVideoItem);
            }
        }

        /// <summary>
        /// Получение изображений в кнопках-переключателях в контенте.
        /// </summary>
        /// <param name="images">Результат выполнения функции добавляется в этот список.</param>
        private void AddToggleButtonImages(HashSet<IMediaLibraryImageItemInternal> images)
        {
            ReadOnlyCollection<DesignTimeContentObject> designTimeContentObjects =
                _designTimeContent.GetElementsByClass(ApToggleButton.Class);

            for (int i = 0; i < designTimeContentObjects.Count; ++i)
            {
                DesignTimeContentObject designTimeContentObject = designTimeContentObjects[i];

                // Same active and inactive pair as for buttons; if a toggle button and a button
                // share an image, the set keeps one copy.
                IMediaLibraryImageItemInternal contentImageItem =
                    designTimeContentObject.GetPropertyValue(ApBackgroundImage.PropertyActiveBackgroundImage);
                if (contentImageItem != null)
                    images.Add(contentImageItem);

                contentImageItem =
                    designTimeContentObject.GetPropertyValue(ApBackgroundImage.PropertyInactiveBackgroundImage);
                if (contentImageItem != null)
                    images.Add(contentImageItem);
            }
        }
    }
}
