/*
 * Describes one text label on a layout background for XML import and export. The text is a child
 * element. Alignment, colours, font name, stretch, style and weight are kept as plain strings in
 * attributes, and FontSize as a double, with no parsing or checking here. Geometry, name, id and
 * Comment come from the base item, and Dispose only clears Parent.
 */
using System;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.LayoutImExPort
{
  [Serializable]
  [XmlType("BackgroundLabel")]
  public class IeBackgroundLabel : IeBackgroundItem
  {
    #region Fields

    [XmlElement]
    public string TextData;

    [XmlAttribute]
    public string HorizontalAlignment;

    [XmlAttribute]
    public string VerticalAlignment;

    [XmlAttribute]
    public string ForegroundColor;

    [XmlAttribute]
    public string BackgroundColor;

    [XmlAttribute]
    public string Font;

    /// <summary>
    /// Stays 0 unless set, since no constructor assigns it.
    /// </summary>
    [XmlAttribute]
    public double FontSize;

    [XmlAttribute]
    public string FontStretch;

    [XmlAttribute]
    public string FontStyle;

    [XmlAttribute]
    public string FontWeight;

    #endregion Fields

    #region Constructors

    public IeBackgroundLabel()
      : this(null, string.Empty, Guid.Empty)
    {
    }

    public IeBackgroundLabel(IIeItem parent, string name, Guid id,
      double posX = 0.0, double posY = 0.0, double posZ = 0.0,
      double width = 100.0, double height = 100.0,
      double rotZ = 0.0, double rotY = 1.0, double rotX = 1.0)
      : base(parent, name, id, posX, posY, posZ, width, height, rotZ, rotY, rotX)
    {
    }

    #endregion Constructors

    #region Methods

    public override void Dispose()
    {
      Parent = null;
    }

    #endregion Methods

    #region Overridables

    public override void OnDeserialized(IIeItem parent)
    {
      base.OnDeserialized(parent);
    }

    /// <summary>
    /// Copies every label field and Comment onto a new label with the given parent; strings are
    /// immutable, so sharing them keeps the copy independent.
    /// </summary>
    public override IIeItem ShallowCopy(IIeItem parent)
    {
      return new IeBackgroundLabel(parent, Name, Id, PosX, PosY, PosZ, Width, Height, RotZ, RotY, RotX)
      {
        TextData = TextData,
        Comment = Comment,
        Font = Font,
        FontStretch = FontStretch,
        FontSize = FontSize,
        FontStyle = FontStyle,
        FontWeight = FontWeight,
        ForegroundColor = ForegroundColor,
        BackgroundColor = BackgroundColor,
        HorizontalAlignment = HorizontalAlignment,
        VerticalAlignment = VerticalAlignment,
      };
    }

    #endregion Overridables
  }
}
