namespace SympholightCore.Workflow.Model.Descriptors
{
    /// <summary>
    /// A property descriptor with a typed initial value.
    /// </summary>
    public interface IDesignTimeBlockPropertyDescriptor<TDesignTimeValueType>
    {
        TDesignTimeValueType InitialValue { get; }
    }
}
