/*
 * Design-time block property holding a SecureString, requiring a descriptor typed SecureString on
 * both the design-time and runtime side.
 */
using System.Security;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
	internal sealed class SecureStringDesignTimeBlockProperty : DesignTimeBlockProperty<SecureString>
	{
		public SecureStringDesignTimeBlockProperty(BlockPropertyDescriptor<SecureString, SecureString> descriptor, IDesignTimeBlock owner, SecureString initialValue)
			: base(descriptor, owner, initialValue)
		{
		}
	}
}
