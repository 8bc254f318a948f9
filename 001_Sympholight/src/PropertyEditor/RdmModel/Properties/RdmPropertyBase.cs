/*
 * Base of the property node tree. Each node has a target object, a parent, a read-only view of its
 * children and a refresh event. Passing a parent to the constructor appends the node to that
 * parent's child list. RaisePropertyNeedsRefresh delivers the event on the WPF application
 * dispatcher: it runs at once when the caller is already on that thread and is queued otherwise.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Threading;

namespace Sympholight.PropertyEditor.RdmModel.Properties
{
    public abstract class RdmPropertyBase
    {
        /// <summary>
        /// Only AddChild adds to this list, and nothing here removes from it.
        /// </summary>
        private readonly List<RdmPropertyBase> _childs = new List<RdmPropertyBase>();

        protected RdmPropertyBase(RdmPropertyBase parent, object target)
        {
            // The view is created once and reflects children added later.
            this.Childs = new ReadOnlyCollection<RdmPropertyBase>(_childs);
            this.Target = target;

            if (parent != null)
            {
                parent.AddChild(this);
            }
        }


        public abstract Type ValueType { get; }

       


        /// <summary>
        /// read only list of child elements
        /// </summary>
        public ReadOnlyCollection<RdmPropertyBase> Childs
        {
            get;
        }

        public RdmPropertyBase Parent
        {
            get;
            private set;
        }


        /// <summary>
        /// logical target for data binding. It depends on the implementing classes, what target means for them.
        /// </summary>
        public object Target
        {
            get;
        }


        /// <summary>
        /// default implementation returns always false. overwrite in deriving classes when needed
        /// </summary>
        public virtual bool IsReadOnly
        {
            get
            {
                return false;
            }
        }


        public event EventHandler<PropertyNeedsRefreshEventArgs> PropertyNeedsRefresh;


        public void AddChild(RdmPropertyBase child)
        {
            // There is no duplicate check, so adding the same node twice lists it twice. Adding a
            // node to a second parent changes its Parent but leaves it in the first parent's list.
            child.Parent = this;
            _childs.Add(child);
        }

        protected void RaisePropertyNeedsRefresh(object target = null, bool readonlyStateChanged = false)
        {
            // The handler is copied to a local so that the null check and the call use the same
            // subscriber list.
            EventHandler<PropertyNeedsRefreshEventArgs> eventHandler = PropertyNeedsRefresh;
            // Without a running WPF application, or without subscribers, the refresh is dropped.
            if (eventHandler != null && Application.Current != null)
            {
                Dispatcher dispatcher = Application.Current.Dispatcher;
                if (dispatcher.CheckAccess())
                {
                    eventHandler(this, new PropertyNeedsRefreshEventArgs(target,readonlyStateChanged));
                }
                else
                {
                    // The queued call runs later on the UI thread, using the handlers captured at
                    // the time of raising.
                    dispatcher.BeginInvoke(new Action(delegate ()
                    {
                        eventHandler(this, new PropertyNeedsRefreshEventArgs(target, readonlyStateChanged));

                    }));
                }
            }
        }
    }
}
