using Torverex.Base;
using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using System;
using System.Collections.Generic;

namespace SympholightCore.ShowManagement.Persistence.CooperationModel
{
  /// <summary>
  /// Object for storing a cooperation model for persistent storage.
  /// </summary>
  [Serializable]
  public sealed class PersistentCooperationModel : PersistentModel
  {
    /// <summary>
    /// Devices contained in this cooperation model.
    /// </summary>
    [System.Xml.Serialization.XmlArray]
    [System.Xml.Serialization.XmlArrayItem("Device")]
    public List<PersistentCooperationDevice> Devices;

    /// <inheritdoc/>
    public override string ModelDescription => "Cooperation Model";
  }

  /// <summary>
  /// Object for storing a cooperation device for persistent storage.
  /// </summary>
  [Serializable]
  public sealed class PersistentCooperationDevice
  {
    /// <summary>
    /// Hardware identifier of this device.
    /// </summary>
    [System.Xml.Serialization.XmlAttribute]
    public System.Guid HardwareId;

    /// <summary>
    /// Unique identifier of this device.
    /// </summary>
    [System.Xml.Serialization.XmlAttribute]
    public System.Guid Guid;

    /// <summary>
    /// Name of this device.
    /// </summary>
    [System.Xml.Serialization.XmlAttribute]
    public string Name;

    /// <summary>
    /// Affinities of this device.
    /// </summary>
    [System.Xml.Serialization.XmlArray]
    [System.Xml.Serialization.XmlArrayItem("Affinity")]
    public List<PersistentCooperationAffinity> Affinities;
  }

  /// <summary>
  /// Object for storing one device cooperation affinity.
  /// </summary>
  [Serializable]
  [System.Xml.Serialization.XmlInclude(typeof(PersistentFeatureAffinity))]
  [System.Xml.Serialization.XmlInclude(typeof(PersistentDeviceAffinity))]
  public abstract class PersistentCooperationAffinity
  {
    /// <summary>
    /// Priority of this affinity.
    /// </summary>
    [System.Xml.Serialization.XmlAttribute]
    public uint Priority;

    /// <summary>
    /// Identifier of this affinity.
    /// </summary>
    [System.Xml.Serialization.XmlAttribute]
    public string Identifier;
  }

  /// <summary>
  /// Object for storing one device feature cooperation affinity.
  /// </summary>
  [Serializable]
  public sealed class PersistentFeatureAffinity : PersistentCooperationAffinity
  { }

  /// <summary>
  /// Object for storing one device device cooperation affinity.
  /// </summary>
  [Serializable]
  public sealed class PersistentDeviceAffinity : PersistentCooperationAffinity
  { }
}
