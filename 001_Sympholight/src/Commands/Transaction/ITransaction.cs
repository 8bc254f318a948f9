using System;

namespace Sympholight.Commands.Transaction
{
	/// <summary>
	/// A multicommand that is open in the command manager: commands recorded while it is open are
	/// gathered in it, and disposing it commits it.
	/// </summary>
	public interface ITransaction : IMultiCommand, IDisposable
	{
		/// <summary>
		/// Whether the transaction was rolled back; an aborted transaction is not recorded.
		/// </summary>
		bool Aborted { get; set; }

		/// <summary>
		/// Whether any command was gathered.
		/// </summary>
		bool HasCommands { get; }

		/// <summary>
		/// Adds a command to the transaction and returns the transaction, so adds can be chained.
		/// </summary>
		new ITransaction Add(ICommand command);

		/// <summary>
		/// Commits the transaction, so that it is recorded as one command.
		/// </summary>
		void Commit();

		/// <summary>
		/// Rolls the transaction back: its commands are undone and it is not recorded.
		/// </summary>
		void Rollback();
	}
}
