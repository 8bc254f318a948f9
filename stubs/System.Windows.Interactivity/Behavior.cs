// Stand-in for System.Windows.Interactivity: a behaviour attached to one element of type T.
namespace System.Windows.Interactivity
{
    /// <summary>Adds behaviour to the element it is attached to.</summary>
    public abstract class Behavior<T> : DependencyObject where T : DependencyObject
    {
        /// <summary>The element the behaviour is attached to.</summary>
        protected T AssociatedObject { get; private set; }

        /// <summary>Attaches the behaviour to the element.</summary>
        public void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = (T)dependencyObject;
            OnAttached();
        }

        /// <summary>Detaches the behaviour from its element.</summary>
        public void Detach()
        {
            OnDetaching();
            AssociatedObject = null;
        }

        /// <summary>Called after the behaviour is attached.</summary>
        protected virtual void OnAttached()
        {
        }

        /// <summary>Called when the behaviour is being detached.</summary>
        protected virtual void OnDetaching()
        {
        }
    }
}
