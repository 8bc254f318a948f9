using System;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.LayoutImExPort
{
  /// <summary>
  /// The format version of a layout export file, read before the file itself.
  /// </summary>
  [Serializable]
  [XmlRoot("LayoutExport")]
  public class IeDataVersion
  {
    [XmlAttribute]
    public int ModelVersionNo { get; set; }
  }
}
