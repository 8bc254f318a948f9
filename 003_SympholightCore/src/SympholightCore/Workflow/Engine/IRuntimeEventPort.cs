namespace SympholightCore.Workflow.Engine
{
    /// <summary>
    /// A runtime port a block can raise an event on: the event goes to every block connected to it.
    /// </summary>
    internal interface IRuntimeEventPort
    {
        /// <summary>
        /// Sends the event over all connections of the port; false when a receiver refused it or
        /// the workflow is paused.
        /// </summary>
        bool TriggerEvent();
    }
}
