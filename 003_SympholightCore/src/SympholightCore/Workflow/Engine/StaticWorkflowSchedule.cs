/*
 * Splits the workflow model's runtime blocks into connected groups called conglomerates and, while
 * this node is master, assigns each group's blocks to a device instance. A loaded show, or a
 * refresh request from a block's schedule info, resets the group numbers. BuildGraph then
 * renumbers them by walking connections, and ScheduleInstanceMasterSchedule assigns devices.
 * Master status follows the cooperative synchronization's type; becoming master subscribes to
 * device-instance changes, which reschedule while a show is loaded. myInstanceBlocks is the shared
 * state, exposed read-only through ScheduleInfoBlocks. StaticWorkflowSchedule is a separate list
 * of block-to-instance pairs whose equality ignores their order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Torverex.Base.Collections;
using Torverex.Base.Utils;
using log4net;
using SympholightCore.ShowManagement.Persistence;
using SympholightCore.Workflow.Model;
using SympholightCore.Cooperation.Management;

namespace SympholightCore.Workflow.Engine
{
	public class StaticWorkflowScheduleModel : IDisposable
	{
		private readonly RuntimeWorkflowModel model;
		private readonly ShowFileManager showFileManager;
		private readonly CooperationManager cooperationManager;
		private readonly ILog logger = LogManager.GetLogger("SympholightCore", "StaticWorkflowScheduleModel");
		/// <summary>
		/// Keyed by runtime block id. A ConglomerateNumber of 0 in an entry means the block has not
		/// been numbered in the current build.
		/// </summary>
		private readonly Dictionary<Guid, ScheduleBlockInfo> myInstanceBlocks = new Dictionary<Guid, ScheduleBlockInfo>();
		/// <summary>
		/// Read-only view over myInstanceBlocks, so entries added later by ConglomerateCheckIn
		/// appear here without rebuilding the view.
		/// </summary>
		public ReadOnlyDictionary<Guid, ScheduleBlockInfo> ScheduleInfoBlocks;
		private readonly StaticWorkflowScheduleDeviceHelper deviceHelper;
		/// <summary>
		/// Highest conglomerate number handed out so far. Numbering starts at 1, which leaves 0
		/// free to mark an unnumbered block.
		/// </summary>
		private uint maxConglomerateNumber;
		/// <summary>
		/// Set only when the ShowFileManager raises ShowLoaded, and cleared when a show is opened
		/// or created. Scheduling is skipped while it is false.
		/// </summary>
		private bool showLoaded;
		private bool isMaster;
		private CooperativeSynchronization cooperation;

		public StaticWorkflowScheduleModel(RuntimeWorkflowModel model, ShowFileManager showFileManager, CooperationManager cooperationManager)
		{
			ScheduleInfoBlocks = new ReadOnlyDictionary<Guid, ScheduleBlockInfo>(myInstanceBlocks);
			this.cooperationManager = cooperationManager;

			showLoaded = false;
			this.model = model;
			deviceHelper = new StaticWorkflowScheduleDeviceHelper(cooperationManager);

			this.showFileManager = showFileManager;
			this.cooperationManager.DataSynchronization.PropertyChanged += HandleDataSynchronizationChanged;
			this.showFileManager.ShowLoaded += HandleShowLoaded;
			this.showFileManager.ShowOpening += HandleShowOpening;
			// ShowCreating reuses HandleShowOpening, so both discard the old schedule infos before
			// a new show arrives.
			this.showFileManager.ShowCreating += HandleShowOpening;
			maxConglomerateNumber = 0;
		}

		public void Dispose()
		{
			showFileManager.ShowLoaded -= HandleShowLoaded;
			if (cooperationManager?.DataSynchronization != null)
			{
				cooperationManager.DataSynchronization.PropertyChanged -= HandleDataSynchronizationChanged;
			}
			if (deviceHelper != null)
			{
				deviceHelper.SympholightInstancesChanged -= HandleSympholightInstancesChanged;
				deviceHelper.Dispose();
			}
			if (cooperation?.SynchronizationType != null)
			{
				cooperation.NotifyInitialized -= HandleNotifyInitialized;
			}

			// ConglomerateCheckIn attached each info's refresh request to HandleShowLoaded, so
			// that handler is detached before the info is disposed.
			foreach (KeyValuePair<Guid, ScheduleBlockInfo> instanceBlock in myInstanceBlocks)
			{
				instanceBlock.Value.NeedsScheduleRefresh -= HandleShowLoaded;
				instanceBlock.Value.Dispose();
			}
			myInstanceBlocks.Clear();
		}

		public bool IsMaster
		{
			get { return isMaster; }
			private set { isMaster = value; }
		}

		public bool GetScheduleBlockInfoByID(Guid blockId, out ScheduleBlockInfo info)
		{
			if (myInstanceBlocks.TryGetValue(blockId, out ScheduleBlockInfo sInfo))
			{
				info = sInfo;
				return true;
			}

			info = null;
			return false;
		}

		/// <summary>
		/// Visits conglomerates 1 to maxConglomerateNumber and sorts each one by what
		/// ConglomerateMasterScheduled reports: one device shared by the group, no device at all,
		/// or conflicting devices.
		/// </summary>
		void ScheduleInstanceMasterSchedule()
		{
			if (IsMaster)
			{
				ResetMasterSchedule();

				// Groups with no device yet are collected here and placed after the loop, once
				// every group with a known device has added its blocks to that device's
				// CalculateBlockCount.
				List<uint> fromConglomerateSchedule = new List<uint>();
				for (uint index = 1; index <= maxConglomerateNumber; index++ )
				{
					Tuple<Guid, bool> deviceGuidTest = ConglomerateMasterScheduled(index);
					if (deviceGuidTest.Item2)
					{
						if (deviceGuidTest.Item1.Equals(Guid.Empty))
						{
							// conglomerate needs to be master scheduled to the least used device
							fromConglomerateSchedule.Add(index);
						}
						else
						{
							// all scheduled instances in conglomerate are the same, 
							// so master schedule this conglomerate to the same instance.
							MasterScheduleFromTheConglomerate(index, deviceGuidTest.Item1);
						}
					}
					else
					{
						// Devices disagree inside this group, so it is rebuilt from a block the
						// user pinned to an instance.
						MasterScheduleFromTheConglomerate(index);
					}
				}

				for (int i = 0; i < fromConglomerateSchedule.Count; i++)
				{
					MasterRedoSchedulingFromTheConglomerate(fromConglomerateSchedule[i]);
				}

				ReCalculateNeedsSync();
			}
		}

		void HandleDataSynchronizationChanged(object sender, ValueChangedEventArgs<SynchronizationBase> e)
		{
			// Only cooperative synchronization values are kept. Any other new value leaves the
			// current cooperation and its subscription as they are.
			CooperativeSynchronization cooperativeSychronizationCooperation = e.NewValue as CooperativeSynchronization;

			if (e.NewValue != null && cooperativeSychronizationCooperation != null)
			{
				cooperation = cooperativeSychronizationCooperation;
				cooperation.NotifyInitialized += HandleNotifyInitialized;
			}
		}

		void HandleNotifyInitialized(object sender, SynchronizationInitializedEventArgs e)
		{
			// The demotion check runs before the promotion check. A synchronization of the master
			// type sets IsMaster and subscribes to instance changes; anything else, including a
			// null sender, clears IsMaster and unsubscribes.
			CooperativeSynchronization cooperativeSychronizationCooperation = sender as CooperativeSynchronization;

			if (IsMaster)
			{
				if (cooperativeSychronizationCooperation?.SynchronizationType != typeof(RuntimeCooperationMasterSync))
				{
					IsMaster = false;
					if (deviceHelper != null)
					{
						deviceHelper.SympholightInstancesChanged -= HandleSympholightInstancesChanged;
					}
				}
			}

			if (cooperativeSychronizationCooperation?.SynchronizationType == typeof(RuntimeCooperationMasterSync))
			{
				IsMaster = true;
				if (deviceHelper != null)
				{
					deviceHelper.SympholightInstancesChanged += HandleSympholightInstancesChanged;
					// Called once straight away, so a show that is already loaded gets scheduled
					// without waiting for the next instance change.
					HandleSympholightInstancesChanged(this, EventArgs.Empty);
				}
			}
		}

		void HandleShowOpening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Also handles ShowCreating. Clearing showLoaded stops instance changes from
			// scheduling against the blocks of the closing show.
			showLoaded = false;
			foreach (KeyValuePair<Guid, ScheduleBlockInfo> instanceBlock in myInstanceBlocks)
			{
				instanceBlock.Value.Dispose();
			}
			myInstanceBlocks.Clear();
		}

		private void HandleSympholightInstancesChanged(object sender, EventArgs e)
		{
			if (showLoaded)
			{
				ScheduleInstanceMasterSchedule();
			}
		}

		void HandleShowLoaded(object sender, EventArgs e)
		{
			// Only the show manager's own event marks the show as loaded. NeedsScheduleRefresh
			// from a block info rebuilds only when a show is already loaded.
			if (sender is ShowFileManager)
			{
				showLoaded = true;
			}
			if (showLoaded)
			{
				// Every number goes back to 0, so BuildGraph treats all blocks as unnumbered and
				// counts conglomerates again from 1.
				maxConglomerateNumber = 0;
				foreach (KeyValuePair<Guid, ScheduleBlockInfo> instanceBlock in myInstanceBlocks)
				{
					instanceBlock.Value.ConglomerateNumber = 0;
				}

				BuildGraph();
				ScheduleInstanceMasterSchedule();
			}
		}

		void ReCalculateNeedsSync()
		{
			foreach (KeyValuePair<Guid, ScheduleBlockInfo> instanceBlock in ScheduleInfoBlocks)
			{
				instanceBlock.Value.CalculateSyncronisationNeeded();
			}
		}

		void ResetMasterSchedule()
		{
			foreach (KeyValuePair<Guid, ScheduleBlockInfo> instanceBlock in ScheduleInfoBlocks)
			{
				instanceBlock.Value.ResetSchedule();
			}
		}

		/// <summary>
		/// Assigns each Unspecified or Dedicated block of the group to deviceGuid and adds one to
		/// that device's CalculateBlockCount per block. With no devices nothing is assigned; with
		/// exactly one, the warning is logged but assignment still goes ahead.
		/// </summary>
		void MasterScheduleFromTheConglomerate(uint indexBlock, Guid deviceGuid)
		{
			if (deviceHelper.DeviceCount.Equals(0))
			{
				// no devices to schedule to quit
				return;
			}

			if (deviceHelper.DeviceCount.Equals(1))
			{
				logger.Warn(StringResourceConstants.StaticScheduleOneSympholightInstanceMessage);
			}

			StaticWorkflowScheduleDevice deviceRef = deviceHelper.GetDeviceByID(deviceGuid);

			if (deviceRef != null)
			{
				foreach (KeyValuePair<Guid, ScheduleBlockInfo> instanceBlock in myInstanceBlocks)
				{
					if ((instanceBlock.Value.ScheduleMode == WorkflowScheduleModes.Unspecified) ||
						(instanceBlock.Value.ScheduleMode == WorkflowScheduleModes.Dedicated))
					{
						if (instanceBlock.Value.ConglomerateNumber.Equals(indexBlock))
						{
							instanceBlock.Value.StaticScheduleInstance = deviceGuid;
							deviceRef.CalculateBlockCount++;
						}
					}
				}
			}
			else
			{
				// If the agreed device is not known to the helper, the group goes to the least
				// used device instead.
				logger.Warn(StringResourceConstants.StaticSchedLolOnDiffInstancesMessage);
				MasterScheduleFromTheConglomerate(indexBlock, deviceHelper.LeastUsedDevice.Id);
			}
		}

		/// <summary>
		/// Scans ScheduleInfoBlocks in enumeration order and starts a chain from the first block of
		/// the group that has a user-set instance. If no block has one, the group gets no
		/// assignment here.
		/// </summary>
		void MasterScheduleFromTheConglomerate(uint indexBlock)
		{
			if (deviceHelper.DeviceCount.Equals(0))
			{
				// no devices to schedule to quit
				return;
			}

			if (deviceHelper.DeviceCount.Equals(1))
			{
				logger.Warn(StringResourceConstants.StaticScheduleOneSympholightInstanceMessage);
			}

			ScheduleBlockInfo userSetBlock = null;
			List<ScheduleBlockInfo> tempInstanceBlocks = ScheduleInfoBlocks.Values.ToList();

			for (int i = 0; i < tempInstanceBlocks.Count; i++)
			{
				if (tempInstanceBlocks[i].ConglomerateNumber.Equals(indexBlock))
				{
					if (!tempInstanceBlocks[i].UserSetScheduleInstance.Equals(Guid.Empty))
					{
						userSetBlock = tempInstanceBlocks[i];
						break;
					}
				}
			}

			if (userSetBlock != null)
			{
				AppendToChain(userSetBlock, userSetBlock.UserSetScheduleInstance);
			}
		}

		/// <summary>
		/// Assigns scheduleInstance to the block, falling back to the least used device when it
		/// names no known device, then follows each port's connected-block list. Neighbours with no
		/// user setting, or the same setting, inherit this instance. A neighbour pinned elsewhere
		/// starts its own chain from its own setting. Blocks already scheduled are skipped.
		/// Example: A is pinned to D1 and connects to B (unset) and C (pinned to D2); B gets D1 and
		/// C gets D2.
		/// </summary>
		void AppendToChain(ScheduleBlockInfo userBlock, Guid scheduleInstance)
		{
			Guid userSetInstance = scheduleInstance;

			if (deviceHelper.GetDeviceByID(scheduleInstance) == null)
			{
				// incorrect deviceInstance setting from user - log and reset to least used
				logger.Error(string.Format(StringResourceConstants.StaticScheduleIncorrectDeviceMessage , userSetInstance));
				userSetInstance = deviceHelper.LeastUsedDevice.Id;
			}

			// Blocks in other schedule modes keep their assignment, but the walk still passes
			// through them to reach their neighbours.
			if ((userBlock.ScheduleMode == WorkflowScheduleModes.Unspecified) || (userBlock.ScheduleMode == WorkflowScheduleModes.Dedicated))
			{
				userBlock.StaticScheduleInstance = userSetInstance;
			}

			foreach (KeyValuePair<string, SchedulePortInfo> port in userBlock.Ports)
			{
				foreach (Guid connectedTo in port.Value.ConnectedToBlockList)
				{
					if (myInstanceBlocks.TryGetValue(connectedTo, out ScheduleBlockInfo scheduleInfo))
					{
						if (scheduleInfo.AlreadyScheduled)
						{
							continue;
						}

						if (scheduleInfo.UserSetScheduleInstance.Equals(userSetInstance) ||
							scheduleInfo.UserSetScheduleInstance.Equals(Guid.Empty))
						{
							AppendToChain(scheduleInfo, userSetInstance);
						}
						else
						{
							// different scheduleInstance - set to the block's own one
							AppendToChain(scheduleInfo, scheduleInfo.UserSetScheduleInstance);
						}
					}
				}
			}

		}

		/// <summary>
		/// Puts the whole group on one device. LeastUsedDevice is read once, so all of the group's
		/// blocks go there whatever their schedule mode, each adding one to that device's
		/// CalculateBlockCount.
		/// </summary>
		void MasterRedoSchedulingFromTheConglomerate(uint indexBlock)
		{
			if (deviceHelper.DeviceCount.Equals(0))
			{
				// no devices to schedule to quit
				return;
			}

			if (deviceHelper.DeviceCount.Equals(1))
			{
				logger.Warn(StringResourceConstants.StaticScheduleOneSympholightInstanceMessage);
			}

			StaticWorkflowScheduleDevice deviceWithMostCapacity = deviceHelper.LeastUsedDevice;

			foreach (KeyValuePair<Guid, ScheduleBlockInfo> instanceBlock in myInstanceBlocks)
			{
				if (instanceBlock.Value.ConglomerateNumber.Equals(indexBlock))
				{
					instanceBlock.Value.StaticScheduleInstance = deviceWithMostCapacity.Id;
					deviceWithMostCapacity.CalculateBlockCount++;
				}
			}
		}

		/// <summary>
		/// Only blocks whose ScheduleInstance is set take part. Example: instances D1, empty, D1
		/// give (D1, true); all empty give (Empty, true); D1 then D2 returns (Empty, false) as soon
		/// as D2 is seen.
		/// </summary>
		Tuple<Guid, bool> ConglomerateMasterScheduled(uint indexBlock)
		{
			// false flag says the instances differ - empty guid means not allocated to any - other Guid means allocated to a particular instance

			Tuple<Guid, bool> result = new Tuple<Guid, bool>(Guid.Empty, false);

			foreach (var instanceBlock in myInstanceBlocks)
			{
				if (instanceBlock.Value.ConglomerateNumber.Equals(indexBlock))
				{
					if (!instanceBlock.Value.ThisBlock.ScheduleInstance.Equals(Guid.Empty))
					{
						if (result.Item1.Equals(Guid.Empty))
						{
							result = new Tuple<Guid, bool>(instanceBlock.Value.ThisBlock.ScheduleInstance, true);
						}
						else if (!result.Item1.Equals(instanceBlock.Value.ThisBlock.ScheduleInstance))
						{
							// all scheduleInstances not the same - redo the static mastering
							return new Tuple<Guid, bool>(Guid.Empty, false);
						}
					}
				}
			}

			if (result.Item1.Equals(Guid.Empty))
			{
				result = new Tuple<Guid, bool>(Guid.Empty, true);
			}

			return result;
		}

		/// <summary>
		/// The number is set before the ports are walked, so IsCheckedIn already reports this block
		/// when a cycle leads back to it.
		/// </summary>
		void ConglomerateCheckIn(RuntimeBlock currentRuntimeBlock)
		{
			if (!myInstanceBlocks.TryGetValue(currentRuntimeBlock.Id, out ScheduleBlockInfo scheduleInfo))
			{
				// A new info's refresh request is wired to HandleShowLoaded, which rebuilds the
				// groups and reschedules everything.
				scheduleInfo = new ScheduleBlockInfo(currentRuntimeBlock, cooperationManager, this);
				myInstanceBlocks.Add(currentRuntimeBlock.Id, scheduleInfo);
				scheduleInfo.NeedsScheduleRefresh += HandleShowLoaded;
			}

			scheduleInfo.ConglomerateNumber = maxConglomerateNumber;

			//recursive check that runs through the entire graph
			HandleRuntimeBlockPorts(currentRuntimeBlock);
		}

		/// <summary>
		/// Follows both in and out connections, so the component is found whichever way the edges
		/// point. Blocks already numbered are skipped, which stops the recursion on cycles.
		/// </summary>
		void HandleRuntimeBlockPorts(RuntimeBlock thisBlock)
		{
			for (int i = 0; i < thisBlock.Ports.Count; i++)
			{
				for (int j = 0; j < thisBlock.Ports[i].Connections.Count; j++)
				{
					// An in-port's connection leads back to the block owning its OutPort; an
					// out-port's connection leads forward to the block owning its InPort.
					if ((thisBlock.Ports[i].PortDescriptor.Direction == PortDirection.In) && 
						(IsCheckedIn(thisBlock.Ports[i].Connections[j].OutPort.Owner.Id) == false))
					{
						ConglomerateCheckIn(thisBlock.Ports[i].Connections[j].OutPort.Owner);
						continue;
					}

					if ((thisBlock.Ports[i].PortDescriptor.Direction == PortDirection.Out) &&
						(IsCheckedIn(thisBlock.Ports[i].Connections[j].InPort.Owner.Id) == false))
					{
						ConglomerateCheckIn(thisBlock.Ports[i].Connections[j].InPort.Owner);
						continue;
					}
				}
			}
		}

		/// <summary>
		/// Each block that is not yet numbered starts a new conglomerate. For example, two
		/// unconnected chains in the model get the numbers 1 and 2.
		/// </summary>
		void BuildGraph()
		{
			foreach (KeyValuePair<Guid, RuntimeBlock> instanceBlock in model.Blocks)
			{
				if (IsCheckedIn(instanceBlock.Key) == false)
				{
					// next conglomerate
					maxConglomerateNumber++;
					ConglomerateCheckIn(instanceBlock.Value);
				}
			}
		}

		/// <summary>
		/// A block without an info counts as not checked in, the same as one whose number is still
		/// 0.
		/// </summary>
		private bool IsCheckedIn(Guid blockId)
		{
			return myInstanceBlocks.TryGetValue(blockId, out ScheduleBlockInfo info) && info.ConglomerateNumber != 0;
		}
	}

	public class StaticWorkflowSchedule
	{
		/// <summary>
		/// Each entry pairs a block id with an instance id, kept in the order added.
		/// </summary>
		internal List<Tuple<Guid, Guid>> scheduleOrder;
		private readonly ILog logger = LogManager.GetLogger("SympholightCore", "StaticWorkflowScheduleModel");

		public StaticWorkflowSchedule()
		{
			scheduleOrder = new List<Tuple<Guid, Guid>>();
		}

		/// <summary>
		/// Appends the pair, duplicates included. If adding throws, the error is logged and false
		/// is returned.
		/// </summary>
		public bool AddScheduleEntry(Guid blockGuid, Guid instanceGuid)
		{
			try
			{
				scheduleOrder.Add(new Tuple<Guid, Guid>(blockGuid, instanceGuid));
				return true;
			}
			catch (System.Exception ex)
			{
				logger.Error(StringResourceStaticSchedule.ScheduleOrderIssueMessage + ex.Message);
				return false;
			}
		}

		public bool Reset()
		{
			scheduleOrder.Clear();
			return true;
		}

		/// <summary>
		/// Two schedules are equal when they have the same number of entries and each entry of the
		/// other is found somewhere in this one, so entry order does not matter. Example:
		/// [(A,X),(B,Y)] equals [(B,Y),(A,X)].
		/// </summary>
		public override bool Equals(object obj)
		{
			bool result = true;

			StaticWorkflowSchedule otherSchedule = (StaticWorkflowSchedule)obj;

			if (otherSchedule != null)
			{
				if (otherSchedule.scheduleOrder.Count != this.scheduleOrder.Count)
				{
					return false;
				}
				for (int i = 0; i < otherSchedule.scheduleOrder.Count; i++)
				{
					if (!this.scheduleOrder.Contains(otherSchedule.scheduleOrder[i]))
					{
						result = false;
						break;
					}
				}
			}

			return result;
		}

		public override int GetHashCode()
		{
			return 43 * FindCount() + FindHashAccumulator();
		}

		int FindCount()
		{
			return scheduleOrder.Count;
		}

		int FindHashAccumulator()
		{
			return scheduleOrder.GetHashCode();
		}

	}
}
