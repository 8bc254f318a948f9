/*
 * Holds one workflow block as XML-serializable data. Scalar fields are written as attributes, and
 * the properties, ports and interchangeable inputs are written as arrays of child elements. The
 * copy constructor rebuilds each list with new item objects made by the item types' own copy
 * constructors. Explicit interface members expose the same fields through
 * IPersistentWorkflowBlock, so updaters and other callers can work against the interface while
 * XmlSerializer works against the public fields.
 */
namespace SympholightCore.ShowManagement.Persistence.WorkflowModel {
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Xml.Serialization;

  using SympholightCore.Workflow.Model;
  using SympholightCore.Workflow.Persistence;



  /// <summary>
  /// XmlSerializer reads and writes public fields, which is why the data is held in fields rather
  /// than properties; each [XmlAttribute] field becomes an attribute of the block element.
  /// </summary>
  [Serializable]
  public sealed class PersistentWorkflowBlock : IPersistentWorkflowBlock {

    #region Fields

    [XmlAttribute]
    public Guid Id;

    [XmlAttribute]
    public String Type;

    [XmlAttribute]
    public String DisplayName;

    [XmlAttribute]
    public Double PosX;

    [XmlAttribute]
    public Double PosY;

    [XmlAttribute]
    public Guid TabView;

    [XmlAttribute]
    public String TargetId;

    [XmlAttribute]
    public WorkflowScheduleModes ScheduleMode;

    [XmlAttribute]
    public Guid ScheduleInstance;

    [XmlAttribute]
    public Guid TemplateId;

    [XmlAttribute]
    public string TemplateVersion;

    /// <summary>
    /// [XmlArray] with [XmlArrayItem("Property")] writes a Properties element that wraps one
    /// Property element per entry; Ports and InterchangeableInputs below follow the same pattern.
    /// </summary>
    [XmlArray]
    [XmlArrayItem("Property")]
    public List<PersistentWorkflowProperty> Properties;

    [XmlArray]
    [XmlArrayItem("Port")]
    public List<PersistentWorkflowPort> Ports;

    [XmlArray]
    [XmlArrayItem("InterchangeableInput")]
    public List<PersistentWorkflowInterchangeableInput> InterchangeableInputs;

    #endregion Fields




    #region Constructors

    /// <summary>
    /// XmlSerializer needs a public parameterless constructor to create instances while reading;
    /// lists not present in the XML stay null.
    /// </summary>
    public PersistentWorkflowBlock() {
    }

    /// <summary>
    /// other must not be null, since its fields are read at once. Guid, Double, enum and string
    /// fields are value types or immutable, so assigning them copies nothing mutable.
    /// </summary>
    public PersistentWorkflowBlock(PersistentWorkflowBlock other) {
      this.Id = other.Id;
      this.Type = other.Type;
      this.DisplayName = other.DisplayName;
      this.PosX = other.PosX;
      this.PosY = other.PosY;
      this.TabView = other.TabView;
      this.TargetId = other.TargetId;
      this.TemplateId = other.TemplateId;
      this.TemplateVersion = other.TemplateVersion;
      this.ScheduleMode = other.ScheduleMode;
      this.ScheduleInstance = other.ScheduleInstance;

      // A null list in the source stays null in the copy rather than becoming an empty list.
      if (other.Properties != null) {
        // Capacity is preset to the source count so the list does not have to grow while it is
        // filled.
        this.Properties = new List<PersistentWorkflowProperty>(other.Properties.Count);
        // Each item is passed to its own copy constructor, so later edits to the copy's items do
        // not reach the source's items.
        for (var i = 0; i < other.Properties.Count; i++)
          this.Properties.Add(new PersistentWorkflowProperty(other.Properties[i]));
      }

      if (other.Ports != null) {
        this.Ports = new List<PersistentWorkflowPort>(other.Ports.Count);
        for (var i = 0; i < other.Ports.Count; i++)
          this.Ports.Add(new PersistentWorkflowPort(other.Ports[i]));
      }

      if (other.InterchangeableInputs != null) {
        this.InterchangeableInputs = new List<PersistentWorkflowInterchangeableInput>(other.InterchangeableInputs.Count);
        for (var i = 0; i < other.InterchangeableInputs.Count; i++)
          this.InterchangeableInputs.Add(new PersistentWorkflowInterchangeableInput(other.InterchangeableInputs[i]));
      }
    }

    #endregion Constructors




    #region IPersistentWorkflowBlock Members

    /// <summary>
    /// Explicit implementations are visible only through an IPersistentWorkflowBlock reference, and
    /// they read and write the same public fields.
    /// </summary>
    Guid IPersistentWorkflowBlock.Id { get { return this.Id; } set { this.Id = value; } }

    string IPersistentWorkflowBlock.TemplateVersion { get { return this.TemplateVersion; } set { this.TemplateVersion = value; } }

    string IPersistentWorkflowBlock.Type { get { return this.Type; } set { this.Type = value; } }

    string IPersistentWorkflowBlock.DisplayName { get { return this.DisplayName; } set { this.DisplayName = value; } }

    Double IPersistentWorkflowBlock.PosX { get { return this.PosX; } set { this.PosX = value; } }

    Double IPersistentWorkflowBlock.PosY { get { return this.PosY; } set { this.PosY = value; } }

    Guid IPersistentWorkflowBlock.TabView { get { return this.TabView; } set { this.TabView = value; } }

    Guid IPersistentWorkflowBlock.TemplateId { get { return this.TemplateId; } set { this.TemplateId = value; } }

    string IPersistentWorkflowBlock.TargetId { get { return this.TargetId; } set { this.TargetId = value; } }

    WorkflowScheduleModes IPersistentWorkflowBlock.ScheduleMode { get { return this.ScheduleMode; } set { this.ScheduleMode = value; } }

    Guid IPersistentWorkflowBlock.ScheduleInstance { get { return this.ScheduleInstance; } set { this.ScheduleInstance = value; } }

    /// <summary>
    /// The getter builds a new list on every call, so adding to or removing from the returned list
    /// leaves the block unchanged, and Properties must not be null when it is read. The setter
    /// keeps only PersistentWorkflowProperty items, so items of any other implementing type are
    /// dropped without error.
    /// </summary>
    List<IPersistentWorkflowProperty> IPersistentWorkflowBlock.Properties { get { return this.Properties.Cast<IPersistentWorkflowProperty>().ToList(); } set { this.Properties = value.OfType<PersistentWorkflowProperty>().ToList(); } }

    /// <summary>
    /// Same rules as Properties: a fresh cast list on read, and only PersistentWorkflowPort items
    /// kept on write.
    /// </summary>
    List<IPersistentWorkflowPort> IPersistentWorkflowBlock.Ports { get { return this.Ports.Cast<IPersistentWorkflowPort>().ToList(); } set { this.Ports = value.OfType<PersistentWorkflowPort>().ToList(); } }

    /// <summary>
    /// Same rules again: only PersistentWorkflowInterchangeableInput items survive the setter.
    /// </summary>
    List<IPersistentWorkflowInterchangeableInput> IPersistentWorkflowBlock.InterchangeableInputs { get { return this.InterchangeableInputs.Cast<IPersistentWorkflowInterchangeableInput>().ToList(); } set { this.InterchangeableInputs = value.OfType<PersistentWorkflowInterchangeableInput>().ToList(); } }

    #endregion
  }
}
