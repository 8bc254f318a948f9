using Torverex.Scripting.Compatibility;

namespace Torverex.Content.Model
{
    /// <summary>
    /// The sequence items playing a 3D effect on a channel group: where the effect's frame lies
    /// in the layout and how it is turned.
    /// </summary>
    public static class ChannelGroupEffect3DSequenceItem
    {
        public static readonly ValueTypePropertyDescriptor<Vector3D> PropertyPosition = new ValueTypePropertyDescriptor<Vector3D>("Position", "Position", Vector3DProperty.Type, default(Vector3D), ContentObjectPropertyAccess.InspectableForReadingAndWriting, "The centre of the effect's frame.");

        public static readonly ValueTypePropertyDescriptor<Vector3D> PropertySize = new ValueTypePropertyDescriptor<Vector3D>("Size", "Size", Vector3DProperty.Type, default(Vector3D), ContentObjectPropertyAccess.InspectableForReadingAndWriting, "The size of the effect's frame.");

        public static readonly ValueTypePropertyDescriptor<double> PropertyPan = new ValueTypePropertyDescriptor<double>("Pan", "Pan", AngleProperty.Type, 0.0, ContentObjectPropertyAccess.InspectableForReadingAndWriting, "The turn of the effect's frame about the vertical axis.");

        public static readonly ValueTypePropertyDescriptor<double> PropertyTilt = new ValueTypePropertyDescriptor<double>("Tilt", "Tilt", AngleProperty.Type, 0.0, ContentObjectPropertyAccess.InspectableForReadingAndWriting, "The tilt of the effect's frame.");

        public static readonly ValueTypePropertyDescriptor<double> PropertyRoll = new ValueTypePropertyDescriptor<double>("Roll", "Roll", AngleProperty.Type, 0.0, ContentObjectPropertyAccess.InspectableForReadingAndWriting, "The roll of the effect's frame.");

        public static readonly ContentClass Class = new ContentClass("ChannelGroupEffect3DSequenceItem", "3D Effect Item", "A sequence item playing a 3D effect on a channel group.", ChannelGroupEffectSequenceItem.Class,
            new ContentObjectPropertyDescriptor[] { PropertyPosition, PropertySize, PropertyPan, PropertyTilt, PropertyRoll }, null);
    }
}
