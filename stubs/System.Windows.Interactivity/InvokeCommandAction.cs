// Stand-in for System.Windows.Interactivity: an action that executes a bound command.
using System.Windows.Input;

namespace System.Windows.Interactivity
{
    /// <summary>Executes Command with CommandParameter when invoked.</summary>
    public class InvokeCommandAction : FrameworkElement
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
            nameof(Command), typeof(ICommand), typeof(InvokeCommandAction));

        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(
            nameof(CommandParameter), typeof(object), typeof(InvokeCommandAction));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        // bindings of the action resolve against the element's data context
        internal void SetBinding(DependencyObject owner)
        {
            if (owner is FrameworkElement element)
            {
                SetBinding(DataContextProperty, new System.Windows.Data.Binding(nameof(DataContext)) { Source = element });
            }
        }

        internal void Invoke(object parameter)
        {
            if (Command != null && Command.CanExecute(CommandParameter))
            {
                Command.Execute(CommandParameter);
            }
        }
    }
}
