/*
 * Root of the persisted workflow: tabs, blocks, connections and signal flags, each serialized as a
 * wrapped XML array. It derives from PersistentModel, which supplies the Version that the updaters
 * check and raise.
 */
namespace SympholightCore.ShowManagement.Persistence.WorkflowModel {
  using System;
  using System.Collections.Generic;
  using System.Xml.Serialization;

  using SympholightCore.Workflow.WorkflowModel;



  [Serializable]
  public sealed class PersistentWorkflowModel: PersistentModel {
    

    #region Fields

    [XmlArray]
    [XmlArrayItem("Tab")]
    public List<PersistentWorkflowTab> Tabs;

    /// <summary>
    /// The version updaters pass Blocks, Connections and SignalFlags by ref, which works only
    /// because they are fields.
    /// </summary>
    [XmlArray]
    [XmlArrayItem("Block")]
    public List<PersistentWorkflowBlock> Blocks;

    [XmlArray]
    [XmlArrayItem("Connection")]
    public List<PersistentWorkflowConnection> Connections;

    [XmlArray]
    [XmlArrayItem("SignalFlag")]
    public List<PersistentWorkflowSignalFlag> SignalFlags;

    #endregion Fields




    #region Constructors

    public PersistentWorkflowModel() {
    }

    #endregion Constructors




    #region Data Properties

    /// <summary>
    /// The getter returns a shared Descriptors value instead of a per-instance one; because it is
    /// get-only, XmlSerializer does not write it.
    /// </summary>
    public override String ModelDescription { get { return Descriptors.ModelDescription;  } }

    #endregion Data Properties
  }
}
