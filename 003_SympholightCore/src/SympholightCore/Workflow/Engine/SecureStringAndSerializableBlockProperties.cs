/*
 * Declares two sealed RuntimeBlockProperty specialisations, one for SecureString values and one
 * for ISerializableData types. Each takes the matching descriptor type and passes the block,
 * descriptor and value unchanged to the base constructor.
 */
using System.Security;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Engine
{
    internal sealed class SecureStringBlockProperty : RuntimeBlockProperty<SecureString>
    {
        public SecureStringBlockProperty(RuntimeBlock block, BlockPropertyDescriptor<SecureString, SecureString> descriptor, SecureString value)
            : base(block, descriptor, value)
        {
        }
    }

    internal sealed class SerializableBlockProperty<T> : RuntimeBlockProperty<T> where T : Torverex.Base.Utils.ISerializableData
    {
        public SerializableBlockProperty(RuntimeBlock block, SerializableBlockPropertyDescriptor<T> descriptor, T value)
            : base(block, descriptor, value)
        {
        }
    }
}
