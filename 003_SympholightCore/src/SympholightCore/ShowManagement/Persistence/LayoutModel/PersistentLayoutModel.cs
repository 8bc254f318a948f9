/*
 * Root of the saved layout data. The layouts are written as Layout elements inside a Layouts
 * array. The RGB and RGBW device sets and the RGBW migration records are not serialized; they
 * exist only in memory and are filled by RgbwIntegrationUpdater during a version update.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.OldRenderEngine;
using Torverex.OldRenderEngine.Rendering.Faders;

namespace SympholightCore.ShowManagement.Persistence.LayoutModel
{
  [Serializable]
  public sealed class PersistentLayoutModel : PersistentModel
  {
    #region Fields
    
    [XmlArray, XmlArrayItem("Layout")]
    public List<PersistentLayout> Layouts;
    
    [XmlIgnore]
    public RgbwGroupTransferInfo[] RgbwMigrationInfo;
    
    [XmlIgnore]
    public HashSet<Guid> RgbItems;
    
    [XmlIgnore]
    public HashSet<Guid> RgbwItems;
    
    #endregion

    public PersistentLayoutModel()
    {
    }

    public override string ModelDescription
    {
      get
      {
        return "Layout model";
      }
    }

  }
}
