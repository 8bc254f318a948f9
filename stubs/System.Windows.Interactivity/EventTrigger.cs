// Stand-in for System.Windows.Interactivity: runs its actions when the element raises the named event.
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows.Markup;

namespace System.Windows.Interactivity
{
    /// <summary>Invokes its actions when the element it is attached to raises the event named by EventName.</summary>
    [ContentProperty("Actions")]
    public class EventTrigger : DependencyObject
    {
        /// <summary>The name of the element's event.</summary>
        public string EventName { get; set; }

        /// <summary>The actions invoked when the event is raised.</summary>
        public Collection<InvokeCommandAction> Actions { get; } = new Collection<InvokeCommandAction>();

        internal void Attach(DependencyObject owner)
        {
            EventInfo eventInfo = owner.GetType().GetEvent(EventName);
            MethodInfo handler = GetType().GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance);
            eventInfo.AddEventHandler(owner, Delegate.CreateDelegate(eventInfo.EventHandlerType, this, handler));
            if (owner is FrameworkElement element)
            {
                foreach (InvokeCommandAction action in Actions)
                {
                    action.SetBinding(owner);
                }
            }
        }

        private void OnEvent(object sender, EventArgs e)
        {
            foreach (InvokeCommandAction action in Actions)
            {
                action.Invoke(e);
            }
        }
    }
}
