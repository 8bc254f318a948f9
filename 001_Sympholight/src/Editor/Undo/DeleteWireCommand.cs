/*
 * Deletes a wire by clearing all incoming connections of its target. On undo, the address editor
 * reconnects the wire from a persistent copy of its ID, chain, source and target, taken in the
 * constructor.
 */
using System;
using Sympholight.Editor;
using Sympholight.Editor.AddressMapping;
using Sympholight.Commands;
using Torverex.Devices.Arrangement;
using SympholightCore.ShowManagement.Persistence.WireModel;

namespace Sympholight.Commands.Wires
{
	public class DeleteWireCommand : AbstractCommand
	{
		private readonly PersistentWire _connection;
		private readonly AddressEditor _editor;
		private readonly Guid _layoutId;
		private readonly LayoutModel _layoutModel;
		private readonly WireModel _model;

		public DeleteWireCommand(Wire wire, AddressEditor editor, WireModel wireModel) : base(editor.SetFocus)
		{
			_connection = new PersistentWire {ID = wire.ID, Chain = wire.ChainID, Source = wire.SourceID, Target = wire.TargetID};
			_editor = editor;
			_model = wireModel;
			_layoutId = wire.Chain.Layout.ID;
			_layoutModel = wire.Chain.Layout.Model;
		}

		protected override void ExecuteCore()
		{
			_model.BeginUpdate();
			_model.ClearIncomingConnections(_connection.Target);
			_model.EndUpdate();
		}

		protected override void UnExecuteCore()
		{
			// The layout is looked up by its ID at undo time rather than held from construction.
			_editor.Connect(_connection, _layoutModel.GetLayout(_layoutId), true);
		}
	}
}
