using System;

namespace Sympholight.ContentTab.Scenes.SceneEditorControl.Model
{
    /// <summary>
    /// Converts a channel value of the scene editor to the text shown for it, as a raw value or as a
    /// percentage of the channel's range, and text typed by the user back to a value of the
    /// channel's type (see <see cref="HexValueConverter"/>).
    /// </summary>
    internal interface ChannelValueConverter
    {
        /// <summary>
        /// The highest raw value, shown as 100 %.
        /// </summary>
        byte Maximum { get; }

        /// <summary>
        /// The text shown for <paramref name="value"/>.
        /// </summary>
        string Convert(object value, bool usePercentage);

        /// <summary>
        /// The value of type <paramref name="targetType"/> the text <paramref name="value"/> stands for.
        /// </summary>
        object ConvertBack(string value, bool usePercentage, Type targetType);
    }
}
