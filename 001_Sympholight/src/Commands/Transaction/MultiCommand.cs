using log4net;

namespace Sympholight.Commands.Transaction
{
	/// <summary>
	/// A command that groups several commands together.
	/// 
	/// Useful when an atomic action involves several
	/// commands. The atomic action can be treated by
	/// undo/redo as if it only was one command.
	/// </summary>
	/// <remarks>
	/// Creation of multicommands can be made easy by
	/// using <see cref="MultiCommandBuilder">MultiCommandBuilder.</see>
	/// </remarks>
	/// <seealso cref="MultiCommandBuilder"/>
	public class MultiCommand :
		System.Collections.Generic.List<ICommand>, IMultiCommand
	{
		/// <summary>
		/// Description of the command
		/// </summary>
		private readonly string redoCommandDescription;

		/// <summary>
		/// Description of the command
		/// </summary>
		private readonly string undoCommandDescription;

		/// <summary>
		/// The logger is resolved by the name "General", shared with other users of that name.
		/// </summary>
		private readonly ILog logger = LogManager.GetLogger("General");

		#region metadata

		public MultiCommand(string undoDescription, string redoDescription)
		{
			undoCommandDescription = undoDescription;
			redoCommandDescription = redoDescription;
			IsDelayed = false;
			SetFocus = null;
		}

		private bool isDelayed;

		/// <summary>
		/// Decides whether to execute commands or not upon a call to Execute().
		/// 
		/// If <see cref="IsDelayed"/> is false, the commands will not
		/// be executed by Execute().
		/// </summary>
		public bool IsDelayed
		{
			get
			{
				return isDelayed;
			}
			set
			{
				isDelayed = value;
			}
		}

		private bool alreadyExecutedOnce;

		public bool AlreadyExecutedOnce
		{
			get
			{
				return alreadyExecutedOnce;
			}
			private set
			{
				alreadyExecutedOnce = value;
			}
		}

		/// <summary>
		/// Gets the SetFocus of the first command of this multicommand, or
		/// <c>null</c> if <see cref="MultiCommand.Count"/> is <c>0</c>.
		/// 
		/// The setter does nothing.
		/// </summary>
		public CommandManager.FocusDelegate SetFocus
		{
			get
			{
				// An empty multicommand has no focus target.
				if (Count <= 0)
				{
					return null;
				}
				// Focus follows the first grouped command, whatever later commands would focus.
				return this[0].SetFocus;
			}
			set
			{
				// Do NOTHING !
			}
		}

		/// <summary>
		/// Is a multicommand that was added by <see cref="MultiCommandBuilder"/>.
		/// 
		/// <c>true</c> is only returned if the original multicommand transaction 
		/// had <see cref="Count">Count</see> <c>==</c> <c>1</c>.
		/// </summary>
		private bool allowToMergeWithPrevious;

		/// <summary>
		/// Is a multicommand that was added by <see cref="MultiCommandBuilder"/>.
		/// 
		/// <c>true</c> is only returned if the original multicommand transaction 
		/// had <see cref="Count">Count</see> <c>==</c> <c>1</c>.
		/// </summary>
		public bool AllowToMergeWithPrevious
		{
			get
			{
				return allowToMergeWithPrevious;
			}
			set
			{
				allowToMergeWithPrevious = value;
			}
		}
		#endregion metadata

		#region execution

		public void Execute()
		{
			if (!IsDelayed)
			{
				// The commands already ran when they were recorded; from now on (redo) they run
				// here.
				IsDelayed = true;
				return;
			}
			// Commands run in insertion order; undo reverses it.
			foreach (ICommand c in this)
			{
				c.Execute();
			}
			// Set only after every command ran; an exception in a command leaves it false and the
			// later commands unexecuted.
			AlreadyExecutedOnce = true;
		}

		public void UnExecute()
		{
			// Reversed list for better Unexecution. The order of the commands
			// is important if the Execute() calls need to be turned
			// around. Knowing that, we also need to begin the undo with
			// the last command executed.
			System.Collections.Generic.List<ICommand> reverse =
				new System.Collections.Generic.List<ICommand>(this);

			// Walks from the last command back to the first so each undo sees the state its own
			// execute left.
			for (int i = reverse.Count - 1; i >= 0; --i)
			{
				reverse[i].UnExecute();
			}
		}

		public bool CanExecute()
		{
			// Only the first command is checked; later ones are assumed runnable once it is. An
			// empty group can always execute.
			if (Count > 0)
			{
				return this[0].CanExecute();
			}
			return true;
		}

		public bool CanUnExecute()
		{
			if (Count > 0)
			{
				// Undo starts with the last command, so only its readiness is checked.
				return this[Count - 1].CanUnExecute();
			}
			return true;
		}

		public bool TryToMerge(ICommand followingCommand)
		{
			// Multicommands never absorb a following command, keeping each group a separate undo
			// step.
			return false;
		}

		public string GetUndoDescription()
		{
			return undoCommandDescription;
		}

		public string GetRedoDescription()
		{
			return redoCommandDescription;
		}
		#endregion execution
	}
}
