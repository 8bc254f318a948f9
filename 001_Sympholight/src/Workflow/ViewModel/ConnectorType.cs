namespace Sympholight.Workflow.ViewModel
{
    /// <summary>
    /// Input is zero, so an unset connector type reads as an input.
    /// </summary>
    public enum ConnectorType
    {
        Input,
        Output,
        /// <summary>
        /// Data or event input port of a block (<see cref="PortViewModel" />).
        /// </summary>
        PortInputData,
        /// <summary>
        /// Data or event output port of a block (<see cref="PortViewModel" />).
        /// </summary>
        PortOutputData,
        /// <summary>
        /// Block property shown as a connector (<see cref="PropertyViewModel" />).
        /// </summary>
        Property
    }
}
