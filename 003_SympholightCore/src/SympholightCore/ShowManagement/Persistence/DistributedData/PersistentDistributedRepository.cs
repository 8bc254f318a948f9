using Torverex.DistributedData;
using System;
using System.Collections.Generic;

namespace SympholightCore.ShowManagement.Persistence.DistributedData
{
  /// <summary>
  /// Object for storing one distributed data object.
  /// </summary>
  [Serializable]
  public sealed class PersistentDistributedObject
  {
    /// <summary>
    /// Identifier of the contained object.
    /// </summary>
    [System.Xml.Serialization.XmlAttribute]
    public string Identifier;

    /// <summary>
    /// Type name of the contained object.
    /// </summary>
    [System.Xml.Serialization.XmlAttribute]
    public string Type;

    /// <summary>
    /// Properties of the contained object.
    /// </summary>
    [System.Xml.Serialization.XmlAttribute]
    public string Properties;
  }

  /// <summary>
  /// Object for storing one distributed data repository object.
  /// </summary>
  [Serializable]
  public sealed class PersistentDistributedRepository
  {
    /// <summary>
    /// Name of the repository.
    /// </summary>
    [System.Xml.Serialization.XmlAttribute]
    public string Name;

    /// <summary>
    /// Version of the repository.
    /// </summary>
    [System.Xml.Serialization.XmlAttribute]
    public int Version;

    /// <summary>
    /// Contained objects in the repository.
    /// </summary>
    [System.Xml.Serialization.XmlArrayItem("Object")]
    [System.Xml.Serialization.XmlArray]
    public List<PersistentDistributedObject> Objects;
  }
}
