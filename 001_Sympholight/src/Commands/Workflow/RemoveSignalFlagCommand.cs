/*
 * Removes a signal flag as an undoable command, either deleting the whole flag from the model or
 * detaching one port from it. The constructor saves the flag and the affected ports in persistent
 * form. ExecuteCore does the removal, and UnExecuteCore reloads the saved ports and reconnects the
 * input ports to an output port through the saved flag id. Each call resolves the model again as
 * the registered sub model for _subModelId, falling back to the parent.
 */
using Sympholight.Common.Utils;
using SympholightCore.Workflow.Model;
using System;
using System.Collections.Generic;
using SympholightCore;
using Torverex.DistributedData;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.ShowManagement.Persistence;
using SympholightCore.ShowManagement.Persistence.WorkflowModel;
using SympholightCore.Workflow.Persistence;

namespace Sympholight.Commands.Workflow
{
    public class RemoveSignalFlagCommand : AbstractCommand
    {
        //親のdesigntimeworkflowmodel
        private readonly IDesignTimeWorkflowModel _glm;
		private readonly PersistentWorkflowSignalFlag _pSignalFlag;
		/// <summary>
		/// Pairs of owning block id and saved port: every port of the flag when the whole flag is
		/// deleted, otherwise only the port passed in.
		/// </summary>
		private readonly List<Tuple<Guid, PersistentWorkflowPort>> _lstBlockIdPPort;
		private readonly bool _deleteSignalFlag;
        private readonly Guid _subModelId;

		/// <summary>
		/// SignalFlagのPortの接続削除を行います.
		/// subModelTemplates削除時にも利用します.
		/// </summary>
		/// <param name="generalModel">親のデザイン時ワークフローモデル</param>
		/// <param name="port">対象ポート</param>
		/// <param name="signalFlagId">対象SignalFlag</param>
		/// <param name="focus">フォーカス先</param>
		public RemoveSignalFlagCommand(IDesignTimeWorkflowModel generalModel, Guid subModelId, IDesignTimePort port, Guid signalFlagId, bool deleteSignalFlag, CommandManager.FocusDelegate focus)
            : base(focus)
		{
			// Arguments are checked before any state is captured; an empty flag id is rejected
			// with ArgumentException.
			if (generalModel == null)
			{
				throw new System.ArgumentNullException(Torlazo.Sympholight.SympholightResources.ERROR_ARGUMENT_GENERAL_MODEL_IS_NULL);
			}

			if (port == null)
			{
				throw new System.ArgumentNullException(Torlazo.Sympholight.SympholightResources.ERROR_ARGUMENT_PORT_IS_NULL);
			}

			if (signalFlagId == Guid.Empty)
			{
				throw new System.ArgumentException(Torlazo.Sympholight.SympholightResources.ERROR_ARGUMENT_SIGNALFLAG_ID_IS_INVALID, Torlazo.Sympholight.SympholightResources.COMMON_ARGUMENT_NAME_SIGNAL_FLAG_ID);
			}

			this._glm = generalModel;
			this._subModelId = subModelId;
			this._deleteSignalFlag = deleteSignalFlag;
			// The flag and ports are saved now, at construction, so undo restores their state from
			// that moment.
			ISignalFlag signalFlag = port.GetSignalFlag(signalFlagId);
			this._pSignalFlag = PersistentModelWriter.SavePersistentSignalFlag(signalFlag);
			this._lstBlockIdPPort = new List<Tuple<Guid, PersistentWorkflowPort>>();
			if (deleteSignalFlag)
			{
				foreach (var p in signalFlag.Ports)
				{
					this._lstBlockIdPPort.Add(new Tuple<Guid, PersistentWorkflowPort>(p.Owner.Id, PersistentModelWriter.SavePersistentPort(p)));
				}
			}
			else
			{
				this._lstBlockIdPPort.Add(new Tuple<Guid, PersistentWorkflowPort>(port.Owner.Id, PersistentModelWriter.SavePersistentPort(port)));
			}
		}

		protected override void ExecuteCore()
		{
			var model = _glm.FindRegisteredModel(_subModelId) ?? _glm;
			if (_deleteSignalFlag)
			{
				model.RemoveSignalFlag(_pSignalFlag.Id);
			}
			else
			{
				// In the detach case only the one recorded port is touched.
				this.GetDesignTimePort(this._lstBlockIdPPort[0].Item1, this._lstBlockIdPPort[0].Item2.Identifier).RemoveSignalFlag(_pSignalFlag.Id);
			}
		}

		protected override void UnExecuteCore()
		{
			var model = _glm.FindRegisteredModel(_subModelId) ?? _glm;
			if (_deleteSignalFlag)
			{
				// The flag is recreated with no ports; the loop below reloads each saved port, and
				// the connections are made afterwards.
				PersistentModelReader.LoadPersistentSignalFlag(model, _pSignalFlag, new List<IDesignTimePort>());
			}

			IDesignTimePort oPort = null;
			var lstIportTmp = new List<IDesignTimePort>();

			for (var i = 0; i < this._lstBlockIdPPort.Count; i++)
			{
				var iPort = this.GetDesignTimePort(this._lstBlockIdPPort[i].Item1, this._lstBlockIdPPort[i].Item2.Identifier);
				iPort.LoadPersistentPort(this._lstBlockIdPPort[i].Item2, null);

				// An output port among the saved ones becomes the source; all others are inputs to
				// reconnect.
				if (iPort.Direction == PortDirection.Out)
				{
					oPort = iPort;
				}
				else
				{
					lstIportTmp.Add(iPort);
				}
			}

			// When no output port was saved, e.g. an input port was detached, the source is the
			// flag's owning port in the model.
			if (oPort == null)
			{
				oPort = model.GetSignalFlag(_pSignalFlag.Id).OwningPort;
				for (var i = 0; i < lstIportTmp.Count; i++)
				{
					oPort.Connect(lstIportTmp[i], _pSignalFlag.Id);
				}
			}
			else
			{
				for (var i = 0; i < lstIportTmp.Count; i++)
				{
					oPort.Connect(lstIportTmp[i], _pSignalFlag.Id);
				}
			}
		}

		/// <summary>
		/// Finds the port by owning block id and identifier in the model resolved at call time.
		/// </summary>
		private IDesignTimePort GetDesignTimePort(Guid blockId, string portIdentifier)
		{
			return (_glm.FindRegisteredModel(this._subModelId) ?? _glm).FindBlockByBlockId(blockId).FindPortByIdentifier(portIdentifier);
		}
	}
}
