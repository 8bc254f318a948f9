using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Torverex.Content.Model;
using Torverex.Contracts.Internal.Content;

namespace SympholightCore.ShowManagement.Persistence
{
    /// <summary>
    /// Finds the media library items the show's content refers to: the media items held by the
    /// properties of the design-time content objects, directly or in a collection.
    /// </summary>
    internal sealed class UsedMediaItemsCollector
    {
        private readonly DesignTimeContent designTimeContent;

        public UsedMediaItemsCollector(DesignTimeContent designTimeContent)
        {
            this.designTimeContent = designTimeContent;
        }

        /// <summary>
        /// Each used item once, in the order of the content objects.
        /// </summary>
        public IList<IMediaLibraryImageItemInternal> GetUsedMediaItems()
        {
            var usedItems = new List<IMediaLibraryImageItemInternal>();
            foreach (var contentObject in designTimeContent.Elements)
            {
                foreach (var property in contentObject.Properties)
                {
                    if (property.Value is IMediaLibraryImageItemInternal item)
                    {
                        usedItems.Add(item);
                    }
                    else if (property.Value is IEnumerable values && !(property.Value is string))
                    {
                        usedItems.AddRange(values.OfType<IMediaLibraryImageItemInternal>());
                    }
                }
            }

            return usedItems.Distinct().ToList();
        }
    }
}
