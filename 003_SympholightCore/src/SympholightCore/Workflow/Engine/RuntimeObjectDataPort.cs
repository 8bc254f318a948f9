using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Engine {
  /// <summary>
  /// Additional functionality for data ports that deliver output of type Object.
  /// </summary>
  public class RuntimeObjectDataPort : RuntimeDataPort<object> {

    /// <summary>
    /// Initialises a new instance of the <see cref="RuntimeObjectDataPort"/> class.
    /// </summary>
    /// <param name="owner">The owning runtime wrapper for the design time block for this port.</param>
    /// <param name="descriptor">The business object that describes the characteristics of this port instance.</param>
    /// <param name="dataType">The datatype of this port.</param>
    /// <param name="attributes">The port attributes of this port.</param>
    public RuntimeObjectDataPort(RuntimeBlock owner, DataPortDescriptor descriptor, IBlockDataType dataType, IPortAttribute[] attributes)
      : base(owner, descriptor, dataType, attributes) {}

    /// <summary>
    /// Replaces <paramref name="value"/> with the current value of type <paramref name="requestingPort"/>'s RuntimeValueType or null if the type 
    /// could not be converted to the desired type by Convert.ChangeType
    /// </summary>
    public override bool GetValueOnConnect(RuntimeDataPort requestingPort, out object value) {
      try {
        // Null and non-IConvertible values cannot go through Convert.ChangeType, so they report no
        // value instead of throwing.
        if (CurrentValue == null || !(CurrentValue is System.IConvertible)) {
          value = null;
          return false;
        }
        // The target type comes from the requesting port, so the same current value may yield a
        // different type for each newly connected port.
        value = System.Convert.ChangeType(CurrentValue, requestingPort.DataType.RuntimeValueType);
      } catch (System.Exception) {
        value = null;
        return false;
      }
      return true;
    }
  }
}
