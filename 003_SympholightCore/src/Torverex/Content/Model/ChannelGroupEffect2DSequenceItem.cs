using Torverex.Scripting.Compatibility;

namespace Torverex.Content.Model
{
    /// <summary>
    /// The sequence items playing a 2D effect on a channel group: where the effect's frame lies
    /// on the layout.
    /// </summary>
    public static class ChannelGroupEffect2DSequenceItem
    {
        public static readonly ValueTypePropertyDescriptor<Vector2D> PropertyPosition = new ValueTypePropertyDescriptor<Vector2D>("Position", "Position", Vector2DProperty.Type, default(Vector2D), ContentObjectPropertyAccess.InspectableForReadingAndWriting, "The centre of the effect's frame.");

        public static readonly ValueTypePropertyDescriptor<Vector2D> PropertySize = new ValueTypePropertyDescriptor<Vector2D>("Size", "Size", Vector2DProperty.Type, default(Vector2D), ContentObjectPropertyAccess.InspectableForReadingAndWriting, "The size of the effect's frame.");

        public static readonly ValueTypePropertyDescriptor<double> PropertyAngle = new ValueTypePropertyDescriptor<double>("Angle", "Angle", AngleProperty.Type, 0.0, ContentObjectPropertyAccess.InspectableForReadingAndWriting, "The rotation of the effect's frame.");

        public static readonly ContentClass Class = new ContentClass("ChannelGroupEffect2DSequenceItem", "2D Effect Item", "A sequence item playing a 2D effect on a channel group.", ChannelGroupEffectSequenceItem.Class,
            new ContentObjectPropertyDescriptor[] { PropertyPosition, PropertySize, PropertyAngle }, null);
    }
}
