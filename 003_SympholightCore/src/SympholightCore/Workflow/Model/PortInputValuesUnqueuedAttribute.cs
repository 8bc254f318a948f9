namespace SympholightCore.Workflow.Model
{
  using System;

  /// <summary>
  /// A <see cref="PortAttribute"/> indicating that an input port's values are not to be queued.
  /// </summary>
  public class PortInputValuesUnqueuedAttribute : PortAttribute
  {
    private static readonly int attributeId;

    /// <summary>
    /// Registers at first use so the base constructor check passes.
    /// </summary>
    static PortInputValuesUnqueuedAttribute()
    {
      PortInputValuesUnqueuedAttribute.attributeId = RegisterAttributeType(typeof(PortInputValuesUnqueuedAttribute));
    }

    /// <summary>
    /// Constructs a new <see cref="PortInputValuesUnqueuedAttribute"/> object.
    /// </summary>
    public PortInputValuesUnqueuedAttribute()
    {
    }
    
    /// <summary>
    /// Gets the unique id of this type of attribute.
    /// </summary>
    public static int AttributeID { get { return PortInputValuesUnqueuedAttribute.attributeId; } }

    /// <inheritdoc />
    public override int ID
    {
      get { return PortInputValuesUnqueuedAttribute.AttributeID; }
    }

    /// <inheritdoc />
    public override object Value 
    {
      // The attribute's presence is the whole meaning, so its value is always true.
      get { return true; }
      set { /* No mutable value */ }
    }

    /// <inheritdoc />
    public override string ValueText
    {
      get { return Boolean.TrueString; }
      // Writes are ignored, so the value read back is always true regardless of what was saved.
      set { /* No mutable value */ }
    }

    /// <inheritdoc />
    public override IPortAttribute Clone()
    {
      // The copy has no event subscribers.
      return new PortInputValuesUnqueuedAttribute();
    }
  }
}
