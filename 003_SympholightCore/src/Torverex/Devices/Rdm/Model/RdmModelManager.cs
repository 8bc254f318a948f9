using System;
using System.Linq;
using Torverex.Devices.Contracts.Internal.Interfaces.Rdm;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Devices.Rdm.Model.RunTimeModel;
using Torverex.Fundamentals.DependencyInjection;

namespace Torverex.Devices.Rdm.Model
{
	/// <summary>
	/// Holds the RDM run-time model. It follows the show's models only to the extent that a new
	/// show keeps what was discovered: the devices on the ports do not change with the show.
	/// </summary>
	[SingletonService(typeof(RdmModelManager))]
	public sealed class RdmModelManager : IModelObserver, IDisposable
	{
		public RdmRunTimeModel RunTimeModel { get; } = new RdmRunTimeModel();

		/// <summary>
		/// Whether the fixture was found on any port.
		/// </summary>
		public bool Contains(RdmIdentifier identifier)
		{
			return RunTimeModel.FindTopologyElements(identifier).Any();
		}

		public void BeforePrepareModelChange()
		{
		}

		public void PrepareModelChange()
		{
		}

		public bool Resynchronize()
		{
			return true;
		}

		public void NotifyResynchronizeCompleted()
		{
		}

		public bool PrepareSaveToStream()
		{
			return true;
		}

		public void NotifySaveToStreamCompleted()
		{
		}

		public void Dispose()
		{
			RunTimeModel.Clear();
		}
	}
}
