using Torverex.Base.Data;
using System;
using System.Collections.Generic;

namespace SympholightCore.Workflow.Blocks.Rdm
{
	internal partial class RdmSenderBlockFactory
	{
		#region Fields

		//All live sender block instances; the first one maintains the shared device list
		private static readonly HashSet<RdmSenderBlock> m_AllRdmControllerSenderBlocks = new HashSet<RdmSenderBlock>();

		//Descriptions for the controller drop downs in the view 
		private static readonly Dictionary<Guid, GuidDescriptionPair> m_ReceiverDeviceNames = new Dictionary<Guid, GuidDescriptionPair>();
		#endregion
	}
}
