namespace SympholightCore.Workflow.Model.Runtime;

/// <summary>
/// Marks the DateTime port type of the converter block. Only its type name is used: it is the value
/// saved in the converter's port type properties and the key of its conversion lists.
/// </summary>
public sealed class DateTimeType
{
}
