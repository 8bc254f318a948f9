using System;
using System.Collections.Generic;

namespace Sympholight.Commands
{
	/// <summary>
	/// Represents a command management class which handles redo and undo stacks.
	/// </summary>
	/// <remarks>
	/// It takes care of all redo and undo operations.
	/// </remarks>
	internal sealed class LinkedListCommandManager
		: INotifyCommandManagerPropertyChanged, IEnumerable<ICommand>
	{
		/// <summary>
		/// LGL is the cursor node: its PreviousCommand is the one to undo and its NextCommand the
		/// one to redo.
		/// </summary>
		public LinkedListCommandManager()
		{
			Reset();
		}



		public DoubleLinkedListNode Head
		{
			get
			{
				return _head;
			}
			set
			{
				_head = value;
			}
		}

		public ICommand LastAction { get; set; }

		public DoubleLinkedListNode LGL
		{
			get
			{
				return lgl;
			}
			set
			{
				if (value != null)
				{
					lgl = value;
				}
				else
				{
					throw new ArgumentNullException("LinkedList can't be null");
				}
			}
		}

		public bool CanRedo
		{
			get
			{
				if (this.LGL.NextCommand != null && this.LGL.NextNode != null)
				{
					return this.LGL.NextCommand.CanExecute();
				}
				return false;
			}
		}

		public bool CanUndo
		{
			get
			{
				if (this.LGL.PreviousCommand != null && this.LGL.PreviousNode != null)
				{
					return this.LGL.PreviousCommand.CanUnExecute();
				}
				return false;
			}
		}

		public int Length { get; set; }


		public event EventHandler CollectionChanged;

		/// <summary>
		/// A new command is linked from the cursor but the cursor does not move; Redo has to run it
		/// and advance. Whatever branch came after the cursor is dropped.
		/// </summary>
		public bool AddCommand(ICommand action)
		{
			var _nextNode = LGL?.PreviousNode;

			if (LGL?.PreviousCommand != null)
			{
				// When the two newest commands are both compound and the older absorbs the newer,
				// the newer slot is given to the new action instead of adding a node.
				if (_nextNode?.PreviousCommand != null &&
					LGL.PreviousCommand is CompoundCommand &&
					_nextNode.PreviousCommand is CompoundCommand &&
					_nextNode.PreviousCommand.TryToMerge(LGL.PreviousCommand))
				{
					LGL = _nextNode;
					Length--;
					LGL.NextCommand = action;
					LGL.NextNode = new DoubleLinkedListNode(action, LGL);

					OnCollectionChanged();
					return true;
				}
				else if (!(LGL.PreviousCommand is CompoundCommand) && LGL.PreviousCommand.TryToMerge(action))
				{
					OnCollectionChanged();
					return true;
				}
			}


			LGL.NextCommand = action;
			LGL.NextNode = new DoubleLinkedListNode(action, LGL);
			return true;
		}

		public void Reset()
		{
			LGL = new DoubleLinkedListNode();
			Head = LGL;
			OnCollectionChanged();
		}

		public IEnumerable<ICommand> GetCommands()
		{
			var item = this.Head;
			// Lists only the commands before the cursor, that is, the ones that can be undone.
			while (item != null && item != this.LGL && item.NextCommand != null)
			{
				yield return item.NextCommand;
				item = item.NextNode;
			}
		}

		/// <summary>
		/// Executes the next command.
		/// </summary>
		/// <exception cref="InvalidOperationException">
		/// Determine if the next command can be executed by checking
		/// the <see cref="CanRedo"/> property.
		/// </exception>
		/// <remarks>
		/// Execution is done using the Execute method of
		/// <see cref="ICommand"/>.
		/// </remarks>
		public void Redo()
		{
			if (CanRedo == false)
			{
				throw new InvalidOperationException("Redo stack is empty");
			}

			// Focus is restored only when repeating a command that already ran, not on its first
			// run.
			if (this.LGL.NextCommand.AlreadyExecutedOnce)
			{
				this.LGL.NextCommand.SetFocus?.Invoke();
			}
			this.LGL.NextCommand.Execute();

			// The cursor advances only after Execute returns, so a throwing command leaves it in
			// place.
			this.LGL = this.LGL.NextNode;
			
			Length++;
			OnCollectionChanged();
		}

		/// <summary>
		/// Undo the previous command.
		/// </summary>
		/// <exception cref="InvalidOperationException">
		/// Determine if the next command can be undone by checking
		/// the <see cref="CanUndo"/> property.
		/// </exception>
		/// <remarks>
		/// Execution is done using the UnExecute method of
		/// <see cref="ICommand"/>.
		/// </remarks>
		public void Undo()
		{
			if (CanUndo == false)
			{
				throw new InvalidOperationException("Undo stack is empty");
			}

			this.LGL.PreviousCommand.SetFocus?.Invoke();
			this.LGL.PreviousCommand.UnExecute();

			// The cursor moves back only after UnExecute has succeeded.
			this.LGL = this.LGL.PreviousNode;
			
			Length--;
			OnCollectionChanged();
		}

		public IEnumerator<ICommand> GetEnumerator()
		{
			return this.GetCommands().GetEnumerator();
		}

		protected void OnCollectionChanged()
		{
			this.CollectionChanged?.Invoke(this, EventArgs.Empty);
		}



		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}



		private DoubleLinkedListNode _head;
		private DoubleLinkedListNode lgl = new DoubleLinkedListNode();
	}
}
