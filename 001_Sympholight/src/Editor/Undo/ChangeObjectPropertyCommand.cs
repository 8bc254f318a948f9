using Sympholight.Undo;
using System;

namespace Sympholight.Editor.Undo
{
    /// <summary>
    /// Commands to change a property on the templated <typeparamref name="TTargetType"/> target.
    /// Used for setting values on non-SystemModel and non-Common objects.
    /// </summary>
    /// <typeparam name="TTargetType">The type of the Target for the property change.</typeparam>
    /// <typeparam name="TPropertyType">The type of the Value to set on the target</typeparam>
    public class ChangeObjectPropertyCommand<TTargetType, TPropertyType> : AbstractCommand
    {
        /// <summary>
        /// Initializes a concrete <see cref="ChangeObjectPropertyCommand{TTargetType, TPropertyType}"/> instance.
        /// </summary>
        /// <param name="target">Targeted Object on which the command performs the change.</param>
        /// <param name="propertyName">Property name that will be subject to the change.</param>
        /// <param name="value"> Value to use for the change..</param>
        /// <param name="propertyGetter">Function to obtain the property value.</param>
        /// <param name="propertySetter">Procedure to set a property value on the provided Target.</param>
        /// <param name="focus">Focus parameter</param>
        public ChangeObjectPropertyCommand(TTargetType target, string propertyName, TPropertyType value, Func<TTargetType, TPropertyType> propertyGetter, Action<TTargetType, TPropertyType> propertySetter, CommandManager.FocusDelegate focus)
            : base(focus)
        {
            _target = target;
            _propertyName = propertyName;
            _value = value;
            _propertyGetter = propertyGetter;
            _propertySetter = propertySetter;
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        protected override void ExecuteCore()
        {
            // The getter runs on each execute, so the old value reflects the state just before
            // this run.
            _oldValue = _propertyGetter(_target);
            _propertySetter(_target, _value);
        }

        /// <summary>
        /// Reverts the command.
        /// </summary>
        protected override void UnExecuteCore()
        {
            // The target reference is held directly, not looked up again, so undo acts on the same
            // object even if it has been replaced elsewhere.
            _propertySetter(_target, _oldValue);
        }

        public override String GetUndoDescription()
        {
            return "Changing property " + _propertyName;
        }

        public override String GetRedoDescription()
        {
            return "Changing property " + _propertyName;
        }

        private readonly TTargetType _target;
        private readonly String _propertyName;
        private readonly TPropertyType _value;
        private readonly Func<TTargetType, TPropertyType> _propertyGetter;
        private readonly Action<TTargetType, TPropertyType> _propertySetter;
        private TPropertyType _oldValue;
    }
}
