namespace A
{
    /// <summary>
    /// An event output port of a runtime block as the blocks fire it (the runtime event out port).
    /// </summary>
    internal interface IRuntimeEventOutPort
    {
        /// <summary>
        /// Sends the port's event to every connection; false while the workflow is paused.
        /// </summary>
        bool Trigger();

        /// <summary>
        /// The port's attribute of the given attribute id, or null.
        /// </summary>
        SympholightCore.Workflow.Model.IPortAttribute GetAttribute(int attributeId);
    }
}
