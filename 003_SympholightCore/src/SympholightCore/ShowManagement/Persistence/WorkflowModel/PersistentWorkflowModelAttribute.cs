/*
 * A name/value pair stored as two XML attributes, with a copy constructor and explicit
 * IPersistentWorkflowModelAttribute members that forward to the same fields.
 */
namespace SympholightCore.ShowManagement.Persistence.WorkflowModel {
  using System;
  using System.Xml.Serialization;

  using SympholightCore.Workflow.Persistence;


  [Serializable]
  public sealed class PersistentWorkflowModelAttribute : IPersistentWorkflowModelAttribute {
    
    #region Fields
    [XmlAttribute]
    public String Name;

    [XmlAttribute]
    public String Value;

    #endregion Fields




    #region Constructors
    public PersistentWorkflowModelAttribute() {

    }

    /// <summary>
    /// Both fields are strings, so copying the references is enough for an independent copy.
    /// </summary>
    public PersistentWorkflowModelAttribute(PersistentWorkflowModelAttribute other) {
      Name = other.Name;
      Value = other.Value;
    }

    #endregion Constructors




    #region IPersistentWorkflowModelAttribute Members

    string IPersistentWorkflowModelAttribute.Name { get { return this.Name; } set { this.Name = value; } }

    string IPersistentWorkflowModelAttribute.Value { get { return this.Value; } set { this.Value = value; } }
    #endregion
  }
}
