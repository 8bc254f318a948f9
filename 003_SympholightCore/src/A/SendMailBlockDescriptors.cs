/*
 * Defines the shared descriptors of the send-mail block once, in a static constructor, and
 * assembles them into a trigger-port block type. The block has two event output ports,
 * EmailSentPort and EmailFailedPort. It has subject and message inputs that can each be a string
 * port or a string property. Its properties cover encryption, server, port, password and the from,
 * to, cc and bcc addresses. SendMailDesignTimeBlock builds on this type and adjusts the port
 * property when encryption changes.
 */
using System;
using System.Collections.Generic;

using Torverex.Base.Net;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.DataTypes;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
	internal static class SendMailBlockDescriptors
	{
		/// <summary>
		/// Assigned last in the static constructor, after every descriptor it lists. Building it
		/// earlier would put null entries into its port, property and input lists.
		/// </summary>
		public static readonly IBlockType Type;

		public static string Description;

		public static readonly EventOutPortDescriptor EmailSentPort;

		public static readonly EventOutPortDescriptor EmailFailedPort;

		public static readonly InterchangeableInputDescriptor EmailSubjectPortInterchangeableInputDescriptor;

		public static readonly InterchangeableInputDescriptor EmailMessagePortInterchangeableInputDescriptor;

		public static readonly EnumBlockPropertyDescriptor<SendMailEncryption> EmailServerEncryptionProperty;

		public static readonly Int64BlockPropertyDescriptor EmailServerPortProperty;

		public static readonly StringBlockPropertyDescriptor EmailServerProperty;

		public static readonly StringBlockPropertyDescriptor EmailToAddressProperty;

		public static readonly StringBlockPropertyDescriptor EmailCcAddressProperty;

		public static readonly StringBlockPropertyDescriptor EmailBccAddressProperty;

		public static readonly StringBlockPropertyDescriptor EmailFromAddressProperty;

		public static readonly SecureStringBlockPropertyDescriptor EmailPasswordProperty;

		static SendMailBlockDescriptors()
		{
			EmailSentPort = new EventOutPortDescriptor(OPS.K(87517), OPS.K(87544), null);
			EmailFailedPort = new EventOutPortDescriptor(OPS.K(87559), OPS.K(87580), null);
			// Each interchangeable input pairs a string input port with a string property of the
			// same name, which defaults to empty. The input starts out in its port form.
			EmailSubjectPortInterchangeableInputDescriptor = new InterchangeableInputDescriptor(new StringPortDescriptor(OPS.K(87591), OPS.K(87591), PortDirection.In, AllowedPortModes.Both, null, 1, 1), new StringBlockPropertyDescriptor(OPS.K(87591), OPS.K(87591), string.Empty, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(87606), null, Array.Empty<IBlockDataType>()), InterchangeableInputType.Port);
			EmailMessagePortInterchangeableInputDescriptor = new InterchangeableInputDescriptor(new StringPortDescriptor(OPS.K(87639), OPS.K(87639), PortDirection.In, AllowedPortModes.Both, null, 1, 1), new StringBlockPropertyDescriptor(OPS.K(87639), OPS.K(87639), string.Empty, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(87648), null, Array.Empty<IBlockDataType>()), InterchangeableInputType.Port);
			// Encryption defaults to None and the port defaults to 25. SendMailDesignTimeBlock
			// restores this same pairing when encryption is switched back to None.
			EmailServerEncryptionProperty = new EnumBlockPropertyDescriptor<SendMailEncryption>(OPS.K(87675), OPS.K(87675), SendMailEncryption.None, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(87696), OPS.K(87801), Array.Empty<IBlockDataType>());
			EmailServerPortProperty = new Int64BlockPropertyDescriptor(OPS.K(51798), OPS.K(51798), 25L, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(87828), OPS.K(87801), Array.Empty<IBlockDataType>());
			EmailServerProperty = new StringBlockPropertyDescriptor(OPS.K(87883), OPS.K(87883), string.Empty, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(87892), OPS.K(87801), Array.Empty<IBlockDataType>());
			EmailToAddressProperty = new StringBlockPropertyDescriptor(OPS.K(87943), OPS.K(87943), string.Empty, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(87948), OPS.K(87801), Array.Empty<IBlockDataType>());
			EmailCcAddressProperty = new StringBlockPropertyDescriptor(OPS.K(88057), OPS.K(88057), string.Empty, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(87948), OPS.K(87801), Array.Empty<IBlockDataType>());
			EmailBccAddressProperty = new StringBlockPropertyDescriptor(OPS.K(88062), OPS.K(88062), string.Empty, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(87948), OPS.K(87801), Array.Empty<IBlockDataType>());
			EmailFromAddressProperty = new StringBlockPropertyDescriptor(OPS.K(88069), OPS.K(88069), string.Empty, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(88078), OPS.K(87801), Array.Empty<IBlockDataType>());
			// The password has no default value. It carries a password attribute, and
			// SendMailDesignTimeBlock encrypts it when saving and decrypts it when loading.
			EmailPasswordProperty = new SecureStringBlockPropertyDescriptor(OPS.K(88143), OPS.K(88143), null, WorkflowPropertyAccess.DesignTimeRuntimeReadable, OPS.K(88160), OPS.K(87801));
			EmailPasswordProperty.AddAttributes(new BlockPropertyAttribute[]
			{
				new BlockPropertyPasswordAttribute()
			});
			IPortDescriptor[] ports = new IPortDescriptor[]
			{
				EmailSentPort,
				EmailFailedPort
			};
			// The properties are handed to the block type in the order listed in this array.
			BlockPropertyDescriptor[] properties = new BlockPropertyDescriptor[]
			{
				EmailServerEncryptionProperty,
				EmailServerProperty,
				EmailServerPortProperty,
				EmailPasswordProperty,
				EmailFromAddressProperty,
				EmailToAddressProperty,
				EmailCcAddressProperty,
				EmailBccAddressProperty
			};
			InterchangeableInputDescriptor[] inputs = new InterchangeableInputDescriptor[]
			{
				EmailSubjectPortInterchangeableInputDescriptor,
				EmailMessagePortInterchangeableInputDescriptor
			};
			// All three lists go into a TriggerPortBlockType, the type that the trigger-port base
			// of SendMailDesignTimeBlock is built on.
			Type = new TriggerPortBlockType(OPS.K(88239), OPS.K(88266), false, (IList<IPortDescriptor>)ports, (IList<BlockPropertyDescriptor>)properties, (IList<InterchangeableInputDescriptor>)inputs);
		}
	}
}
