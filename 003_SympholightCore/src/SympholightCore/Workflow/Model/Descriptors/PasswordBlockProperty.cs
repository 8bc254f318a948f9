namespace SympholightCore.Workflow.Model.Descriptors
{
  using System.Security;

  /// <summary>
  /// Implementation of a property type that expecnt a <see cref="SecureString"/>.
  /// </summary>
  internal sealed class PasswordBlockProperty : DesignTimeBlockProperty<SecureString>
  {
    /// <summary>
    /// Construct a new instance of the <see cref="PasswordBlockProperty"/> class.
    /// </summary>
    /// <param name="propertyDescriptor">The metadata descriptor of the underlying property in the script block.</param>
    /// <param name="owner">The owning instance of this property (typically a scriptable block in the workflow).</param>
    /// <param name="value">The initial value of the property.</param>
    public PasswordBlockProperty(BlockPropertyDescriptor<SecureString, SecureString> propertyDescriptor, IDesignTimeBlock owner, SecureString value)
      : base(propertyDescriptor, owner, value)
    {
    }
  }
}
