/*
 * Changes the stored default universe capacity for either the Epix or the other protocol, chosen
 * by isEpix, with undo support. It implements ICommand directly rather than deriving from
 * AbstractCommand. It never merges with other commands, and it always reports that it can execute
 * and undo.
 */
using Torverex.Base.Data;

namespace Sympholight.Commands.Devices
{
    /// <summary>
    /// Provides a comman for changing the default value for creating a new universe.
    /// </summary>
    public class ChangeDefaultUniverseLengthCommand : ICommand
    {

		public ChangeDefaultUniverseLengthCommand(bool isEpix, int newCapacity, ISettingsContainer settingsContainer)
		{
			this._settingsContainer = settingsContainer;
			this._isEpix = isEpix;
			this._newCapacity = newCapacity;
			if (isEpix)
			{
				// The old capacity is read here, at construction, so undo restores the value
				// stored when the command was created, not the value at the moment it ran.
				this._settingsContainer.TryGetValue(A.MF.IQ(102690), out this._oldCapacity, A.OF.IQ(95327));
			}
			else
			{
				this._settingsContainer.TryGetValue(A.MF.IQ(102632), out this._oldCapacity, A.OF.IQ(95331));
			}
			// Always true from construction onward, whether or not Execute has been called.
			this._alreadyExecutedOnce = true;
		}

		public bool AllowToMergeWithPrevious
		{
			get
			{
				return this._allowToMergeWithPrevious;
			}
			set
			{
				this._allowToMergeWithPrevious = value;
			}
		}

        /// <summary>
        /// Gets / sets the focus delegate.
        /// </summary>
		public CommandManager.FocusDelegate SetFocus
		{
			get
			{
				return this._focus;
			}
			set
			{
				this._focus = value;
			}
		}

		public bool AlreadyExecutedOnce
		{
			get
			{
				return this._alreadyExecutedOnce;
			}
		}

		public void Execute()
		{
			// The key is chosen by _isEpix in the same way as in the constructor and UnExecute;
			// all three must pick the same key for undo to restore the right setting.
			this._settingsContainer.SaveSetting(this._isEpix ? A.MF.IQ(102690) : A.MF.IQ(102632), this._newCapacity);
		}

		public void UnExecute()
		{
			this._settingsContainer.SaveSetting(this._isEpix ? A.MF.IQ(102690) : A.MF.IQ(102632), this._oldCapacity);
		}

		public bool CanExecute()
		{
			return true;
		}

		public bool CanUnExecute()
		{
			return true;
		}

		public bool TryToMerge(ICommand followingCommand)
		{
			return false;
		}

		public string GetUndoDescription()
		{
			// The undo text shows the old capacity and the redo text shows the new capacity, each
			// with the protocol label from GetProtocolName.
			return string.Format(A.MF.IQ(282582), this.GetProtocolName(), this._oldCapacity);
		}

		public string GetRedoDescription()
		{
			return string.Format(A.MF.IQ(282663), this.GetProtocolName(), this._newCapacity);
		}

		private string GetProtocolName()
		{
			string result;
			if (this._isEpix)
			{
				result = A.MF.IQ(165121);
			}
			else
			{
				result = A.MF.IQ(105776);
			}
			return result;
		}

		private readonly bool _isEpix;

		private readonly int _newCapacity;

		private readonly int _oldCapacity;

		private readonly ISettingsContainer _settingsContainer;

		private bool _allowToMergeWithPrevious;

		private CommandManager.FocusDelegate _focus;

		private readonly bool _alreadyExecutedOnce;
	}
}
