/*
 * Describes outgoing event ports and creates their design-time and runtime port objects.
 */
using SympholightCore.Workflow.Engine;

namespace SympholightCore.Workflow.Model.Descriptors
{
	public sealed class EventOutPortDescriptor : PortDescriptor
	{
		/// <summary>
		/// The optional internalUuid is stored on InternalUuid and stays null when omitted.
		/// </summary>
		public EventOutPortDescriptor(string identifier, string displayName, string category = null, string internalUuid = null) : base(identifier, displayName, PortDirection.Out, PortClass.EventPort, category)
		{
			InternalUuid = internalUuid;

		}
        public override IDesignTimePort CreateDesignTimePort(IDesignTimeBlock owner)
        {
            return new DesignTimeEventOutPort(this, owner);
        }

        /// <summary>
        /// The attributes array is handed to the runtime port unchanged.
        /// </summary>
        internal override RuntimePort CreateRuntimePortInstance(RuntimeBlock owner, IPortAttribute[] attributes)
        {
            return new RuntimeEventOutPort(owner, this, attributes);
        }
	}
}
