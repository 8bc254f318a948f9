namespace SympholightCore.Workflow.Model.Descriptors
{
  using Torverex.Base.Utils;

  /// <summary>
  /// Provides a custom block property that can serialize and de-serialize it's internal type in the workflow.
  /// See <see cref="SerializableBlockPropertyDescriptor{T}"> for a more detailed explanation of this class and it's restrictions </see>.
  /// </summary>
  /// <typeparam name="T">The type that's stored internally in the block property and serialized in the workflow.</typeparam>
  internal sealed class SerializableBlockProperty<T> : DesignTimeBlockProperty<T> where T : ISerializableData
  {
    /// <summary>
    /// Construct a new instance of the <see cref="SerializableBlockProperty{T}"/> class.
    /// </summary>
    /// <param name="propertyDescriptor">The metadata descriptor of the underlying property in the script block.</param>
    /// <param name="owner">The owning instance of this property (typically a scriptable block in the workflow).</param>
    /// <param name="value">The initial value of the property.</param>
    public SerializableBlockProperty(SerializableBlockPropertyDescriptor<T> propertyDescriptor, IDesignTimeBlock owner, T value)
      : base(propertyDescriptor, owner, value)
    {
    }
  }
}
