/*
 * Base record for layout background elements in XML import and export. It holds name, id,
 * position, size and rotation as attributes and a free-text Comment element. The XmlInclude
 * attributes let XmlSerializer read and write the label and image subclasses where this base type
 * is declared, tagging each with its type name. Parent is not serialized, so a container must set
 * it again after loading, as IeBackgroundItems.Add does.
 */
using System;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.LayoutImExPort
{
  [Serializable]
  [XmlType("BackgroundItem")]
  [XmlInclude(typeof (IeBackgroundLabel))]
  [XmlInclude(typeof (IeBackgroundImage))]
  [System.Runtime.InteropServices.GuidAttribute("17548585-2F0E-44C4-90B6-405972F85661")]
  public class IeBackgroundItem : IIeItem, IDisposable
  {
    #region Fields

    [XmlElement]
    public string Comment;

    #endregion Fields

    #region Constructors

    public IeBackgroundItem()
      : this(null, string.Empty, Guid.Empty)
    {
    }

    /// <summary>
    /// The defaults give a 100 by 100 item at the origin, with RotZ 0 and RotY and RotX 1.
    /// </summary>
    public IeBackgroundItem(IIeItem parent, string name, Guid id,
      double posX = 0.0, double posY = 0.0, double posZ = 0.0,
      double width = 100.0, double height = 100.0,
      double rotZ = 0.0, double rotY = 1.0, double rotX = 1.0)
    {
      Parent = parent;
      Name = name;
      Id = id;
      PosX = posX;
      PosY = posY;
      PosZ = posZ;
      Width = width;
      Height = height;
      RotZ = rotZ;
      RotY = rotY;
      RotX = rotX;
    }

    #endregion Constructors

    #region Methods

    public virtual void Dispose()
    {
      Parent = null;
    }

    #endregion Methods

    #region Properties

    [XmlIgnore]
    public IIeItem Parent { get; set; }

    [XmlAttribute]
    public Guid Id { get; set; }

    [XmlAttribute]
    public string Name { get; set; }

    [XmlAttribute]
    public double PosX { get; set; }

    [XmlAttribute]
    public double PosY { get; set; }

    [XmlAttribute]
    public double PosZ { get; set; }

    [XmlAttribute]
    public double Width { get; set; }

    [XmlAttribute]
    public double Height { get; set; }

    [XmlAttribute]
    public double RotZ { get; set; }

    [XmlAttribute]
    public double RotY { get; set; }

    [XmlAttribute]
    public double RotX { get; set; }

    #endregion Properties

    #region Virtuals

    public virtual void OnDeserialized(IIeItem parent)
    {
    }

    /// <summary>
    /// Only the name, id and geometry are passed on, so Comment stays null on the copy.
    /// </summary>
    public virtual IIeItem ShallowCopy(IIeItem parent)
    {
      return new IeBackgroundItem(parent, Name, Id, PosX, PosY, PosZ, Width, Height, RotZ, RotY, RotX);
    }

    #endregion Virtuals
  }
}
