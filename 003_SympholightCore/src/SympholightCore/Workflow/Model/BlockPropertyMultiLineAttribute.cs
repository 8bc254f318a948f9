namespace SympholightCore.Workflow.Model
{
  /// <summary>
  /// Marks a text block property that is edited on several lines.
  /// </summary>
  public sealed class BlockPropertyMultiLineAttribute : BlockPropertyAttribute
  {
    private static readonly int attributeId = RegisterAttributeType(typeof(BlockPropertyMultiLineAttribute));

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
