namespace SympholightCore.Workflow.Model
{
  /// <summary>
  /// Limits the values of a block property to a range.
  /// </summary>
  public sealed class BlockPropertyValueRangeAttribute : BlockPropertyAttribute
  {
    private static readonly int attributeId = RegisterAttributeType(typeof(BlockPropertyValueRangeAttribute));

    public BlockPropertyValueRangeAttribute(object min, object max)
    {
      Min = min;
      Max = max;
    }

    public object Min { get; }

    public object Max { get; }

    public static int AttributeID
    {
      get { return attributeId; }
    }

    public override int ID
    {
      get { return AttributeID; }
    }
  }
}
