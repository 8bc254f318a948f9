/*
 * Builds workflow blocks and runs a serial runtime block. Several runtime factories look up a
 * design-time block by id, turn its TargetId text into a Guid and construct the matching runtime
 * block; design-time factories create ActionPad control blocks and a DALI group block, each with
 * static hierarchy metadata. RFB receives serial bytes through the bound interface's DataReceived
 * event, decodes them, splits them by a per-port delimiter into the shared queue H, and CA later
 * drains that queue onto output ports. A per-port countdown, decremented on each timer tick,
 * queues the text axl.edf returns for a port when no delimiter arrives in time. IJB and XJB wrap
 * Guid and string identifiers for cooperation affinity persistence.
 */
using System;
using System.Collections.Generic;
using Torverex.Base.Collections;
using Torverex.Base.Data;
using Torverex.Base.Utils;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.Model;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Configuration;
using Torverex.Devices.DeviceManagement;
using Torverex.Devices.Interfaces;
using Torverex.Devices.Interfaces.AnalogIo;
using Torverex.Devices.Interfaces.DigitalInput;
using Torverex.Devices.Interfaces.Dmx;
using Torverex.Devices.Interfaces.Relay;
using Torverex.Devices.Interfaces.Serial;
using Torverex.OldRenderEngine.Rendering.Faders;
using SympholightCore.DaliSL;
using SympholightCore.ShowManagement.Persistence.CooperationModel;
using SympholightCore.Workflow.Blocks.Dali.Model;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
namespace A
{
	/// <summary>
	/// Runtime factory for digital-input blocks, bound to the IDigitalInputInterface repository
	/// handed to the base class.
	/// </summary>
	internal sealed class WKB: ZKB<IDigitalInputInterface>
	{
		public WKB(DevicesManager devicesManager, IDesignTimeWorkflowModel optionalWorkflow, FunctionalInterfaceProvider configuration, FunctionalInterfaceRepository<IDigitalInputInterface> actualInterfaces) : base(QXB.aue, devicesManager, optionalWorkflow, configuration, actualInterfaces)
		{
		}
		/// <summary>
		/// Returns null when no block with runtimeBlockId exists in axh or the block found is not
		/// an MXB, so callers must handle a null result.
		/// </summary>
		internal override RuntimeBlock H(RuntimeWorkflowModel runtimeWorkflowModel, INotifyInitialized optionalRoot, Guid runtimeBlockId, object optionalState, WorkflowScheduleModes scheduleMode, Guid optionalSiblingDesignTimeBlockId)
		{
			DKB block = null;
			MXB designTimeBlock = axh.FindBlockByBlockId(runtimeBlockId) as MXB;
			if (designTimeBlock != null)
			{
				// An empty or null TargetId maps to Guid.Empty; any other text must be a valid
				// Guid string, because the Guid constructor throws FormatException otherwise.
				Guid targetId = string.IsNullOrEmpty(designTimeBlock.TargetId) ? Guid.Empty : new Guid(designTimeBlock.TargetId);
				block = new DKB(runtimeWorkflowModel, optionalRoot, ManufacturedType, axg, axi, awk, runtimeBlockId, optionalState, scheduleMode, optionalSiblingDesignTimeBlockId, targetId);
			}

			return block;
		}
	}

	/// <summary>
	/// Same lookup-then-construct pattern as WKB, but the base class takes no interface repository,
	/// so LKB is built without axi and awk.
	/// </summary>
	internal sealed class RKB: GFB
	{
		public RKB(DevicesManager devicesManager, IDesignTimeWorkflowModel optionalWorkflow, FunctionalInterfaceProvider configuration) : base(ZXB.H, devicesManager, optionalWorkflow, configuration)
		{
		}
		/// <summary>
		/// Returns null unless the id resolves to an LXB design-time block.
		/// </summary>
		internal override RuntimeBlock H(RuntimeWorkflowModel runtimeWorkflowModel, INotifyInitialized optionalRoot, Guid runtimeBlockId, object optionalState, WorkflowScheduleModes scheduleMode, Guid optionalSiblingDesignTimeBlockId)
		{
			LKB block = null;
			LXB designTimeBlock = axh.FindBlockByBlockId(runtimeBlockId) as LXB;
			if (designTimeBlock != null)
			{
				Guid targetId = string.IsNullOrEmpty(designTimeBlock.TargetId) ? Guid.Empty : new Guid(designTimeBlock.TargetId);
				block = new LKB(runtimeWorkflowModel, optionalRoot, ManufacturedType, axg, runtimeBlockId, optionalState, scheduleMode, optionalSiblingDesignTimeBlockId, targetId);
			}

			return block;
		}
	}

	/// <summary>
	/// Runtime factory for DMX blocks; it follows the same lookup, TargetId parse and construction
	/// steps as WKB.
	/// </summary>
	internal sealed class SKB: ZKB<IDmxInterface>
	{
		public SKB(DevicesManager devicesManager, IDesignTimeWorkflowModel optionalWorkflow, FunctionalInterfaceProvider configuration, FunctionalInterfaceRepository<IDmxInterface> actualInterfaces) : base(EKB.H, devicesManager, optionalWorkflow, configuration, actualInterfaces)
		{
		}
		internal override RuntimeBlock H(RuntimeWorkflowModel runtimeWorkflowModel, INotifyInitialized optionalRoot, Guid runtimeBlockId, object optionalState, WorkflowScheduleModes scheduleMode, Guid optionalSiblingDesignTimeBlockId)
		{
			VKB block = null;
			BKB designTimeBlock = axh.FindBlockByBlockId(runtimeBlockId) as BKB;
			if (designTimeBlock != null)
			{
				Guid targetId = string.IsNullOrEmpty(designTimeBlock.TargetId) ? Guid.Empty : new Guid(designTimeBlock.TargetId);
				block = new VKB(runtimeWorkflowModel, optionalRoot, ManufacturedType, axg, axi, awk, runtimeBlockId, optionalState, scheduleMode, optionalSiblingDesignTimeBlockId, targetId);
			}

			return block;
		}
	}

	/// <summary>
	/// Runtime factory for analog I/O blocks, producing XFB instances from JXB design-time blocks.
	/// </summary>
	internal sealed class KFB: ZKB<IAnalogIoInterface>
	{
		public KFB(DevicesManager devicesManager, IDesignTimeWorkflowModel optionalWorkflow, FunctionalInterfaceProvider configuration, FunctionalInterfaceRepository<IAnalogIoInterface> actualInterfaces) : base(PXB.H, devicesManager, optionalWorkflow, configuration, actualInterfaces)
		{
		}
		internal override RuntimeBlock H(RuntimeWorkflowModel runtimeWorkflowModel, INotifyInitialized optionalRoot, Guid runtimeBlockId, object optionalState, WorkflowScheduleModes scheduleMode, Guid optionalSiblingDesignTimeBlockId)
		{
			XFB block = null;
			JXB designTimeBlock = axh.FindBlockByBlockId(runtimeBlockId) as JXB;
			if (designTimeBlock != null)
			{
				Guid targetId = string.IsNullOrEmpty(designTimeBlock.TargetId) ? Guid.Empty : new Guid(designTimeBlock.TargetId);
				block = new XFB(runtimeWorkflowModel, optionalRoot, ManufacturedType, axg, axi, awk, runtimeBlockId, optionalState, scheduleMode, optionalSiblingDesignTimeBlockId, targetId);
			}

			return block;
		}
	}

	/// <summary>
	/// Runtime factory for relay blocks; unlike its siblings it does not pass ManufacturedType to
	/// the UFB constructor.
	/// </summary>
	internal sealed class TFB: ZKB<IRelayInterface>
	{
		public TFB(DevicesManager devicesManager, IDesignTimeWorkflowModel optionalWorkflow, FunctionalInterfaceProvider configuration, FunctionalInterfaceRepository<IRelayInterface> actualInterfaces) : base(IKB.H, devicesManager, optionalWorkflow, configuration, actualInterfaces)
		{
		}
		internal override RuntimeBlock H(RuntimeWorkflowModel runtimeWorkflowModel, INotifyInitialized optionalRoot, Guid runtimeBlockId, object optionalState, WorkflowScheduleModes scheduleMode, Guid optionalSiblingDesignTimeBlockId)
		{
			UFB block = null;
			XKB designTimeBlock = axh.FindBlockByBlockId(runtimeBlockId) as XKB;
			if (designTimeBlock != null)
			{
				Guid targetId = string.IsNullOrEmpty(designTimeBlock.TargetId) ? Guid.Empty : new Guid(designTimeBlock.TargetId);
				block = new UFB(runtimeWorkflowModel, optionalRoot, axg, axi, awk, runtimeBlockId, optionalState, scheduleMode, optionalSiblingDesignTimeBlockId, targetId);
			}

			return block;
		}
	}

	internal partial class RFB: YFB<ISerialInterface>
	{
		private partial class QFB
		{
		}

		/// <summary>
		/// The base timer work runs first; after it, each port whose axl.H and axl.E checks both
		/// pass loses 100 from its countdown H.
		/// </summary>
		protected override void OnTimerElapsed(long eventTimeInMicros)
		{
			base.OnTimerElapsed(eventTimeInMicros);
			if (axk != null && axl != null)
			{
				for (int count = 0; count < axk.Count; count++)
				{
					RFB.QFB connectedSerialPort = axk[count];
					if (axl.H(count) && axl.E(count))
					{
						// With the default timeout of 500 set in EA(int, byte[]), the countdown
						// reaches zero on the fifth qualifying tick.
						connectedSerialPort.H -= 100;
						if (connectedSerialPort.H <= 0)
						{
							// An empty buffer adds no text, so this call only takes EA's countdown
							// branch and queues whatever axl.edf holds for the port.
							EA(count, new byte[0]);
						}
					}
				}
			}
		}
		protected override void OnPropertyChanged(RuntimeBlockProperty property)
		{
			base.OnPropertyChanged(property);
			// Changing this property replaces every port's ring buffer with a new one of the new
			// size, so anything already buffered is dropped. The long value is narrowed to int by
			// the cast.
			if (property.Descriptor == FKB.avc)
			{
				for (int count = 0; count < axk.Count; count++)
				{
					axk[count].dra = new RingBuffer((int)((RuntimeBlockProperty<long>)((object)property)).Value);
				}
			}
		}
		/// <summary>
		/// Only the first entry whose input (drb) or output (E) port equals the removed port is
		/// dropped; the early return keeps the loop from running on after RemoveAt shifts the
		/// indices.
		/// </summary>
		protected override void OnPortRemoved(RuntimePort port)
		{
			base.OnPortRemoved(port);
			for (int count = 0; count < axk.Count; count++)
			{
				RFB.QFB connectedSerialPort = axk[count];
				if (port == connectedSerialPort.drb || port == connectedSerialPort.E)
				{
					axk.RemoveAt(count);
					return;
				}
			}
		}
		protected override void OnTargetIdChanged(string newTargetId, string oldTargetId)
		{
			base.OnTargetIdChanged(newTargetId, oldTargetId);
			BA();
			EA();
		}
		/// <summary>
		/// A valid target rebinds the serial interface. An invalid one unbinds it through BA(null)
		/// and passes IA to EA(Action), which clears the pending message queue H so stale lines are
		/// not published later.
		/// </summary>
		protected override void OnIsTargetValidChanged(bool isTargetValid)
		{
			base.OnIsTargetValidChanged(isTargetValid);
			if (isTargetValid)
			{
				BA();
				EA();
				return;
			}
			BA(null);
			EA(new Action(IA));
		}
		protected override void U(ILiveDevice previousLiveDevice, ILiveDevice currentLiveDevice)
		{
			base.U(previousLiveDevice, currentLiveDevice);
			BA();
			EA();
		}
		/// <summary>
		/// Subscribing before calling EA() means data arriving from the newly connected interface
		/// is routed to EA(object, SerialDataReceivedEventArgs).
		/// </summary>
		protected override void L(ISerialInterface connectedSerialInterface)
		{
			base.L(connectedSerialInterface);
			connectedSerialInterface.DataReceived += this.EA;
			EA();
		}
		/// <summary>
		/// Unsubscribing keeps a disconnected interface from still calling into this block.
		/// </summary>
		protected override void P(ISerialInterface disconnectedSerialInterface)
		{
			base.P(disconnectedSerialInterface);
			disconnectedSerialInterface.DataReceived -= this.EA;
		}
		/// <summary>
		/// Rebinds to the serial interface of the current live device. It first unsubscribes from
		/// and clears any bound interface so the handler is never attached twice, then binds the
		/// first ISerialInterface among the device's functional interfaces. If none is found, no
		/// interface stays bound.
		/// </summary>
		private void BA()
		{
			if (base.EA != null)
			{
				base.EA.DataReceived -= this.EA;
				BA(null);
			}
			if (((FFB)this).EA?.LiveDevice != null)
			{
				IFunctionalInterface[] functionalInterfaces = base.axd.GetFunctionalInterfaces(((FFB)this).EA.LiveDevice);
				if (functionalInterfaces != null)
				{
					for (int count = 0; count < functionalInterfaces.Length; count++)
					{
						ISerialInterface serialInterface = functionalInterfaces[count] as ISerialInterface;
						if (serialInterface != null)
						{
							serialInterface.DataReceived += this.EA;
							BA(serialInterface);
							return;
						}
					}
				}
			}
		}
		private sealed partial class MFB
		{
			public MFB()
			{
			}
			/// <summary>
			/// Records the current queue length so CA can read it after the call made through
			/// EA(Action).
			/// </summary>
			internal void H()
			{
				dri = drj.H.Count;
			}
		}

		private sealed partial class DFB
		{
			public DFB()
			{
			}
			/// <summary>
			/// Removes one queued (port index, text) pair and refreshes the remaining count kept in
			/// the MFB instance.
			/// </summary>
			internal void H()
			{
				drk = drl.drj.H.Dequeue();
				drl.dri = drl.drj.H.Count;
			}
		}

		/// <summary>
		/// Drains the queue one item per EA(Action) call. The count is re-read after each dequeue,
		/// so items queued while the loop runs are also handled before it exits.
		/// </summary>
		private void CA()
		{
			RFB.MFB memoryData = new RFB.MFB();
			memoryData.drj = this;
			memoryData.dri = 0;
			EA(new Action(memoryData.H));
			while (memoryData.dri > 0)
			{
				RFB.DFB toSend = new RFB.DFB();
				toSend.drl = memoryData;
				toSend.drk = null;
				EA(new Action(toSend.H));
				// Items whose port index no longer fits axk, for example after OnPortRemoved, are
				// dequeued but not published.
				if (toSend.drk.Item1 >= 0 && toSend.drk.Item1 < axk.Count)
				{
					RFB.QFB connectedSerialPort = axk[toSend.drk.Item1];
					string pattern = connectedSerialPort.dre.Value;
					// Text is published on the port's output E only when it contains the port's
					// pattern (dre); all other queued text is dropped.
					if (toSend.drk.Item2.Contains(pattern))
					{
						connectedSerialPort.E.SetValueFromOwner(this, toSend.drk.Item2);
					}
				}
			}
		}
		/// <summary>
		/// Sends the string on the input port whose descriptor matches port, using the port's index
		/// and its drc setting. When GetValue reports ignored upstream blocks, the loop stops and
		/// nothing is sent.
		/// </summary>
		private void EA(RuntimePort port, ref List<RuntimeBlock> ignoredUpstreamBlocks)
		{
			for (int count = 0; count < axk.Count; count++)
			{
				RFB.QFB connectedSerialPort = axk[count];
				if (port.PortDescriptor == connectedSerialPort.drb.PortDescriptor)
				{
					string text;
					connectedSerialPort.drb.GetValue(connectedSerialPort.drb, out text, out ignoredUpstreamBlocks);
					if (ignoredUpstreamBlocks != null)
					{
						break;
					}
					base.EA.SendString(count, text, connectedSerialPort.drc.Value);
					return;
				}
			}
		}
		/// <summary>
		/// Matches the port by descriptor just like EA(RuntimePort, ref ...), but converts the text
		/// with BinUtils.StringToBin and appends it to the port's ring buffer dra instead of
		/// sending it.
		/// </summary>
		private void BA(RuntimePort port, ref List<RuntimeBlock> ignoredUpstreamBlocks)
		{
			for (int count = 0; count < axk.Count; count++)
			{
				RFB.QFB connectedSerialPort = axk[count];
				if (port.PortDescriptor == connectedSerialPort.drb.PortDescriptor)
				{
					string text;
					connectedSerialPort.drb.GetValue(connectedSerialPort.drb, out text, out ignoredUpstreamBlocks);
					if (ignoredUpstreamBlocks != null)
					{
						break;
					}
					connectedSerialPort.dra.Add(BinUtils.StringToBin(text, connectedSerialPort.drc.Value));
					return;
				}
			}
		}
		/// <summary>
		/// Handler for the bound interface's DataReceived event; it forwards the port index and raw
		/// bytes from the event args.
		/// </summary>
		private void EA(object sender, SerialDataReceivedEventArgs e)
		{
			EA(e.Port, e.Buffer);
		}
		private sealed partial class WFB
		{
			public WFB()
			{
			}
		}

		private sealed partial class ZFB
		{
			public ZFB()
			{
			}
			internal void H()
			{
				// Queues the piece at index dro of the split result, tagged with the port index,
				// for later publishing by CA.
				drp.H.H.Enqueue(new Tuple<int, string>(drp.drm, drp.drn[dro]));
			}
		}

		private sealed partial class LFB
		{
			public LFB()
			{
			}
			internal void H()
			{
				// Queues the text drq whole, tagged with the port index, when the countdown has
				// run out.
				drr.H.H.Enqueue(new Tuple<int, string>(drr.drm, drq));
			}
		}

		/// <summary>
		/// Decodes bytes for one port, appends them to that port's text buffer in axl and queues
		/// complete pieces. Settings a port leaves unset fall back to an empty delimiter, a maximum
		/// length of 512 and a timeout of 500.
		/// </summary>
		private void EA(int serialPortIndex, byte[] data)
		{
			RFB.WFB write = new RFB.WFB();
			write.H = this;
			write.drm = serialPortIndex;
			if (axl.H(write.drm))
			{
				RFB.QFB connectedSerialPort = axk[write.drm];
				StringEncoding encoding = connectedSerialPort.drd != null ? connectedSerialPort.drd.Value : default(StringEncoding);
				string delimiter = connectedSerialPort.drf != null ? connectedSerialPort.drf.Value : string.Empty;
				int maxLength = connectedSerialPort.drh != null ? (int)connectedSerialPort.drh.Value : 512;
				int timeout = connectedSerialPort.drg != null ? (int)connectedSerialPort.drg.Value : 500;
				string receivedText = TextBufferList.H(data, encoding);
				axl.H(write.drm, receivedText);
				// A non-null result means the buffer could be split. Every element except the last
				// is queued, so if three pieces come back, the first two are queued and the block
				// is scheduled once for each.
				write.drn = axl.H(write.drm, delimiter, maxLength);
				if (write.drn != null)
				{
					RFB.ZFB count = new RFB.ZFB();
					count.drp = write;
					count.dro = 0;
					while (count.dro < count.drp.drn.Length - 1)
					{
						EA(new Action(count.H));
						Owner.ScheduleBlock(this);
						int next = count.dro;
						count.dro = next + 1;
					}
					// Restarts the countdown after delimited data, so the timer path in
					// OnTimerElapsed only fires after a quiet spell.
					connectedSerialPort.H = timeout;
					return;
				}
				// With no split result, text is queued only once the countdown has reached zero;
				// the countdown is then reset to the timeout.
				if (connectedSerialPort.H <= 0)
				{
					RFB.LFB count = new RFB.LFB();
					count.drr = write;
					count.drq = axl.edf(count.drr.drm);
					EA(new Action(count.H));
					connectedSerialPort.H = timeout;
					Owner.ScheduleBlock(this);
				}
			}
		}
		/// <summary>
		/// Drops every queued message that has not yet been published.
		/// </summary>
		private void IA()
		{
			H.Clear();
		}
	}

	/// <summary>
	/// Runtime factory for the serial block RFB; it also passes the design-time block's
	/// PortDescriptorSets so the runtime block can build its per-port entries.
	/// </summary>
	internal sealed class PFB: ZKB<ISerialInterface>
	{
		public PFB(DevicesManager devicesManager, IDesignTimeWorkflowModel optionalWorkflow, FunctionalInterfaceProvider configuration, FunctionalInterfaceRepository<ISerialInterface> actualInterfaces) : base(FKB.avb, devicesManager, optionalWorkflow, configuration, actualInterfaces)
		{
		}
		internal override RuntimeBlock H(RuntimeWorkflowModel runtimeWorkflowModel, INotifyInitialized optionalRoot, Guid runtimeBlockId, object optionalState, WorkflowScheduleModes scheduleMode, Guid optionalSiblingDesignTimeBlockId)
		{
			RFB block = null;
			UKB designTimeBlock = axh.FindBlockByBlockId(runtimeBlockId) as UKB;
			if (designTimeBlock != null)
			{
				Guid targetId = string.IsNullOrEmpty(designTimeBlock.TargetId) ? Guid.Empty : new Guid(designTimeBlock.TargetId);
				block = new RFB(runtimeWorkflowModel, optionalRoot, ManufacturedType, axg, axi, awk, runtimeBlockId, optionalState, designTimeBlock.PortDescriptorSets, scheduleMode, optionalSiblingDesignTimeBlockId, targetId);
			}

			return block;
		}
	}

	internal sealed class GYB: CHB
	{
		/// <summary>
		/// Sets up the shared hierarchy element once per type; every instance passes it to the base
		/// constructor.
		/// </summary>
		static GYB()
		{
			azo = new HierarchyElement(EHC.H(119954), EHC.H(121386), 90, 4, string.Empty, EHC.H(126693), true, true, false);
		}

		/// <summary>
		/// configuration and externalDaliManager are required and throw ArgumentNullException when
		/// null; targetTypes is stored as given.
		/// </summary>
		public GYB(LayoutModel layout, SystemModel configuration, ExternalDaliManager externalDaliManager, IDesignTimeWorkflowModel optionalWorkflow, XAB targetTypes) : base(DaliGroupBlock.Type, DaliBallastFuncSpec.Class, layout, optionalWorkflow, azo)
		{
			azr = configuration ?? throw new ArgumentNullException(EHC.H(62944));
			azq = externalDaliManager ?? throw new ArgumentNullException(EHC.H(126621));
			azp = targetTypes;
		}

		/// <summary>
		/// When the title parses as a Guid and T finds a layout for it, the display name is rebuilt
		/// from the layout name and the block's current display name. Any other title leaves the
		/// default display name.
		/// </summary>
		internal override IDesignTimeBlock H(IDesignTimeWorkflowModel designTimeWorkflowModel, string title, double x, double y, Guid id, Guid linkId, WorkflowScheduleModes scheduleMode, Guid optionalSiblingDesignTimeBlockId)
		{
			DaliGroupDesignTimeBlock block = new DaliGroupDesignTimeBlock(designTimeWorkflowModel, ManufacturedType, title, x, y, id, linkId, azp, azr, azq, scheduleMode, optionalSiblingDesignTimeBlockId);
			if (Guid.TryParse(title, out Guid shElementId))
			{
				Layout layout = T(shElementId);
				if (layout != null)
				{
					block.TargetDisplayName = DesignTimeBlockFactory.CreateBlockTargetDisplayName(layout.Name, block.TargetDisplayName);
				}
			}

			return block;
		}
	}

	/// <summary>
	/// Design-time factory for the color picker control. It and the eight sibling factories below
	/// differ only in descriptor, control class, hierarchy element and block type created.
	/// </summary>
	internal sealed class LUB: DUB
	{
		static LUB()
		{
			bez = new HierarchyElement(EHC.H(132723), EHC.H(132704), 20, 14, string.Empty, EHC.H(132742), true, true, false);
		}

		public LUB(DesignTimeContent designTimeContent, IDesignTimeWorkflowModel optionalWorkflow): base(WUB.H, ApColorPicker.Class, designTimeContent, optionalWorkflow, bez)
		{
		}
		/// <summary>
		/// Each call returns a new ZUB; no lookup or validation is done.
		/// </summary>
		internal override IDesignTimeBlock H(IDesignTimeWorkflowModel designTimeWorkflowModel, string title, double x, double y, Guid id, Guid linkId, WorkflowScheduleModes scheduleMode, Guid optionalSiblingDesignTimeBlockId)
		{
			return new ZUB(designTimeWorkflowModel, ManufacturedType, title, x, y, id, linkId, scheduleMode, optionalSiblingDesignTimeBlockId);
		}
	}

	internal sealed class JUB: DUB
	{
		static JUB()
		{
			bfg = new HierarchyElement(EHC.H(132723), EHC.H(133130), 20, 16, string.Empty, EHC.H(132742), true, true, false);
		}

		public JUB(DesignTimeContent designTimeContent, IDesignTimeWorkflowModel optionalWorkflow): base(RUB.H, ApColorPickerWheel.Class, designTimeContent, optionalWorkflow, bfg)
		{
		}
		internal override IDesignTimeBlock H(IDesignTimeWorkflowModel designTimeWorkflowModel, string title, double x, double y, Guid id, Guid linkId, WorkflowScheduleModes scheduleMode, Guid optionalSiblingDesignTimeBlockId)
		{
			return new PUB(designTimeWorkflowModel, ManufacturedType, title, x, y, id, linkId, scheduleMode, optionalSiblingDesignTimeBlockId);
		}
	}

	internal sealed class SUB: DUB
	{
		static SUB()
		{
			bfk = new HierarchyElement(EHC.H(132723), EHC.H(133232), 20, 12, string.Empty, EHC.H(133257), true, true, false);
		}
		public SUB(DesignTimeContent designTimeContent, IDesignTimeWorkflowModel optionalWorkflow): base(OUB.H, ApIFrame.Class, designTimeContent, optionalWorkflow, bfk)
		{
		}
		internal override IDesignTimeBlock H(IDesignTimeWorkflowModel designTimeWorkflowModel, string title, double x, double y, Guid id, Guid linkId, WorkflowScheduleModes scheduleMode, Guid optionalSiblingDesignTimeBlockId)
		{
			return new VUB(designTimeWorkflowModel, ManufacturedType, title, x, y, id, linkId, scheduleMode, optionalSiblingDesignTimeBlockId);
		}
	}

	internal sealed class ATB: DUB
	{
		static ATB()
		{
			bfo = new HierarchyElement(EHC.H(132723), EHC.H(133486), 20, 6, string.Empty, EHC.H(133497), true, true, false);
		}

		public ATB(DesignTimeContent designTimeContent, IDesignTimeWorkflowModel optionalWorkflow): base(NUB.H, ApImage.Class, designTimeContent, optionalWorkflow, bfo)
		{
		}
		internal override IDesignTimeBlock H(IDesignTimeWorkflowModel designTimeWorkflowModel, string title, double x, double y, Guid id, Guid linkId, WorkflowScheduleModes scheduleMode, Guid optionalSiblingDesignTimeBlockId)
		{
			return new HTB(designTimeWorkflowModel, ManufacturedType, title, x, y, id, linkId, scheduleMode, optionalSiblingDesignTimeBlockId);
		}
	}

	internal sealed class CTB: DUB
	{
		static CTB()
		{
			bfv = new HierarchyElement(EHC.H(132723), EHC.H(133886), 20, 2, string.Empty, EHC.H(133909), true, true, false);
		}

		public CTB(DesignTimeContent designTimeContent, IDesignTimeWorkflowModel optionalWorkflow): base(ETB.H, ApButton.Class, designTimeContent, optionalWorkflow, bfv)
		{
		}
		internal override IDesignTimeBlock H(IDesignTimeWorkflowModel designTimeWorkflowModel, string title, double x, double y, Guid id, Guid linkId, WorkflowScheduleModes scheduleMode, Guid optionalSiblingDesignTimeBlockId)
		{
			return new BTB(designTimeWorkflowModel, ManufacturedType, title, x, y, id, linkId, scheduleMode, optionalSiblingDesignTimeBlockId);
		}
	}

	internal sealed class KTB: DUB
	{
		static KTB()
		{
			bfy = new HierarchyElement(EHC.H(132723), EHC.H(134559), 20, 18, string.Empty, EHC.H(134590), true, true, false);
		}
		public KTB(DesignTimeContent designTimeContent, IDesignTimeWorkflowModel optionalWorkflow): base(ActionPadContentBlockDescriptors.Definition, ApContent.Class, designTimeContent, optionalWorkflow, bfy)
		{
		}
		internal override IDesignTimeBlock H(IDesignTimeWorkflowModel designTimeWorkflowModel, string title, double x, double y, Guid id, Guid linkId, WorkflowScheduleModes scheduleMode, Guid optionalSiblingDesignTimeBlockId)
		{
			return new XTB(designTimeWorkflowModel, ManufacturedType, title, x, y, id, linkId, scheduleMode, optionalSiblingDesignTimeBlockId);
		}
	}

	internal sealed class GTB: DUB
	{
		static GTB()
		{
			bgc = new HierarchyElement(EHC.H(132723), EHC.H(135092), 20, 8, string.Empty, EHC.H(135113), true, true, false);
		}
		public GTB(DesignTimeContent designTimeContent, IDesignTimeWorkflowModel optionalWorkflow): base(FTB.H, ApLabel.Class, designTimeContent, optionalWorkflow, bgc)
		{
		}
		internal override IDesignTimeBlock H(IDesignTimeWorkflowModel designTimeWorkflowModel, string title, double x, double y, Guid id, Guid linkId, WorkflowScheduleModes scheduleMode, Guid optionalSiblingDesignTimeBlockId)
		{
			return new YTB(designTimeWorkflowModel, ManufacturedType, title, x, y, id, linkId, scheduleMode, optionalSiblingDesignTimeBlockId);
		}
	}

	internal sealed class QTB: DUB
	{
		static QTB()
		{
			bgj = new HierarchyElement(EHC.H(132723), EHC.H(135624), 20, 4, string.Empty, EHC.H(135651), true, true, false);
		}

		public QTB(DesignTimeContent designTimeContent, IDesignTimeWorkflowModel optionalWorkflow): base(UTB.H, ApToggleButton.Class, designTimeContent, optionalWorkflow, bgj)
		{
		}
		internal override IDesignTimeBlock H(IDesignTimeWorkflowModel designTimeWorkflowModel, string title, double x, double y, Guid id, Guid linkId, WorkflowScheduleModes scheduleMode, Guid optionalSiblingDesignTimeBlockId)
		{
			return new TTB(designTimeWorkflowModel, ManufacturedType, title, x, y, id, linkId, scheduleMode, optionalSiblingDesignTimeBlockId);
		}
	}

	internal sealed class WTB: DUB
	{
		static WTB()
		{
			bgo = new HierarchyElement(EHC.H(132723), EHC.H(136344), 20, 10, string.Empty, EHC.H(136355), true, true, false);
		}

		public WTB(DesignTimeContent designTimeContent, IDesignTimeWorkflowModel optionalWorkflow): base(MTB.H, ApSlider.Class, designTimeContent, optionalWorkflow, bgo)
		{
		}
		internal override IDesignTimeBlock H(IDesignTimeWorkflowModel designTimeWorkflowModel, string title, double x, double y, Guid id, Guid linkId, WorkflowScheduleModes scheduleMode, Guid optionalSiblingDesignTimeBlockId)
		{
			return new DTB(designTimeWorkflowModel, ManufacturedType, title, x, y, id, linkId, scheduleMode, optionalSiblingDesignTimeBlockId);
		}
	}

	internal class IJB: EJB<Guid>
	{
		public IJB(Guid identifier) : base(identifier)
		{
		}
		internal IJB(string xValue) : base(xValue, new EJB<Guid>.AJB(K))
		{
		}
		/// <summary>
		/// Guid.ToString() uses the default hyphenated form, which K can parse back.
		/// </summary>
		internal override string H()
		{
			return Identifier.ToString();
		}
		/// <summary>
		/// Returns false and leaves Identifier unchanged when the text is not a valid Guid.
		/// </summary>
		internal override bool E(string xValue)
		{
			if (K(xValue, out Guid guid))
			{
				Identifier = guid;
				return true;
			}
			return false;
		}
		private static bool K(string xValue, out Guid identifier)
		{
			return Guid.TryParse(xValue, out identifier);
		}
	}

	/// <summary>
	/// String identifier that accepts any text as it is.
	/// </summary>
	internal sealed class XJB: EJB<string>
	{
		public XJB(string identifier): base(identifier)
		{
		}
		internal override string H()
		{
			return Identifier;
		}
		/// <summary>
		/// Always succeeds, so any text, including empty text, becomes the identifier.
		/// </summary>
		internal override bool E(string xValue)
		{
			Identifier = xValue;
			return true;
		}
		/// <summary>
		/// Persists as a feature affinity that carries this instance's priority and identifier.
		/// </summary>
		internal override PersistentCooperationAffinity I()
		{
			return new PersistentFeatureAffinity
			{
				Priority = Priority,
				Identifier = Identifier
			};
		}
	}
}
