using System;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.LayoutImExPort
{
  /// <summary>
  /// An exported layout: its grid, its item families and its background items.
  /// </summary>
  [Serializable]
  [XmlType("Layout")]
  public class IeLayout : IIeItem
  {
    public IeLayout()
      : this(null)
    {
    }

    public IeLayout(IIeItem parent)
    {
      Parent = parent;
      Name = string.Empty;
      LayoutItemTypes = new IeLayoutItemTypes(this);
      BackgroundItems = new IeBackgroundItems { Parent = this };
    }

    [XmlIgnore]
    public IIeItem Parent { get; set; }

    [XmlAttribute]
    public string Name { get; set; }

    [XmlAttribute]
    public Guid Id { get; set; }

    [XmlAttribute]
    public int Dimensions { get; set; }

    [XmlAttribute]
    public bool UseCustomGridCellSize { get; set; }

    [XmlAttribute]
    public double GridCellSizeX { get; set; }

    [XmlAttribute]
    public double GridCellSizeY { get; set; }

    [XmlArray("LayoutItemTypes")]
    public IeLayoutItemTypes LayoutItemTypes { get; }

    [XmlArray("BackgroundItems")]
    public IeBackgroundItems BackgroundItems { get; }

    public void AddBackgroundItem(IeBackgroundItem backgroundItem)
    {
      BackgroundItems.Add(backgroundItem);
    }

    public void Dispose()
    {
      LayoutItemTypes.Dispose();
      BackgroundItems.Dispose();
      Parent = null;
    }

    public void OnDeserialized(IIeItem parent)
    {
      Parent = parent;
      LayoutItemTypes.OnDeserialized(this);
      BackgroundItems.Parent = this;
      foreach (IeBackgroundItem backgroundItem in BackgroundItems)
        backgroundItem.OnDeserialized(BackgroundItems);
    }

    /// <summary>
    /// Copies the layout's own values, without item families and background items.
    /// </summary>
    public IIeItem ShallowCopy(IIeItem parent)
    {
      return new IeLayout(parent)
      {
        Name = Name,
        Id = Id,
        Dimensions = Dimensions,
        UseCustomGridCellSize = UseCustomGridCellSize,
        GridCellSizeX = GridCellSizeX,
        GridCellSizeY = GridCellSizeY
      };
    }
  }
}
