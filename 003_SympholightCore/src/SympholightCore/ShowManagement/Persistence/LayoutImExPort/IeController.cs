/*
 * Describes a controller device for XML import and export, with its device type, name and id as
 * attributes and its buses as a nested Buses array. Both constructors end up creating the bus
 * collection with this controller as its parent. The parameterless one, used by XmlSerializer,
 * names the controller "Invalid".
 */
using System;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.LayoutImExPort
{
  [Serializable]
  [XmlType("Controller")]
  public class IeController : IIeItem
  {
    #region Constructors

    public IeController()
      : this(null, "Invalid", Guid.Empty, string.Empty)
    {
    }

    public IeController(IIeItem parent, string name, Guid id, string deviceType)
    {
      Parent = parent;
      Name = name;
      Id = id;
      DeviceType = deviceType;
      Buses = new IeControllerBuses(this);
    }

    #endregion Constructors

    #region Methods

    public void Dispose()
    {
      Parent = null;
      Buses?.Dispose();
    }

    #endregion Methods

    #region Properties
    
    [XmlIgnore]
    public IIeItem Parent { get; set; }

    [XmlAttribute]
    public string DeviceType { get; set; }

    [XmlAttribute]
    public string Name { get; set; }

    [XmlAttribute]
    public Guid Id { get; set; }

    [XmlArray("Buses")]
    public IeControllerBuses Buses { get; }

    #endregion Properties

    #region Overridables

    public virtual void OnDeserialized(IIeItem parent)
    {
      Parent = parent;
    }

    /// <summary>
    /// The copy gets a fresh, empty bus list; buses are not copied.
    /// </summary>
    public virtual IIeItem ShallowCopy(IIeItem parent)
    {
      return new IeController(parent, Name, Id, DeviceType);
    }

    #endregion Overridables
  }
}
