/*
 * Declares small shared contracts (enums and interfaces) and connects workflow port descriptors
 * and block factories to runtime and design-time objects. DynamicPortDescriptor makes a
 * DynamicDesignTimePort for design time. At run time it hands port creation to an
 * IRuntimeBlockDataType, either a supplied prototype or its own DataType. The GFB-based and
 * ZKB-based factories find the design-time block by id, turn its TargetId text into a Guid and
 * build the matching runtime block; they return null when no block of the expected class is found.
 * The DUB-based factories build design-time blocks and pass the base a HierarchyElement that their
 * static constructors create. DeviceAccessBlockFactory gives each runtime block the editable cache
 * chosen through CacheIdentifier, so that identifier must be set before blocks are built, or a
 * null cache is passed on.
 */
using System;
using System.Collections;
namespace A
{
	/// <summary>
	/// Members take the implicit values 0, 1 and 2 in declaration order, so reordering them changes
	/// any stored or compared numeric value.
	/// </summary>
	internal enum OperationState
	{
		Idle,
		Running,
		Stopped
	}
}
namespace A
{
	/// <summary>
	/// Implementers get each ENet2 message together with the interface it came in on.
	/// OnDevicesChanged has the (sender, event args) shape, so it can be subscribed directly to an
	/// event that carries ListChangedEventArgs of ManagedCooperationDevice. Because the contract
	/// includes IDisposable, owners are expected to dispose handlers.
	/// </summary>
	internal interface ICooperationMessageHandler : IDisposable
	{
		void HandleMessage(SympholightCore.Cooperation.LiveENet2InterfaceSympholight enetInterface, Torverex.Devices.ENet.Protocol.IENet2Message message);
		void OnDevicesChanged(object sender, Torverex.Base.Utils.ListChangedEventArgs<SympholightCore.Cooperation.Model.ManagedCooperationDevice> eventArgs);
	}
}
namespace A
{
	/// <summary>
	/// CreateItems receives the whole request context: the HTTP context, the owning Menu, the path,
	/// whether the request is a POST, and the form or query parameters. It answers with an array of
	/// MenuResult, so one page can contribute several entries.
	/// </summary>
	internal interface IWebPage
	{
		string Title { get; }

		string Uri { get; }

		MenuResult[] CreateItems(SympholightCore.Http.Core.HttpContext httpContext, Menu owner, string path, bool isPost, System.Collections.Specialized.NameValueCollection parameters);
	}
}
namespace A
{
	internal interface IInitializable
	{
		void Initialize();
	}
}
namespace A
{
	internal interface IHttpRequestHandler
	{
		void HandleRequest(SympholightCore.Http.Core.HttpContext httpContext);
	}
}
namespace A
{
	/// <summary>
	/// The values 0 and 1 are explicit, so the numeric meaning stays fixed even if members are
	/// reordered.
	/// </summary>
	internal enum QuantityKind
	{
		Primary = 0,
		Secondary = 1
	}
}
namespace A
{
	/// <summary>
	/// GetSupportedQuantities lists the kinds a provider answers for. Callers can check that list
	/// before asking GetValue for a kind.
	/// </summary>
	internal interface IQuantityProvider
	{
		System.Collections.Generic.IList<QuantityKind> GetSupportedQuantities();

		double GetValue(QuantityKind kind);
	}
}
namespace A
{
	/// <summary>
	/// Extends the base platform features with two ports of type MVB. Both ApplyPortSettings and
	/// ValidatePortSettings take the settings as a pair in the same order, primary first and
	/// secondary second, so callers must keep that order for both.
	/// </summary>
	internal interface IPlatformNetworkFeatures : Torverex.Contracts.Internal.IPlatformFeatures
	{
		MVB PrimaryPort { get; }

		MVB SecondaryPort { get; }

		void ApplyPortSettings(Torverex.Contracts.Internal.INetworkPortSettings primarySettings, Torverex.Contracts.Internal.INetworkPortSettings secondarySettings);

		void ValidatePortSettings(Torverex.Contracts.Internal.INetworkPortSettings primarySettings, Torverex.Contracts.Internal.INetworkPortSettings secondarySettings);
	}
}
namespace A
{
	/// <summary>
	/// Takes a byte buffer, a length and a target endpoint, and returns an int result.
	/// </summary>
	internal interface IDatagramSender
	{
		int Send(byte[] data, int length, System.Net.IPEndPoint endPoint);
	}
}
namespace A
{
	/// <summary>
	/// Callback contract that receives a datagram's bytes along with the endpoint it came from.
	/// </summary>
	internal interface IDatagramReceiver
	{
		void OnDatagramReceived(byte[] data, System.Net.IPEndPoint sender);
	}
}
namespace A
{
	/// <summary>
	/// TryCoerceValue takes the value by ref, so an implementer may swap in a converted value; the
	/// bool tells the caller whether the value was accepted. The other members reset a property, or
	/// change the type or content of an interchangeable input.
	/// </summary>
	internal interface IDesignTimeBlockEditor
	{
		bool TryCoerceValue(SympholightCore.Workflow.Model.IDesignTimeBlockProperty property, ref object value);

		void ResetProperty(SympholightCore.Workflow.Model.IDesignTimeBlockProperty property);

		void SetInputType(SympholightCore.Workflow.Model.IDesignTimeInterchangeableInput input, SympholightCore.Workflow.Model.InterchangeableInputType inputType);

		void SetInputContent(SympholightCore.Workflow.Model.IDesignTimeInterchangeableInput input, SympholightCore.Workflow.Model.IInterchangeableInputContent content);
	}
}
namespace A
{
	/// <summary>
	/// EffectType states which content object type a handler serves. ApplySelection takes an index
	/// array and a bool array in one call, while IsSelected queries a single index.
	/// </summary>
	internal interface IEffectGridHandler
	{
		Torverex.Content.Model.ContentObjectType EffectType { get; }

		void ApplySelection(Torverex.Content.Model.DesignTimeContentObject contentObject, int[] indices, bool[] states);

		bool IsSelected(Torverex.Content.Model.DesignTimeContentObject contentObject, int index);
	}
}
namespace A
{
	/// <summary>
	/// DynamicPortDescriptor casts IBlockDataType instances to this interface when it builds
	/// runtime ports. Any data type used as its prototype or as its DataType must implement this
	/// interface, or those casts throw InvalidCastException.
	/// </summary>
	internal interface IRuntimeBlockDataType : SympholightCore.Workflow.Model.DataTypes.IBlockDataType
	{
		SympholightCore.Workflow.Engine.RuntimePort CreateRuntimePort(SympholightCore.Workflow.Engine.RuntimeBlock owner, SympholightCore.Workflow.Model.Descriptors.IPortDescriptor descriptor, SympholightCore.Workflow.Model.IPortAttribute[] attributes);

		SympholightCore.Workflow.Engine.RuntimeBlockProperty CreateRuntimeProperty(SympholightCore.Workflow.Engine.RuntimeBlock owner, SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor descriptor);

		SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor AdaptPropertyDescriptor(SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor descriptor);

		void ApplyValue(SympholightCore.Workflow.Model.IDesignTimeBlockProperty designTimeProperty, SympholightCore.Workflow.Engine.RuntimeBlockProperty runtimeProperty, object value);
	}
}
namespace A
{
	/// <summary>
	/// This generic variant inherits only the generic and non-generic IBlockDataType, not the
	/// non-generic IRuntimeBlockDataType above. A type that implements only this variant therefore
	/// fails the casts in DynamicPortDescriptor.
	/// </summary>
	internal interface IRuntimeBlockDataType<TValue, TRawValue> : SympholightCore.Workflow.Model.DataTypes.IBlockDataType<TValue, TRawValue>, SympholightCore.Workflow.Model.DataTypes.IBlockDataType
	{
		SympholightCore.Workflow.Engine.RuntimePort CreateRuntimePort(SympholightCore.Workflow.Engine.RuntimeBlock owner, SympholightCore.Workflow.Model.Descriptors.IPortDescriptor descriptor, SympholightCore.Workflow.Model.IPortAttribute[] attributes);

		SympholightCore.Workflow.Engine.RuntimeBlockProperty CreateRuntimeProperty(SympholightCore.Workflow.Engine.RuntimeBlock owner, SympholightCore.Workflow.Model.Descriptors.BlockPropertyDescriptor descriptor);
	}
}
namespace A
{
	/// <summary>
	/// Run reports a RuntimeControlResult and hands back the process exit code through an out
	/// parameter. AttachFrontend connects an ISympholightFrontend to the controller.
	/// </summary>
	internal interface IRuntimeController
	{
		SympholightCore.AppConfiguration.RuntimeControlResult Run(out int exitCode);

		void AttachFrontend(SympholightCore.AppConfiguration.ISympholightFrontend frontend);
	}
}
namespace A
{
	/// <summary>
	/// A design-time data port that keeps its descriptor typed as DynamicPortDescriptor, so users
	/// reach the dynamic settings through PortDescriptor without casting the base descriptor.
	/// </summary>
	internal sealed class DynamicDesignTimePort : SympholightCore.Workflow.Model.DesignTimeDataPort, QME
	{
		/// <summary>
		/// Holds the same instance that was passed to the base constructor, stored again under its
		/// exact type.
		/// </summary>
		private readonly SympholightCore.Workflow.Model.Descriptors.DynamicPortDescriptor portDescriptor;

		public SympholightCore.Workflow.Model.Descriptors.DynamicPortDescriptor PortDescriptor
		{
			get
			{
				return this.portDescriptor;
			}
		}

		/// <summary>
		/// The descriptor goes to the base first, then is kept here; both refer to one object.
		/// </summary>
		public DynamicDesignTimePort(SympholightCore.Workflow.Model.Descriptors.DynamicPortDescriptor descriptor, SympholightCore.Workflow.Model.IDesignTimeBlock owner) : base(descriptor, owner)
		{
			this.portDescriptor = descriptor;
		}
	}
}
namespace SympholightCore.Workflow.Model.Descriptors
{
	using System;

	/// <summary>
	/// Describes an input or output port with dynamic input port configuration support
	/// </summary>
	public sealed class DynamicPortDescriptor : DataPortDescriptor
	{
		/// <summary>
		/// Creates a new instance of the DynamicPortDescriptor
		/// </summary>
		/// <param name="identifier">A new identifier</param>
		/// <param name="displayName">The display name of this port</param>
		/// <param name="direction">The direction (input or output)</param>
		/// <param name="portModes">The mode (runtime only or designtime)</param>
		/// <param name="category">An optional category</param>
		/// <param name="minimumVectorSize">The minimum count of this ports instances</param>
		/// <param name="maximumVectorSize">The maximum count of this ports instances</param>
		/// <param name="dataTypes">A list of data type possibilities during designtime</param>
		public DynamicPortDescriptor(
			string identifier, 
			string displayName, 
			PortDirection direction, 
			AllowedPortModes portModes = AllowedPortModes.Both, 
			string category = null, 
			int minimumVectorSize = 1,
			int maximumVectorSize = 1,
			params SympholightCore.Workflow.Model.DataTypes.IBlockDataType[] dataTypes)
			: base(identifier, displayName, direction, portModes, category, minimumVectorSize, maximumVectorSize, dataTypes)
		{
			// These checks run after the base constructor has already been handed dataTypes,
			// because the base call runs first. The base therefore sees a null or empty array
			// before it is rejected here. A null arises only when a caller passes null explicitly
			// for the params argument.
			if (dataTypes == null)
			{
				throw new ArgumentNullException(A.EHC.H(11582));
			}
			// Calling the constructor with no trailing data types gives an empty params array
			// (Length 0) and ends here with an ArgumentException. A dynamic port therefore always
			// has at least one data type to choose from.
			if (dataTypes.Length == 0)
			{
				throw new ArgumentException(A.EHC.H(11601), A.EHC.H(11582));
			}
		}

		/// <summary>
		/// Creates a new instance of the DynamicPortDescriptor
		/// </summary>
		/// <param name="identifier">A new identifier</param>
		/// <param name="displayName">The display name of this port</param>
		/// <param name="direction">The direction (input or output)</param>
		/// <param name="portModes">The mode (runtime only or designtime)</param>
		/// <param name="category">An optional category</param>
		/// <param name="dataTypes">A list of data type possibilities during designtime</param>
		public DynamicPortDescriptor(string identifier, string displayName, PortDirection direction, AllowedPortModes portModes = AllowedPortModes.Both, string category = null, params SympholightCore.Workflow.Model.DataTypes.IBlockDataType[] dataTypes)
			: this(identifier, displayName, direction, portModes, category, 1, 1, dataTypes)
		{
		}

		/// <summary>
		/// Creates a new port with the current settings
		/// </summary>
		/// <param name="owner">The block that declared the current port</param>
		/// <returns>A new <see cref="DynamicDesignTimePort"/></returns>
		public override IDesignTimePort CreateDesignTimePort(IDesignTimeBlock owner)
		{
			// Each call makes a new port object that points back to this descriptor through
			// PortDescriptor.
			return new A.DynamicDesignTimePort(this, owner);
		}

		/// <summary>
		/// Creates a new runtime port
		/// </summary>
		/// <param name="owner">The current block</param>
		/// <param name="prototype">A prototype which describes the static type or null if not applicable</param>
		/// <param name="attributes">The port attributes</param>
		/// <returns>A new <see cref="RuntimePort"/></returns>
		internal SympholightCore.Workflow.Engine.RuntimePort CreateRuntimePort(SympholightCore.Workflow.Engine.RuntimeBlock owner, SympholightCore.Workflow.Model.DataTypes.IBlockDataType prototype, SympholightCore.Workflow.Model.IPortAttribute[] attributes)
		{
			// A non-null prototype takes priority: it builds the port itself and gets this
			// descriptor and the attributes. With a null prototype, control falls through to H,
			// which uses the descriptor's own DataType instead. Either path casts to
			// A.IRuntimeBlockDataType and throws if the type does not implement it.
			if (prototype != null)
			{
				return ((A.IRuntimeBlockDataType)prototype).CreateRuntimePort(owner, this, attributes);
			}
			return this.H(owner, attributes);
		}

		/// <summary>
		/// Creates a new runtime port
		/// </summary>
		/// <param name="owner">The current block</param>
		/// <param name="attributes">The port attributes</param>
		/// <returns>A new <see cref="RuntimePort"/></returns>
		internal override SympholightCore.Workflow.Engine.RuntimePort H(SympholightCore.Workflow.Engine.RuntimeBlock owner, SympholightCore.Workflow.Model.IPortAttribute[] attributes)
		{
			// Uses the descriptor's DataType property as the port factory. This is the path taken
			// when no prototype is supplied to CreateRuntimePort.
			return ((A.IRuntimeBlockDataType)DataType).CreateRuntimePort(owner, this, attributes);
		}
	}
}
namespace SympholightCore.Workflow.Model.Descriptors
{
	/// <summary>
	/// A port descriptor which references the unmanaged object
	/// </summary>
	public sealed class ObjectPortDescriptor : DataPortDescriptor<object, object>
	{
		/// <summary>
		/// Creates a new instance of the ObjectPortDescriptor
		/// </summary>
		/// <param name="identifier">A new identifier</param>
		/// <param name="displayName">The display name of this port</param>
		/// <param name="direction">The direction (input or output)</param>
		/// <param name="portModes">The mode (runtime only or designtime)</param>
		/// <param name="category">An optional category</param>
		public ObjectPortDescriptor(string identifier, string displayName, PortDirection direction, Model.AllowedPortModes portModes = Model.AllowedPortModes.Both, string category = null, int minimumVectorSize = 1, int maximumVectorSize = 1)
			: base(identifier, displayName, direction, portModes, category, minimumVectorSize, maximumVectorSize, new SympholightCore.Workflow.Model.DataTypes.IBlockDataType[]
			{
				A.GWE.H
			})
		{
		}
	}
}
namespace SympholightCore.Workflow.Model.Descriptors
{
	/// <summary>
	/// A port descriptor referencing bools
	/// </summary>
	public sealed class BoolPortDescriptor : DataPortDescriptor<bool, bool>
	{
		/// <summary>
		/// Creates a new instance of the BoolPortDescriptor
		/// </summary>
		/// <param name="identifier">A new identifier</param>
		/// <param name="displayName">The display name of this port</param>
		/// <param name="direction">The direction (input or output)</param>
		/// <param name="portModes">The mode (runtime only or designtime)</param>
		/// <param name="category">An optional category</param>
		public BoolPortDescriptor(string identifier, string displayName, PortDirection direction, Model.AllowedPortModes portModes = Model.AllowedPortModes.Both, string category = null, int minimumVectorSize = 1, int maximumVectorSize = 1)
			: base(identifier, displayName, direction, portModes, category, minimumVectorSize, maximumVectorSize, new SympholightCore.Workflow.Model.DataTypes.IBlockDataType[]
			{
				A.MWE.H
			})
		{
		}
	}
}
namespace SympholightCore.Workflow.Model.Descriptors
{
	/// <summary>
	/// A port descriptor referencing double values
	/// </summary>
	public sealed class DoublePortDescriptor : DataPortDescriptor<double, double>
	{
		/// <summary>
		/// Creates a new instance of the DoublePortDescriptor
		/// </summary>
		/// <param name="identifier">A new identifier</param>
		/// <param name="displayName">The display name of this port</param>
		/// <param name="direction">The direction (input or output)</param>
		/// <param name="portModes">The mode (runtime only or designtime)</param>
		/// <param name="category">An optional category</param>
		public DoublePortDescriptor(string identifier, string displayName, PortDirection direction, Model.AllowedPortModes portModes = Model.AllowedPortModes.Both, string category = null, int minimumVectorSize = 1, int maximumVectorSize = 1)
			: base(identifier, displayName, direction, portModes, category, minimumVectorSize, maximumVectorSize, new SympholightCore.Workflow.Model.DataTypes.IBlockDataType[]
			{
				DoubleBlockProperty.Type
			})
		{
		}
	}
}
namespace SympholightCore.Workflow.Model.Descriptors
{
	/// <summary>
	/// A port descriptor referencing integers
	/// </summary>
	public sealed class Int64PortDescriptor : DataPortDescriptor<long, long>
	{
		/// <summary>
		/// Creates a new instance of the Int64PortDescriptor
		/// </summary>
		/// <param name="identifier">A new identifier</param>
		/// <param name="displayName">The display name of this port</param>
		/// <param name="direction">The direction (input or output)</param>
		/// <param name="portModes">The mode (runtime only or designtime)</param>
		/// <param name="category">An optional category</param>
		public Int64PortDescriptor(string identifier, string displayName, PortDirection direction, Model.AllowedPortModes portModes = Model.AllowedPortModes.Both, string category = null, int minimumVectorSize = 1, int maximumVectorSize = 1)
			: base(identifier, displayName, direction, portModes, category, minimumVectorSize, maximumVectorSize, new SympholightCore.Workflow.Model.DataTypes.IBlockDataType[]
			{
				A.WWE.H
			})
		{
		}
	}
}
namespace SympholightCore.Workflow.Model.Descriptors
{
	/// <summary>
	/// A port descriptor referencing strings
	/// </summary>
	public sealed class StringPortDescriptor : DataPortDescriptor<string, string>
	{
		/// <summary>
		/// Creates a new instance of the StringPortDescriptor
		/// </summary>
		/// <param name="identifier">A new identifier</param>
		/// <param name="displayName">The display name of this port</param>
		/// <param name="direction">The direction (input or output)</param>
		/// <param name="portModes">The mode (runtime only or designtime)</param>
		/// <param name="category">An optional category</param>
		public StringPortDescriptor(string identifier, string displayName, PortDirection direction, Model.AllowedPortModes portModes = Model.AllowedPortModes.Both, string category = null, int minimumVectorSize = 1, int maximumVectorSize = 1)
			: base(identifier, displayName, direction, portModes, category, minimumVectorSize, maximumVectorSize, new SympholightCore.Workflow.Model.DataTypes.IBlockDataType[]
			{
				A.ZWE.H
			})
		{
		}
	}
}
namespace A
{
	/// <summary>
	/// Builds runtime blocks for GlassTouchT12Block.Type. Device access, the design-time model and
	/// the functional interface provider all come from the base GFB.
	/// </summary>
	internal sealed class GlassTouchT12BlockFactory : GFB
	{
		public GlassTouchT12BlockFactory(Torverex.Devices.DeviceManagement.DevicesManager devicesManager, SympholightCore.Workflow.Model.IDesignTimeWorkflowModel designTimeWorkflowModel, Torverex.Devices.Interfaces.FunctionalInterfaceProvider functionalInterfaceProvider) : base(SympholightCore.Workflow.Blocks.Endpoints.Model.GlassTouchT12Block.Type, devicesManager, designTimeWorkflowModel, functionalInterfaceProvider)
		{
		}

		internal override SympholightCore.Workflow.Engine.RuntimeBlock H(SympholightCore.Workflow.Engine.RuntimeWorkflowModel workflowModel, SympholightCore.Workflow.Engine.INotifyInitialized initializationNotifier, System.Guid blockId, object state, SympholightCore.Workflow.Model.WorkflowScheduleModes scheduleModes, System.Guid instanceId)
		{
			// Stays null unless a matching design-time block is found, so callers must handle a
			// null return.
			WRE result = null;
			// FindBlockByBlockId followed by as returns null both for an unknown id and for a
			// block of another class, and both cases lead to a null result.
			BRE designTimeBlock = this.designTimeWorkflowModel.FindBlockByBlockId(blockId) as BRE;
			if (designTimeBlock != null)
			{
				// A null or empty TargetId becomes Guid.Empty. Any other text goes to the Guid
				// constructor, which throws FormatException if the text is not a valid Guid, so a
				// malformed id stops block creation with an exception instead of returning null.
				System.Guid targetId = (!string.IsNullOrEmpty(designTimeBlock.TargetId)) ? new System.Guid(designTimeBlock.TargetId) : System.Guid.Empty;
				// The runtime block receives ManufacturedType, the device manager, the functional
				// interface provider, the ids, the state and the schedule modes, plus the parsed
				// targetId.
				result = new WRE(workflowModel, initializationNotifier, this.ManufacturedType, this.devicesManager, this.functionalInterfaceProvider, blockId, state, scheduleModes, instanceId, targetId);
			}
			return result;
		}
	}
}
namespace A
{
	internal sealed class GlassTouchInfraredBlockFactory : GFB
	{
		public GlassTouchInfraredBlockFactory(Torverex.Devices.DeviceManagement.DevicesManager devicesManager, SympholightCore.Workflow.Model.IDesignTimeWorkflowModel designTimeWorkflowModel, Torverex.Devices.Interfaces.FunctionalInterfaceProvider functionalInterfaceProvider) : base(SympholightCore.Workflow.Blocks.Endpoints.Model.GlassTouchInfraredBlock.Type, devicesManager, designTimeWorkflowModel, functionalInterfaceProvider)
		{
		}

		/// <summary>
		/// Same lookup pattern as the other GlassTouch factories. Unlike them, this one does not
		/// pass the functional interface provider to the runtime block, and it wires an event
		/// before returning.
		/// </summary>
		internal override SympholightCore.Workflow.Engine.RuntimeBlock H(SympholightCore.Workflow.Engine.RuntimeWorkflowModel workflowModel, SympholightCore.Workflow.Engine.INotifyInitialized initializationNotifier, System.Guid blockId, object state, SympholightCore.Workflow.Model.WorkflowScheduleModes scheduleModes, System.Guid instanceId)
		{
			QRE result = null;
			// Casts to GlassTouchInfraredDesignTimeBlock, and the result stays null for any other
			// block class or an unknown id.
			SympholightCore.Workflow.Blocks.Endpoints.Model.GlassTouchInfraredDesignTimeBlock glassTouchInfraredDesignTimeBlock = this.designTimeWorkflowModel.FindBlockByBlockId(blockId) as SympholightCore.Workflow.Blocks.Endpoints.Model.GlassTouchInfraredDesignTimeBlock;
			if (glassTouchInfraredDesignTimeBlock != null)
			{
				// Empty TargetId gives Guid.Empty; invalid non-empty text throws FormatException.
				System.Guid targetId = (!string.IsNullOrEmpty(glassTouchInfraredDesignTimeBlock.TargetId)) ? new System.Guid(glassTouchInfraredDesignTimeBlock.TargetId) : System.Guid.Empty;
				QRE runtimeBlock = new QRE(workflowModel, initializationNotifier, this.ManufacturedType, this.devicesManager, blockId, state, scheduleModes, instanceId, targetId);
				// Subscribes the design-time block's
				// InfraredCommandReceivedInConfigurationModeHandler to the runtime block's EA
				// event. From then on the runtime block holds a reference to the design-time block
				// through that subscription, and nothing shown here removes it.
				runtimeBlock.EA += new System.EventHandler<SympholightCore.Workflow.Blocks.Endpoints.Engine.InfraredReceivedEventArgs>(glassTouchInfraredDesignTimeBlock.InfraredCommandReceivedInConfigurationModeHandler);
				result = runtimeBlock;
			}
			return result;
		}
	}
}
namespace A
{
	internal sealed class GlassTouchT6RBlockFactory : GFB
	{
		public GlassTouchT6RBlockFactory(Torverex.Devices.DeviceManagement.DevicesManager devicesManager, SympholightCore.Workflow.Model.IDesignTimeWorkflowModel designTimeWorkflowModel, Torverex.Devices.Interfaces.FunctionalInterfaceProvider functionalInterfaceProvider) : base(SympholightCore.Workflow.Blocks.Endpoints.Model.GlassTouchT6RBlock.Type, devicesManager, designTimeWorkflowModel, functionalInterfaceProvider)
		{
		}

		/// <summary>
		/// Same lookup and TargetId conversion as the T12 factory, but it expects FRE as the
		/// design-time class and builds ZRE.
		/// </summary>
		internal override SympholightCore.Workflow.Engine.RuntimeBlock H(SympholightCore.Workflow.Engine.RuntimeWorkflowModel workflowModel, SympholightCore.Workflow.Engine.INotifyInitialized initializationNotifier, System.Guid blockId, object state, SympholightCore.Workflow.Model.WorkflowScheduleModes scheduleModes, System.Guid instanceId)
		{
			ZRE result = null;
			FRE designTimeBlock = this.designTimeWorkflowModel.FindBlockByBlockId(blockId) as FRE;
			if (designTimeBlock != null)
			{
				// Empty TargetId gives Guid.Empty; malformed text throws FormatException from the
				// Guid constructor.
				System.Guid targetId = (!string.IsNullOrEmpty(designTimeBlock.TargetId)) ? new System.Guid(designTimeBlock.TargetId) : System.Guid.Empty;
				result = new ZRE(workflowModel, initializationNotifier, this.ManufacturedType, this.devicesManager, this.functionalInterfaceProvider, blockId, state, scheduleModes, instanceId, targetId);
			}
			return result;
		}
	}
}
namespace A
{
	internal sealed class GlassTouchT6BlockFactory : GFB
	{
		public GlassTouchT6BlockFactory(Torverex.Devices.DeviceManagement.DevicesManager devicesManager, SympholightCore.Workflow.Model.IDesignTimeWorkflowModel designTimeWorkflowModel, Torverex.Devices.Interfaces.FunctionalInterfaceProvider functionalInterfaceProvider) : base(SympholightCore.Workflow.Blocks.Endpoints.Model.GlassTouchT6Block.Type, devicesManager, designTimeWorkflowModel, functionalInterfaceProvider)
		{
		}

		/// <summary>
		/// Same pattern again, with IRE as the design-time class and LRE as the runtime block.
		/// </summary>
		internal override SympholightCore.Workflow.Engine.RuntimeBlock H(SympholightCore.Workflow.Engine.RuntimeWorkflowModel workflowModel, SympholightCore.Workflow.Engine.INotifyInitialized initializationNotifier, System.Guid blockId, object state, SympholightCore.Workflow.Model.WorkflowScheduleModes scheduleModes, System.Guid instanceId)
		{
			LRE result = null;
			IRE designTimeBlock = this.designTimeWorkflowModel.FindBlockByBlockId(blockId) as IRE;
			if (designTimeBlock != null)
			{
				// Empty TargetId gives Guid.Empty; malformed text throws FormatException from the
				// Guid constructor.
				System.Guid targetId = (!string.IsNullOrEmpty(designTimeBlock.TargetId)) ? new System.Guid(designTimeBlock.TargetId) : System.Guid.Empty;
				result = new LRE(workflowModel, initializationNotifier, this.ManufacturedType, this.devicesManager, this.functionalInterfaceProvider, blockId, state, scheduleModes, instanceId, targetId);
			}
			return result;
		}
	}
}
namespace A
{
	/// <summary>
	/// Based on ZKB, which also receives a FunctionalInterfaceRepository for ISymplTraceController,
	/// and this factory passes that repository on to every runtime block it builds.
	/// </summary>
	internal sealed class SymplTraceControllerBlockFactory : ZKB<Torverex.Devices.Interfaces.SymplTrace.ISymplTraceController>
	{
		public SymplTraceControllerBlockFactory(Torverex.Devices.DeviceManagement.DevicesManager devicesManager, SympholightCore.Workflow.Model.IDesignTimeWorkflowModel designTimeWorkflowModel, Torverex.Devices.Interfaces.FunctionalInterfaceProvider functionalInterfaceProvider, Torverex.Devices.Interfaces.FunctionalInterfaceRepository<Torverex.Devices.Interfaces.SymplTrace.ISymplTraceController> functionalInterfaceRepository) : base(SympholightCore.Workflow.Blocks.SymplTrace.Model.SymplTraceControllerBlock.Type, devicesManager, designTimeWorkflowModel, functionalInterfaceProvider, functionalInterfaceRepository)
		{
		}

		internal override SympholightCore.Workflow.Engine.RuntimeBlock H(SympholightCore.Workflow.Engine.RuntimeWorkflowModel workflowModel, SympholightCore.Workflow.Engine.INotifyInitialized initializationNotifier, System.Guid blockId, object state, SympholightCore.Workflow.Model.WorkflowScheduleModes scheduleModes, System.Guid instanceId)
		{
			EJE result = null;
			OPE designTimeBlock = this.designTimeWorkflowModel.FindBlockByBlockId(blockId) as OPE;
			if (designTimeBlock != null)
			{
				// Empty TargetId gives Guid.Empty; malformed text throws FormatException from the
				// Guid constructor.
				System.Guid targetId = (!string.IsNullOrEmpty(designTimeBlock.TargetId)) ? new System.Guid(designTimeBlock.TargetId) : System.Guid.Empty;
				// Unlike the GlassTouch factories, ManufacturedType is not passed; the repository
				// is passed in its place alongside the provider.
				result = new EJE(workflowModel, initializationNotifier, this.devicesManager, this.functionalInterfaceProvider, this.functionalInterfaceRepository, blockId, state, scheduleModes, instanceId, targetId);
			}
			return result;
		}
	}
}
namespace A
{
	/// <summary>
	/// Builds SymplTraceSensorBlock runtime blocks through the same lookup pattern.
	/// </summary>
	internal sealed class SymplTraceSensorBlockFactory : GFB
	{
		public SymplTraceSensorBlockFactory(Torverex.Devices.DeviceManagement.DevicesManager devicesManager, SympholightCore.Workflow.Model.IDesignTimeWorkflowModel designTimeWorkflowModel, Torverex.Devices.Interfaces.FunctionalInterfaceProvider functionalInterfaceProvider) : base(SympholightCore.Workflow.Blocks.SymplTrace.Model.SymplTraceSensorBlock.Type, devicesManager, designTimeWorkflowModel, functionalInterfaceProvider)
		{
		}

		internal override SympholightCore.Workflow.Engine.RuntimeBlock H(SympholightCore.Workflow.Engine.RuntimeWorkflowModel workflowModel, SympholightCore.Workflow.Engine.INotifyInitialized initializationNotifier, System.Guid blockId, object state, SympholightCore.Workflow.Model.WorkflowScheduleModes scheduleModes, System.Guid instanceId)
		{
			CJE result = null;
			SPE designTimeBlock = this.designTimeWorkflowModel.FindBlockByBlockId(blockId) as SPE;
			if (designTimeBlock != null)
			{
				// Empty TargetId gives Guid.Empty; malformed text throws FormatException from the
				// Guid constructor.
				System.Guid targetId = (!string.IsNullOrEmpty(designTimeBlock.TargetId)) ? new System.Guid(designTimeBlock.TargetId) : System.Guid.Empty;
				// Only the device manager, the ids, the state and the schedule modes reach the
				// runtime block; neither ManufacturedType nor the functional interface provider is
				// passed.
				result = new CJE(workflowModel, initializationNotifier, this.devicesManager, blockId, state, scheduleModes, instanceId, targetId);
			}
			return result;
		}
	}
}
namespace A
{
	/// <summary>
	/// Design-time block factory for SequenceTriggerPoint content. UJE.H and the content class go
	/// to the base together with the shared static HierarchyElement.
	/// </summary>
	internal class SequenceTriggerPointBlockFactory : DUB
	{
		/// <summary>
		/// Static and readonly, so every instance of this factory hands the same HierarchyElement
		/// object to its base.
		/// </summary>
		private static readonly SympholightCore.Workflow.Model.HierarchyElement hierarchyElement;

		public SequenceTriggerPointBlockFactory(Torverex.Content.Model.DesignTimeContent designTimeContent, SympholightCore.Workflow.Model.IDesignTimeWorkflowModel designTimeWorkflowModel) : base(UJE.H, Torverex.Content.Model.SequenceTriggerPoint.Class, designTimeContent, designTimeWorkflowModel, A.SequenceTriggerPointBlockFactory.hierarchyElement)
		{
		}

		/// <summary>
		/// Creates a TJE placed at the given left and top coordinates, carrying the block id, the
		/// reference id, the schedule modes, the instance id and this factory's ManufacturedType.
		/// </summary>
		internal override SympholightCore.Workflow.Model.IDesignTimeBlock H(SympholightCore.Workflow.Model.IDesignTimeWorkflowModel designTimeWorkflowModel, string name, double left, double top, System.Guid blockId, System.Guid referenceId, SympholightCore.Workflow.Model.WorkflowScheduleModes scheduleModes, System.Guid instanceId)
		{
			return new TJE(designTimeWorkflowModel, this.ManufacturedType, name, left, top, blockId, referenceId, scheduleModes, instanceId);
		}

		/// <summary>
		/// An explicit static constructor runs before the first instance is built, so
		/// hierarchyElement is already assigned when the instance constructor passes it to the
		/// base.
		/// </summary>
		static SequenceTriggerPointBlockFactory()
		{
			// The first string argument and the values 80, true, true and false are the same in
			// all four sequence factories and the mutex factory. Only the second string, the
			// number after 80 and the last string differ between them.
			A.SequenceTriggerPointBlockFactory.hierarchyElement = new SympholightCore.Workflow.Model.HierarchyElement(EHC.H(29102), EHC.H(29520), 80, 8, string.Empty, EHC.H(29547), true, true, false);
		}
	}
}
namespace A
{
	internal sealed class SequenceControlBlockFactory : DUB
	{
		private static readonly SympholightCore.Workflow.Model.HierarchyElement hierarchyElement;

		/// <summary>
		/// Uses MJE.H with the Sequence content class, the same content class used by
		/// SequenceBlockFactory and SequenceStatusBlockFactory.
		/// </summary>
		public SequenceControlBlockFactory(Torverex.Content.Model.DesignTimeContent designTimeContent, SympholightCore.Workflow.Model.IDesignTimeWorkflowModel designTimeWorkflowModel) : base(MJE.H, Torverex.Content.Model.Sequence.Class, designTimeContent, designTimeWorkflowModel, SequenceControlBlockFactory.hierarchyElement)
		{
		}

		internal override SympholightCore.Workflow.Model.IDesignTimeBlock H(SympholightCore.Workflow.Model.IDesignTimeWorkflowModel designTimeWorkflowModel, string name, double left, double top, System.Guid blockId, System.Guid referenceId, SympholightCore.Workflow.Model.WorkflowScheduleModes scheduleModes, System.Guid instanceId)
		{
			// Creates a WJE design-time block from the given placement and ids.
			return new WJE(designTimeWorkflowModel, this.ManufacturedType, name, left, top, blockId, referenceId, scheduleModes, instanceId);
		}

		/// <summary>
		/// Assigns the static field before any instance constructor reads it.
		/// </summary>
		static SequenceControlBlockFactory()
		{
			SequenceControlBlockFactory.hierarchyElement = new SympholightCore.Workflow.Model.HierarchyElement(EHC.H(29102), EHC.H(30155), 80, 4, string.Empty, EHC.H(30186), true, true, false);
		}
	}
}
namespace A
{
	internal sealed class SequenceBlockFactory : DUB
	{
		private static readonly SympholightCore.Workflow.Model.HierarchyElement hierarchyElement;

		/// <summary>
		/// Uses ZJE.H with the Sequence content class.
		/// </summary>
		public SequenceBlockFactory(Torverex.Content.Model.DesignTimeContent designTimeContent, SympholightCore.Workflow.Model.IDesignTimeWorkflowModel designTimeWorkflowModel) : base(ZJE.H, Torverex.Content.Model.Sequence.Class, designTimeContent, designTimeWorkflowModel, SequenceBlockFactory.hierarchyElement)
		{
		}

		internal override SympholightCore.Workflow.Model.IDesignTimeBlock H(SympholightCore.Workflow.Model.IDesignTimeWorkflowModel designTimeWorkflowModel, string name, double left, double top, System.Guid blockId, System.Guid referenceId, SympholightCore.Workflow.Model.WorkflowScheduleModes scheduleModes, System.Guid instanceId)
		{
			// Creates an RJE design-time block from the given placement and ids.
			return new RJE(designTimeWorkflowModel, this.ManufacturedType, name, left, top, blockId, referenceId, scheduleModes, instanceId);
		}

		/// <summary>
		/// Assigns the static field before any instance constructor reads it.
		/// </summary>
		static SequenceBlockFactory()
		{
			SequenceBlockFactory.hierarchyElement = new SympholightCore.Workflow.Model.HierarchyElement(EHC.H(29102), EHC.H(30707), 80, 2, string.Empty, EHC.H(30740), true, true, false);
		}
	}
}
namespace A
{
	internal class SequenceStatusBlockFactory : DUB
	{
		private static readonly SympholightCore.Workflow.Model.HierarchyElement hierarchyElement;

		/// <summary>
		/// Uses PJE.H with the Sequence content class.
		/// </summary>
		public SequenceStatusBlockFactory(Torverex.Content.Model.DesignTimeContent designTimeContent, SympholightCore.Workflow.Model.IDesignTimeWorkflowModel designTimeWorkflowModel) : base(PJE.H, Torverex.Content.Model.Sequence.Class, designTimeContent, designTimeWorkflowModel, SequenceStatusBlockFactory.hierarchyElement)
		{
		}

		internal override SympholightCore.Workflow.Model.IDesignTimeBlock H(SympholightCore.Workflow.Model.IDesignTimeWorkflowModel designTimeWorkflowModel, string name, double left, double top, System.Guid blockId, System.Guid referenceId, SympholightCore.Workflow.Model.WorkflowScheduleModes scheduleModes, System.Guid instanceId)
		{
			// Creates an OJE design-time block from the given placement and ids.
			return new OJE(designTimeWorkflowModel, this.ManufacturedType, name, left, top, blockId, referenceId, scheduleModes, instanceId);
		}

		/// <summary>
		/// Assigns the static field before any instance constructor reads it.
		/// </summary>
		static SequenceStatusBlockFactory()
		{
			SequenceStatusBlockFactory.hierarchyElement = new SympholightCore.Workflow.Model.HierarchyElement(EHC.H(29102), EHC.H(31360), 80, 6, string.Empty, EHC.H(31383), true, true, false);
		}
	}
}
namespace A
{
	internal sealed class MutexGroupBlockFactory : DUB
	{
		private static readonly SympholightCore.Workflow.Model.HierarchyElement hierarchyElement;

		/// <summary>
		/// Factory for MutexGroup content, with JAB.H as its block type.
		/// </summary>
		public MutexGroupBlockFactory(Torverex.Content.Model.DesignTimeContent designTimeContent, SympholightCore.Workflow.Model.IDesignTimeWorkflowModel designTimeWorkflowModel) : base(JAB.H, Torverex.Content.Model.MutexGroup.Class, designTimeContent, designTimeWorkflowModel, MutexGroupBlockFactory.hierarchyElement)
		{
		}

		/// <summary>
		/// Overrides the base property and always returns true for this factory; it is the only
		/// factory here that sets it.
		/// </summary>
		public override bool CreatesInstanceBasedBlocks
		{
			get
			{
				return true;
			}
		}

		internal override SympholightCore.Workflow.Model.IDesignTimeBlock H(SympholightCore.Workflow.Model.IDesignTimeWorkflowModel designTimeWorkflowModel, string name, double left, double top, System.Guid blockId, System.Guid referenceId, SympholightCore.Workflow.Model.WorkflowScheduleModes scheduleModes, System.Guid instanceId)
		{
			// Passes JAB.H directly where the sibling factories pass ManufacturedType; it is the
			// same value this factory gave its base constructor.
			return new VAB(designTimeWorkflowModel, JAB.H, name, left, top, blockId, referenceId, scheduleModes, instanceId);
		}

		static MutexGroupBlockFactory()
		{
			// Assigns the static field before any instance constructor reads it.
			MutexGroupBlockFactory.hierarchyElement = new SympholightCore.Workflow.Model.HierarchyElement(EHC.H(29102), EHC.H(29976), 80, 10, string.Empty, EHC.H(106466), true, true, false);
		}
	}
}
namespace A
{
	/// <summary>
	/// GFB factory for GXB.H blocks that also owns a DeviceAccessBlockEditableCache. Each runtime
	/// block it builds receives the cache that is current at that moment.
	/// </summary>
	internal sealed class DeviceAccessBlockFactory : GFB
	{
		/// <summary>
		/// Used to unregister the old cache and is passed to each new cache, so replacing a cache
		/// always goes through this one manager.
		/// </summary>
		private readonly SympholightCore.Cache.CacheManager cacheManager;

		/// <summary>
		/// Null until CacheIdentifier is first set, and DeviceAccessBlockEditableCache stays null
		/// until then as well.
		/// </summary>
		private string cacheIdentifier;

		private SympholightCore.Cache.DeviceAccessBlock.DeviceAccessBlockEditableCache deviceAccessBlockEditableCache;

		public SympholightCore.Cache.DeviceAccessBlock.DeviceAccessBlockEditableCache DeviceAccessBlockEditableCache
		{
			get
			{
				return this.deviceAccessBlockEditableCache;
			}
			// Private setter, so only the CacheIdentifier setter replaces the cache.
			private set
			{
				this.deviceAccessBlockEditableCache = value;
			}
		}

		public string CacheIdentifier
		{
			get
			{
				return this.cacheIdentifier;
			}
			set
			{
				// Setting the same identifier again returns early, which avoids writing the cache
				// to disk and building a new one. For example, setting "x" twice creates one
				// cache.
				if (value == this.cacheIdentifier)
				{
					return;
				}
				this.cacheIdentifier = value;
				// On the first assignment there is no cache yet, so this block is skipped and only
				// a new cache is created. Later changes first write the old cache to disk, then
				// unregister it, then clear the field. For example, changing "x" to "y" writes and
				// unregisters the "x" cache and then creates the "y" cache.
				if (this.DeviceAccessBlockEditableCache != null)
				{
					this.DeviceAccessBlockEditableCache.WriteToDisk();
					this.cacheManager.UnRegisterCache(this.DeviceAccessBlockEditableCache);
					this.DeviceAccessBlockEditableCache = null;
				}
				// Runs for every change, including a change to null; the new cache gets the
				// manager and the new identifier.
				this.DeviceAccessBlockEditableCache = new SympholightCore.Cache.DeviceAccessBlock.DeviceAccessBlockEditableCache(this.cacheManager, this.cacheIdentifier);
			}
		}

		public DeviceAccessBlockFactory(Torverex.Devices.DeviceManagement.DevicesManager devicesManager, SympholightCore.Workflow.Model.IDesignTimeWorkflowModel designTimeWorkflowModel, Torverex.Devices.Interfaces.FunctionalInterfaceProvider functionalInterfaceProvider, SympholightCore.Cache.CacheManager cacheManager) : base(GXB.H, devicesManager, designTimeWorkflowModel, functionalInterfaceProvider)
		{
			// The cache itself is not created here; it first appears when CacheIdentifier is set.
			this.cacheManager = cacheManager;
		}

		internal override SympholightCore.Workflow.Engine.RuntimeBlock H(SympholightCore.Workflow.Engine.RuntimeWorkflowModel workflowModel, SympholightCore.Workflow.Engine.INotifyInitialized initializationNotifier, System.Guid blockId, object state, SympholightCore.Workflow.Model.WorkflowScheduleModes scheduleModes, System.Guid instanceId)
		{
			TKB result = null;
			// Casts to UXB, so an unknown id or a block of another class leaves the result null.
			UXB designTimeBlock = this.designTimeWorkflowModel.FindBlockByBlockId(blockId) as UXB;
			if (designTimeBlock != null)
			{
				// Empty TargetId gives Guid.Empty; malformed text throws FormatException from the
				// Guid constructor.
				System.Guid targetId = (!string.IsNullOrEmpty(designTimeBlock.TargetId)) ? new System.Guid(designTimeBlock.TargetId) : System.Guid.Empty;
				// Hands the runtime block whatever cache is current when it is built, which is
				// null if CacheIdentifier was never set.
				result = new TKB(workflowModel, initializationNotifier, this.devicesManager, blockId, state, scheduleModes, instanceId, targetId, this.DeviceAccessBlockEditableCache);
			}
			return result;
		}
	}
}
