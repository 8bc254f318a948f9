namespace SympholightCore.Workflow.Model
{
  /// <summary>
  /// Marks a text block property that holds a password.
  /// </summary>
  public sealed class BlockPropertyPasswordAttribute : BlockPropertyAttribute
  {
    private static readonly int attributeId = RegisterAttributeType(typeof(BlockPropertyPasswordAttribute));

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
