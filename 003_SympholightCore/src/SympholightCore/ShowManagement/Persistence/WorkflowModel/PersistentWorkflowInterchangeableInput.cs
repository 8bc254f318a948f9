/*
 * Holds one interchangeable input: a Type attribute, plus an optional Property child element and
 * an optional Port child element, either of which may be null. The copy constructor copies
 * whichever of the two is present, and the interface members forward to the fields.
 */
namespace SympholightCore.ShowManagement.Persistence.WorkflowModel {
  using System;
  using System.Xml.Serialization;


  using SympholightCore.Workflow.Model;
  using SympholightCore.Workflow.Persistence;



  [Serializable]
  public sealed class PersistentWorkflowInterchangeableInput : IPersistentWorkflowInterchangeableInput {

    #region Fields

    [XmlAttribute]
    public InterchangeableInputType Type;

    [XmlElement]
    public PersistentWorkflowProperty Property;

    [XmlElement]
    public PersistentWorkflowPort Port;

    #endregion Fields




    #region Constructors

    public PersistentWorkflowInterchangeableInput() {
    }

    public PersistentWorkflowInterchangeableInput(PersistentWorkflowInterchangeableInput other) {
      this.Type = other.Type;

      // Only a present element is copied; a null Property or Port stays null in the copy.
      if (other.Property != null) {
        this.Property = new PersistentWorkflowProperty(other.Property);
      }
      if (other.Port != null) {
        this.Port = new PersistentWorkflowPort(other.Port);
      }
    }

    #endregion Constructors




    #region IPersistentWorkflowInterchangeableInput Members

    InterchangeableInputType IPersistentWorkflowInterchangeableInput.Type { get { return this.Type; } set { this.Type = value; } }

    /// <summary>
    /// The setter casts, so a value of another IPersistentWorkflowProperty type throws
    /// InvalidCastException, while null is stored as null.
    /// </summary>
    IPersistentWorkflowProperty IPersistentWorkflowInterchangeableInput.Property { get { return this.Property; } set { this.Property = (PersistentWorkflowProperty)value; } }

    /// <summary>
    /// The same cast rule applies to ports.
    /// </summary>
    IPersistentWorkflowPort IPersistentWorkflowInterchangeableInput.Port { get { return this.Port; } set { this.Port = (PersistentWorkflowPort)value; } }

    #endregion
  }
}
