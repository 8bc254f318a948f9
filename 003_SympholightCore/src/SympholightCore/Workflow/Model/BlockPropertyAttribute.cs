namespace SympholightCore.Workflow.Model
{
  using System;
  using System.Collections.Generic;

  /// <summary>
  /// The base class for attributes that modify a block property's behavior. Each subclass
  /// registers itself once and gets the index of its registration as its ID.
  /// </summary>
  public abstract class BlockPropertyAttribute
  {
    private static readonly List<Type> knownAttributes = new List<Type>();

    /// <summary>
    /// Registers a sub-class of BlockPropertyAttribute and returns its ID.
    /// </summary>
    protected static int RegisterAttributeType(Type attributeType)
    {
      lock (knownAttributes)
      {
        if (!knownAttributes.Contains(attributeType))
        {
          knownAttributes.Add(attributeType);
        }
        return knownAttributes.IndexOf(attributeType);
      }
    }

    /// <summary>
    /// Gets the unique id of this type of attribute.
    /// </summary>
    public abstract int ID { get; }
  }
}
