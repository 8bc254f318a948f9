/*
 * Describes one bus of a controller for XML import and export. Only Id is written, and XmlInclude
 * lets the DMX universe bus subtype appear where a bus is expected.
 */
using System;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.LayoutImExPort
{
  [Serializable]
  [XmlType("Bus")]
  [XmlInclude(typeof(IeDmxUniverseCtrlBus))]
  public class IeControllerBus : IIeItem
  {
    #region Constructors

    public IeControllerBus()
      : this(null, string.Empty, Guid.Empty)
    {
    }

    public IeControllerBus(IIeItem parent, string name, Guid id)
    {
      Parent = parent;
      Name = name;
      Id = id;
    }

    #endregion

    #region Methods

    public void Dispose()
    {
      Parent = null;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Set only by the constructor and not serialized, so a loaded bus gets the empty name from the
    /// parameterless constructor.
    /// </summary>
    [XmlIgnore]
    public string Name
    {
      get;
    }

    [XmlIgnore]
    public IIeItem Parent { get; set; }

    [XmlAttribute]
    public Guid Id { get; set; }
    #endregion

    #region Overridables

    public virtual void OnDeserialized(IIeItem parent)
    {
      Parent = parent;
    }

    public virtual IIeItem ShallowCopy(IIeItem parent)
    {
      return new IeControllerBus(parent, Name, Id);
    }

    #endregion
  }
}
