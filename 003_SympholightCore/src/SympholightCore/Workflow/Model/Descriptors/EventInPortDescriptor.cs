using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors
{
    /// <summary>
    /// Describes a <see cref="PortClass.EventPort"/> type of port that receives data.
    /// </summary>
    public sealed class EventInPortDescriptor : PortDescriptor
	{
		#region public construtors
        /// <summary>
        /// Creates a port description that can be used to create new ports within a <see cref="IBlockDescriptor"/>.
        /// </summary>
        /// <param name="identifier"><inheritdoc/></param>
        /// <param name="displayName"><inheritdoc/></param>
        /// <param name="category"><inheritdoc/></param>
        public EventInPortDescriptor(string identifier, string displayName, string category = null) : base(identifier, displayName, PortDirection.In, PortClass.EventPort, category)
		{

		}
		#endregion

        #region public methods  

        /// <inheritdoc/>
        public override IDesignTimePort CreateDesignTimePort(IDesignTimeBlock owner)
        {
            // Event in ports have no data type, so the port is built directly rather than through
            // a data type.
            return new DesignTimeEventInPort(this, owner);
        }

        internal override RuntimePort CreateRuntimePortInstance(RuntimeBlock owner, IPortAttribute[] attributes)
        {
            // Runtime event input port, built with the attributes given for this block instance.
            return new RuntimeEventInPort(owner, this, attributes);
        }

        #endregion
    }
}
