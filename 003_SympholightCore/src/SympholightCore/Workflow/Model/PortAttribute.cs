namespace SympholightCore.Workflow.Model
{
  using System;
  using System.Collections.Generic;

  /// <summary>
  /// The base class for attributes that modify a port's behavior.
  /// </summary>
  public abstract class PortAttribute : IPortAttribute
  {
    /// <summary>
    /// Registers a sub-class of PortAttribute as a valid attributes.
    /// </summary>
    protected static int RegisterAttributeType(Type attributeType)
    {
      // Only types deriving from PortAttribute may register, and each type name only once.
      if (!attributeType.IsSubclassOf(typeof(PortAttribute))) { throw new ArgumentException(Resources.WorkflowModelResources.PortAttributeSubTypeInvalid); }
      // Registration is keyed by the short type name, so two subclasses with the same name in
      // different namespaces cannot both register.
      if (PortAttribute.knownAttributes.Contains(attributeType.Name)) { throw new ArgumentException("An attribute with name " + attributeType.Name + " is already registered."); }
      PortAttribute.knownAttributes.Add(attributeType.Name);
      // The id is the index in registration order, e.g. the third registered type gets 2; ids
      // therefore depend on which static constructors ran first.
      return PortAttribute.knownAttributes.Count - 1;
    }

    private static readonly List<string> knownAttributes = new List<string>();
    private readonly string attributeTypeName;

    /// <summary>
    /// Constructs a new <see cref="PortAttribute"/> object.
    /// </summary>
    protected PortAttribute()
    {
      // A subclass must register itself, normally in its static constructor, before any instance
      // can be built; otherwise construction throws.
      if (!PortAttribute.knownAttributes.Contains(this.GetType().Name)) { throw new InvalidOperationException(Resources.WorkflowModelResources.PortAttributeInvalidType); }
      this.attributeTypeName = this.GetType().Name;
    }

    /// <summary>
    /// Gets the unique id of this type of attribute.
    /// </summary>
    public abstract int ID { get; }

    /// <inheritdoc/>
    public string Name
    {
      get { return this.attributeTypeName; }
    }
    
    /// <inheritdoc/>
    public abstract object Value { get; set; }

    /// <inheritdoc/>
    public abstract string ValueText { get; set; }

    private EventHandler<EventArgs> attributeChanged;

    /// <inheritdoc/>
    /// <remarks>
    /// Sub-classes should call <see cref="FireAttributeChanged"/> whenever their attribute has been changed.
    /// </remarks>
    public event EventHandler<EventArgs> AttributeChanged
    {
      add { this.attributeChanged += value; }
      remove { this.attributeChanged -= value; }
    }

    /// <summary>
    /// Gets the numeric id of the given port attribute type.
    /// </summary>
    public static int GetAttributeId(Type attributeType)
    {
      // Returns -1 for a type that has not been registered.
      return PortAttribute.knownAttributes.IndexOf(attributeType.Name);
    }

    /// <summary>
    /// Gets the numeric id of the given port attribute type.
    /// </summary>
    public static int GetAttributeId(string attributeName)
    {
      return PortAttribute.knownAttributes.IndexOf(attributeName);
    }
    
    /// <inheritdoc/>
    public abstract IPortAttribute Clone();

    /// <summary>
    /// Fires the <see cref="AttributeChanged"/> event.
    /// </summary>
    protected void FireAttributeChanged()
    {
      // Copying to a local is not done, so a handler removed on another thread between the check
      // and the call could leave a null delegate.
      if (this.attributeChanged != null)
      {
        this.attributeChanged(this, EventArgs.Empty);
      }
    }
  }
}
