namespace Sympholight.Commands.Transaction
{
	/// <summary>
	/// A transaction of the <see cref="CommandManager"/>: opened on creation, committed on
	/// dispose unless it was committed or rolled back before.
	/// </summary>
	public class Transaction : MultiCommand, ITransaction
	{
		private readonly CommandManager commandManager;

		private Transaction(CommandManager commandManager, string undoDescription, string redoDescription)
			: base(undoDescription, redoDescription)
		{
			this.commandManager = commandManager;
		}

		public bool Aborted { get; set; }

		public bool HasCommands => Count > 0;

		/// <summary>
		/// Creates a transaction and opens it in the manager, so that it receives the commands
		/// recorded from now on.
		/// </summary>
		public static ITransaction Create(CommandManager commandManager, string undoDescription, string redoDescription)
		{
			var transaction = new Transaction(commandManager, undoDescription, redoDescription);
			commandManager.OpenTransaction(transaction);
			return transaction;
		}

		/// <summary>
		/// Adds the command; unless the transaction is delayed the command runs right away, as
		/// commands recorded through the manager do.
		/// </summary>
		public new ITransaction Add(ICommand command)
		{
			base.Add(command);
			if (!IsDelayed && command.CanExecute())
			{
				command.Execute();
			}
			return this;
		}

		public void Commit()
		{
			if (commandManager.RecordingTransaction == this)
			{
				commandManager.CommitTransaction();
			}
		}

		public void Rollback()
		{
			if (commandManager.RecordingTransaction == this)
			{
				commandManager.RollBackTransaction();
			}
		}

		public void Dispose()
		{
			Commit();
		}
	}
}
