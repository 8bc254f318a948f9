/*
 * Holds the shape of data ports: their allowed modes, a vector-size range, and the data types a
 * port accepts, the first of which is the default. The generic subclass casts that default to a
 * typed IBlockDataType and asks it to build the design-time and runtime port objects. The data
 * type, not the descriptor, therefore decides which port classes are created.
 */
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model.DataTypes;

namespace SympholightCore.Workflow.Model.Descriptors
{
	public abstract class DataPortDescriptor : PortDescriptor
	{
		#region Private Fields

		private readonly AllowedPortModes portModes;

		private readonly int minimumVectorSize;
		private readonly int maximumVectorSize;

		private readonly IBlockDataType[] dataTypes;
		private readonly IBlockDataType defaultDataType;
		#endregion
		#region Protected Constructors
		protected DataPortDescriptor(string identifier, string displayName, PortDirection direction, AllowedPortModes portModes, string category, int minimumVectorSize, int maximumVectorSize, params IBlockDataType[] dataTypes)
			: base(identifier, displayName, direction, PortClass.DataPort, category)
		{
			this.portModes = portModes;
			this.minimumVectorSize = minimumVectorSize;
			this.maximumVectorSize = maximumVectorSize;

			// The array is kept as given, so DataTypes hands out this same instance. An empty
			// array makes the next line throw IndexOutOfRangeException.
			this.dataTypes = dataTypes;
			defaultDataType = this.dataTypes[0];
		}
		#endregion

		#region Public Properties
		public AllowedPortModes PortModes
		{
			get { return portModes; }
		}

		public int MinimumVectorSize
		{
			get { return minimumVectorSize; }
		}

		public int MaximumVectorSize
		{
			get { return maximumVectorSize; }
		}

		public IBlockDataType[] DataTypes
		{
			get { return dataTypes; }
		}

		public IBlockDataType DataType
		{
			get { return defaultDataType; }
		}

		#endregion
	}

	public abstract class DataPortDescriptor<TDesignTimeValueType, TRuntimeValueType> : DataPortDescriptor
	{
		private readonly IBlockDataType<TDesignTimeValueType, TRuntimeValueType> dataType;
		protected DataPortDescriptor(string identifier, string displayName, PortDirection direction, AllowedPortModes portModes, string category, int minimumVectorSize, int maximumVectorSize, params IBlockDataType[] dataTypes) : base(identifier, displayName, direction, portModes, category, minimumVectorSize, maximumVectorSize, dataTypes)
		{
			// Index 0 must implement the typed interface for these two type arguments, or this
			// cast throws InvalidCastException and the descriptor cannot be built.
			dataType = (IBlockDataType<TDesignTimeValueType, TRuntimeValueType>)dataTypes[0];
		}

		public new IBlockDataType<TDesignTimeValueType, TRuntimeValueType> DataType
		{
			get { return dataType; }
		}

		/// <summary>
		/// Delegates to the default data type, passing the owner and this descriptor.
		/// </summary>
		public override IDesignTimePort CreateDesignTimePort(IDesignTimeBlock owner)
		{
			return DataType.CreateDesignTimeInstance(owner, this);
		}

		/// <summary>
		/// Also delegates to the default data type, forwarding the attributes unchanged.
		/// </summary>
		internal override RuntimePort CreateRuntimePortInstance(RuntimeBlock owner, IPortAttribute[] attributes)
		{
			return DataType.CreateRuntimeInstance(owner, this, attributes);
		}
	}
}
