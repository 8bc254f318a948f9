namespace Torverex.Scripting.Compatibility
{
  using SympholightCore.Workflow.Model;
  using SympholightCore.Workflow.Model.Descriptors;

  /// <summary>
  /// Implementation of a property type that holds a <see cref="ProPhotoColor"/>.
  /// </summary>
  internal sealed class ProPhotoColorBlockProperty : DesignTimeBlockProperty<ProPhotoColor>
  {
    /// <summary>
    /// Construct a new instance of the <see cref="ProPhotoColorBlockProperty"/> class.
    /// </summary>
    /// <param name="propertyDescriptor">The metadata descriptor of the underlying property in the script block.</param>
    /// <param name="owner">The owning instance of this property (typically a scriptable block in the workflow).</param>
    /// <param name="value">The initial value of the property.</param>
    public ProPhotoColorBlockProperty(BlockPropertyDescriptor<ProPhotoColor, ProPhotoColor> propertyDescriptor, IDesignTimeBlock owner, ProPhotoColor value)
      : base(propertyDescriptor, owner, value)
    {
    }
  }
}
