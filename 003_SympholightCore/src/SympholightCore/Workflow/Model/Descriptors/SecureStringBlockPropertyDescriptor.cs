/*
 * Pairs a static holder for the SecureString data type, taken from
 * A.SecureStringBlockDataType.Instance, with a descriptor that uses it. The descriptor's
 * constructor has no parameter for extra data types, so none are passed on.
 */
using System.Security;
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors;

public static class SecureStringBlockProperty
{
    public static readonly IBlockDataType<SecureString, SecureString> Type = A.SecureStringBlockDataType.Instance;
}
public class SecureStringBlockPropertyDescriptor : ValueTypeBlockPropertyDescriptor<SecureString>
{
    public SecureStringBlockPropertyDescriptor(string identifier, string displayName, SecureString value, WorkflowPropertyAccess access, string description, string category = null)
        : base(identifier, displayName, SecureStringBlockProperty.Type, value, access, description, category)
    {
    }
}
