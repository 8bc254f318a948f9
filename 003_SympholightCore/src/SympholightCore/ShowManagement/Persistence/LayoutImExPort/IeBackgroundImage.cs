/*
 * Describes one background image of a layout for XML import and export. The image payload is a
 * string element, and the name, id, position, size and rotation come from the base item as
 * attributes. XmlSerializer calls the parameterless constructor, which leaves Parent null, the
 * name empty and the id an empty Guid.
 */
using System;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.LayoutImExPort
{
  [Serializable]
  [XmlType("BackgroundImage")]
  public class IeBackgroundImage : IeBackgroundItem
  {
    #region Fields

    [XmlElement]
    public string ImageData;

    #endregion Fields

    #region Constructors

    public IeBackgroundImage()
      : this(null, string.Empty, Guid.Empty)
    {
    }

    public IeBackgroundImage(IIeItem parent, string name, Guid id,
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
    /// The copy takes the given parent instead of this item's, and carries ImageData and Comment
    /// along with the geometry.
    /// </summary>
    public override IIeItem ShallowCopy(IIeItem parent)
    {
      return new IeBackgroundImage(parent, Name, Id, PosX, PosY, PosZ, Width, Height, RotZ, RotY, RotX)
      {
        ImageData = ImageData,
        Comment = Comment,
      };
    }

    #endregion Overridables
  }
}
