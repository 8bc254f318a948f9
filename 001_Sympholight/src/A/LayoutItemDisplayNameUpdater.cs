/*
 * Walks a timeline layout tree, going from items to tracks and back, and copies a display name
 * onto each item's content from the first nested content object whose class is in a fixed list.
 * UpdateItem recurses into its child tracks and UpdateTrack recurses into their items, so every
 * item reachable from the starting item is updated. Children are cast directly, so an item's
 * children must be tracks and a track's children must be items.
 */
using System.Collections.Generic;
using Torverex.Content.Model;
using Torverex.Content.Model.ColorEffects.Effects;
using Torverex.Content.Model.Scenes;
using Sympholight.Timeline.Control.Model;

namespace A;

internal static class LayoutItemDisplayNameUpdater
{
    private static readonly List<ContentClass> displayNameSourceClasses = new()
    {
        ContentSceneTypes.ColorClass,
        ContentSceneTypes.IntensityClass,
        ContentSceneTypes.RgbwClass,
        MediaVideoEffect.Class,
        MediaImageEffect.Class
    };

    public static void UpdateItem(TimelineLayoutItem item){
        if (item.Content != null) {
			var designTimeContentObject = FindDisplayNameSource(item.Content);
			if (designTimeContentObject != null)
				item.Content.SetPropertyValue(BaseContentClass.PropertyDisplayName, designTimeContentObject.GetPropertyValue(BaseContentClass.PropertyDisplayName));
		}
		foreach (TimelineLayoutObject child in item.Children)
		{
			UpdateTrack((TimelineLayoutTrack)child);
		}
	}

	private static void UpdateTrack(TimelineLayoutTrack track)
	{
		foreach (TimelineLayoutObject child in track.Children)
		{
			UpdateItem((TimelineLayoutItem)child);
		}
	}

	/// <summary>
	/// Depth-first search that returns content itself if its class is listed. Otherwise it returns
	/// the first match among its content-valued properties, in property order. Reaching a property
	/// whose class is a kind of LayeredEffect ends the whole search with null, even if later
	/// properties would match.
	/// </summary>
	private static DesignTimeContentObject FindDisplayNameSource(DesignTimeContentObject content)
	{
		if (displayNameSourceClasses.Contains(content.Type.ContentClass))
			return content;
		foreach (DesignTimeProperty property in content.Properties)
		{
			var designTimeContentObject = property.Value as DesignTimeContentObject;
			if (designTimeContentObject != null)
			{
				if (designTimeContentObject.Type.ContentClass.IsKindOf(LayeredEffect.Class))
					return null;
				var designTimeContentObject2 = FindDisplayNameSource(designTimeContentObject);
				if (designTimeContentObject2 != null)
					return designTimeContentObject2;
			}
		}
		return null;
	}
}
