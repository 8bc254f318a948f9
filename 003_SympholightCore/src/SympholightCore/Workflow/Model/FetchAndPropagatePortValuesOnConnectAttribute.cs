namespace SympholightCore.Workflow.Model
{
  /// <summary>
  /// A <see cref="PortAttribute"/> asking that the port's value is fetched and passed on as soon as
  /// the port is connected.
  /// </summary>
  public class FetchAndPropagatePortValuesOnConnectAttribute : PortAttribute
  {
    private static readonly int attributeId;

    static FetchAndPropagatePortValuesOnConnectAttribute()
    {
      FetchAndPropagatePortValuesOnConnectAttribute.attributeId = RegisterAttributeType(typeof(FetchAndPropagatePortValuesOnConnectAttribute));
    }

    /// <summary>
    /// Gets the unique id of this type of attribute.
    /// </summary>
    public static int AttributeID { get { return FetchAndPropagatePortValuesOnConnectAttribute.attributeId; } }

    /// <inheritdoc />
    public override int ID
    {
      get { return FetchAndPropagatePortValuesOnConnectAttribute.AttributeID; }
    }

    /// <inheritdoc />
    /// <remarks>The attribute carries no value; its presence is what counts.</remarks>
    public override object Value
    {
      get { return true; }
      set { }
    }

    /// <inheritdoc />
    public override string ValueText
    {
      get { return bool.TrueString; }
      set { }
    }

    /// <inheritdoc />
    public override IPortAttribute Clone()
    {
      return new FetchAndPropagatePortValuesOnConnectAttribute();
    }
  }
}
