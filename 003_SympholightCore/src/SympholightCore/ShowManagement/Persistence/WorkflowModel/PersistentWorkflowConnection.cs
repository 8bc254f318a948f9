/*
 * Stores one link between two blocks as XML attributes: each end is a block Id and a port
 * identifier, with an optional signal flag and a color string. Blocks are referenced by Id, so the
 * referenced blocks live in the model's Blocks list. The copy constructor copies every field, and
 * the interface members forward to the same fields.
 */
namespace SympholightCore.ShowManagement.Persistence.WorkflowModel {
  using System;
  using System.Xml.Serialization;

  using SympholightCore.Workflow.Persistence;



  [Serializable]
  public sealed class PersistentWorkflowConnection : IPersistentWorkflowConnection {

    #region Fields

    [XmlAttribute]
    public Guid InBlockId;

    [XmlAttribute]
    public String InPortIdentifier;

    [XmlAttribute]
    public Guid OutBlockId;

    [XmlAttribute]
    public String OutPortIdentifier;

    [XmlAttribute]
    public Guid SignalFlagId;

    /// <summary>
    /// This follows XmlSerializer's "Specified" convention. When the flag is false, SignalFlagId is
    /// not written, and on reading it is set to true only if the attribute is present. It therefore
    /// separates "no flag" from a stored Guid.
    /// </summary>
    [XmlIgnore]
    public Boolean SignalFlagIdSpecified;

    [XmlAttribute]
    public String Color;

    #endregion Fields




    #region Constructors

    public PersistentWorkflowConnection() {
    }

    /// <summary>
    /// The copy is field by field; all fields are values or strings, so the copy shares no mutable
    /// state with other.
    /// </summary>
    public PersistentWorkflowConnection(PersistentWorkflowConnection other) {
      this.InBlockId = other.InBlockId;
      this.InPortIdentifier = other.InPortIdentifier;
      this.OutBlockId = other.OutBlockId;
      this.OutPortIdentifier = other.OutPortIdentifier;
      this.SignalFlagId = other.SignalFlagId;
      this.SignalFlagIdSpecified = other.SignalFlagIdSpecified;
      this.Color = other.Color;
    }

    #endregion Constructors




    #region IPersistentWorkflowConnection Members

    Guid IPersistentWorkflowConnection.InBlockId { get { return this.InBlockId; } set { this.InBlockId = value; } }

    String IPersistentWorkflowConnection.InPortIdentifier { get { return this.InPortIdentifier; } set { this.InPortIdentifier = value; } }

    Guid IPersistentWorkflowConnection.OutBlockId { get { return this.OutBlockId; } set { this.OutBlockId = value; } }

    String IPersistentWorkflowConnection.OutPortIdentifier { get { return this.OutPortIdentifier; } set { this.OutPortIdentifier = value; } }

    Guid IPersistentWorkflowConnection.SignalFlagId { get { return this.SignalFlagId; } set { this.SignalFlagId = value; } }

    Boolean IPersistentWorkflowConnection.SignalFlagIdSpecified { get { return this.SignalFlagIdSpecified; } set { this.SignalFlagIdSpecified = value; } }

    String IPersistentWorkflowConnection.Color { get { return this.Color; } set { this.Color = value; } }

    #endregion
  }
}
