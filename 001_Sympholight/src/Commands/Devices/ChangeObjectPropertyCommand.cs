/*
 * Changes any property of a target object through a caller-supplied getter and setter pair, with
 * undo. The property name is used only in the undo and redo descriptions, so the delegates alone
 * decide what is read and written.
 */
using System;

namespace Sympholight.Commands.Devices
{
	/// <summary>Provides a command for changing an object property.</summary>
	/// <typeparam name="TTargetType">The type of the target object.</typeparam>
	/// <typeparam name="TPropertyType">The type of the property to change.</typeparam>
	public class ChangeObjectPropertyCommand<TTargetType, TPropertyType> : AbstractCommand
	{
		public ChangeObjectPropertyCommand(TTargetType target, string propertyName, TPropertyType value, Func<TTargetType, TPropertyType> propertyGetter, Action<TTargetType, TPropertyType> propertySetter, CommandManager.FocusDelegate focus) : base(focus)
		{
			this._target = target;
			this._propertyName = propertyName;
			this._value = value;
			this._propertyGetter = propertyGetter;
			this._propertySetter = propertySetter;
		}

		public override string GetUndoDescription()
		{
			return A.MF.IQ(282740) + this._propertyName;
		}

		public override string GetRedoDescription()
		{
			return A.MF.IQ(282753) + this._propertyName;
		}

		protected override void ExecuteCore()
		{
			// The old value is read just before each write, so a redo after an outside change
			// records the newer value.
			this._oldValue = this._propertyGetter(this._target);
			this._propertySetter(this._target, this._value);
		}

		protected override void UnExecuteCore()
		{
			// Writes back the value captured by the most recent ExecuteCore, so ExecuteCore must
			// have run first.
			this._propertySetter(this._target, this._oldValue);
		}

		private readonly TPropertyType _value;

		private readonly Action<TTargetType, TPropertyType> _propertySetter;

		private readonly Func<TTargetType, TPropertyType> _propertyGetter;

		private readonly string _propertyName;

		private readonly TTargetType _target;

		private TPropertyType _oldValue;
	}
}
