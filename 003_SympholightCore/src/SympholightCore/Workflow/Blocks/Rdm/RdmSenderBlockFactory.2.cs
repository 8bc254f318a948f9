/*
 * Factory for RDM sender design-time blocks. It keeps the RDM manager, the system model resource
 * manager and the design-time thread target given to its constructor, and hands all three to each
 * block it creates. It also passes a static hierarchy entry and the block descriptor to the base
 * factory.
 */
using Torverex.Contracts.Internal.Threading;
using System;
using SympholightCore.Workflow.Blocks.Rdm.Model;
using SympholightCore.Workflow.Model;
using Torverex.Devices.Interfaces.Rdm;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Base.Data;
using SympholightCore.Resources;

namespace SympholightCore.Workflow.Blocks.Rdm
{
	internal sealed partial class RdmSenderBlockFactory : SympholightCore.Workflow.Model.DesignTimeBlockFactory
	{
		#region Properties

		private readonly SympholightRdmManager m_SympholightRdmManager;
		private readonly SystemModelResourceManager m_SystemModelResourceManager;
		private readonly ISynchronizationTarget m_DesignTimeThreadTarget;

		/// <summary>
		/// Always returns false, so the base factory treats this factory's blocks as not
		/// instance-based.
		/// </summary>
		public override bool CreatesInstanceBasedBlocks
		{
			get { return false; }
		}
		#endregion

		#region Construction

		public RdmSenderBlockFactory(
			SympholightRdmManager sympholightRdmManager, SystemModelResourceManager systemModelResourceManager, ISynchronizationTarget designTimeThreadTarget)
			: base(m_BlockDescriptor, m_HierarchyInformation)
		{
			m_SympholightRdmManager = sympholightRdmManager;
			m_SystemModelResourceManager = systemModelResourceManager;
			m_DesignTimeThreadTarget = designTimeThreadTarget;
		}

		/// <summary>
		/// This field is static, so it is initialized before any constructor runs and can be passed
		/// to the base constructor alongside m_BlockDescriptor.
		/// </summary>
		private static readonly HierarchyElement m_HierarchyInformation = new HierarchyElement(
			Strings.GetString("OutputDevicesHierarchyElementName"),
			Strings.GetString("RdmSenderBlockHierarchyName"),
			95,
			12,
			string.Empty,
			Strings.GetString("SympholightManagerLibrary"),
			true,
			true,
			false);


		#endregion

		#region DesignTimeBlockFactory Implementation

		/// <summary>
		/// instanceName is not passed on: the block takes its default name from the resource
		/// strings and gets this factory's three shared services.
		/// </summary>
		internal override IDesignTimeBlock CreateBlockInstance(IDesignTimeWorkflowModel workflowModel, string instanceName, double x, double y, Guid uid, Guid factoryUid, WorkflowScheduleModes mode, Guid instanceUid)
		{
			return new RdmSenderBlock(
				workflowModel, x, y, uid, factoryUid, mode, instanceUid,
				m_SympholightRdmManager, m_SystemModelResourceManager, m_DesignTimeThreadTarget);
		}

		#endregion
	}
}
