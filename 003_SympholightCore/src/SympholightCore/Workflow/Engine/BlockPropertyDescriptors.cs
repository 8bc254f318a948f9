/*
 * Declares four sealed RuntimeBlockProperty<T> subclasses that fix the value type to string,
 * SecureString, an ISerializableData type or a ValueDescriptionPair type, and only pass owner,
 * descriptor and initial value to the base constructor.
 */
using System.Security;
using Torverex.Base.Data;
using Torverex.Base.Utils;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Engine
{
	internal sealed class StringRuntimeBlockProperty : RuntimeBlockProperty<string>
	{
		public StringRuntimeBlockProperty(RuntimeBlock owner, BlockPropertyDescriptor<string, string> propertyDescriptor, string initialValue)
			: base(owner, propertyDescriptor, initialValue)
		{
		}
	}
	internal sealed class SecureStringRuntimeBlockProperty : RuntimeBlockProperty<SecureString>
	{
		public SecureStringRuntimeBlockProperty(RuntimeBlock owner, BlockPropertyDescriptor<SecureString, SecureString> propertyDescriptor, SecureString initialValue)
			: base(owner, propertyDescriptor, initialValue)
		{
		}
	}
	/// <summary>
	/// The descriptor must be a SerializableBlockPropertyDescriptor&lt;T&gt; of the same T, so the
	/// descriptor's type and the property's type cannot drift apart.
	/// </summary>
	internal sealed class SerializableRuntimeBlockProperty<T> : RuntimeBlockProperty<T> where T : ISerializableData
	{
		public SerializableRuntimeBlockProperty(RuntimeBlock owner, SerializableBlockPropertyDescriptor<T> propertyDescriptor, T initialValue)
			: base(owner, propertyDescriptor, initialValue)
		{
		}
	}
	internal sealed class ValueDescriptionPairRuntimeBlockProperty<T> : RuntimeBlockProperty<T> where T : ValueDescriptionPair
	{
		/// <summary>
		/// Unlike the other three, this takes the untyped BlockPropertyDescriptor, so nothing ties
		/// the descriptor to T at compile time.
		/// </summary>
		public ValueDescriptionPairRuntimeBlockProperty(RuntimeBlock owner, BlockPropertyDescriptor propertyDescriptor, T initialValue)
			: base(owner, propertyDescriptor, initialValue)
		{
		}
	}
}
