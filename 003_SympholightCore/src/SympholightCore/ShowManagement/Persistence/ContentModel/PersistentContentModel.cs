using Torverex.Base;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using System;
using System.Collections.Generic;

namespace SympholightCore.ShowManagement.Persistence.ContentModel
{
  /// <summary>
  /// Object for static persistence of a structural content model.
  /// </summary>
  [Serializable]
  public sealed class PersistentContentModel : PersistentModel
  {
    /// <summary>
    /// Saved content objects.
    /// </summary>
    [System.Xml.Serialization.XmlArray]
    [System.Xml.Serialization.XmlArrayItem("Object")]
    public List<PersistentContentObject> ContentObjects;

    /// <inheritdoc/>
    public override string ModelDescription => "Content Model";

    /// <summary>
    /// The content object of that ID, or null.
    /// </summary>
    public PersistentContentObject GetContentObject(Guid id)
    {
      return ContentObjects?.Find(contentObject => contentObject.ID == id);
    }

    /// <summary>
    /// The content objects of that type, in their order in the model.
    /// </summary>
    public List<PersistentContentObject> GetContentObjectsOfType(string type)
    {
      return ContentObjects == null ? new List<PersistentContentObject>() : ContentObjects.FindAll(contentObject => contentObject.Type == type);
    }
  }
}
