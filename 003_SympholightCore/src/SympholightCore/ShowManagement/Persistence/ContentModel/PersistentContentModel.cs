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
  }
}
