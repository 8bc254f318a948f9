/*
 * Base for a named layer of a layout that holds engine entities and child layers, with a
 * visibility state and an access state. Setting Visible or Locked to a new value stores it first
 * and then calls the subclass hook that applies it. Only Visible also raises PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using SympholightCore.Arrangement;

using WaveEngine.Framework;

namespace Renbevel.Wave3D.LayoutLayers
{
    public abstract class LayoutLayerBase : ILayoutLayer, IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Access state; only passed to UpdateLock when it changes.
        /// </summary>
        private LayoutLayerAccess locked;
        private LayoutLayerVisible visible;
        /// <summary>
        /// Either a fresh empty list or the caller's list, depending on the constructor.
        /// </summary>
        private readonly IList<ILayoutLayer> children;
        private readonly IList<Entity> entities;
        private readonly Layout layout;
        private readonly string name;

        protected abstract void UpdateLock(LayoutLayerAccess value);
        protected abstract void UpdateVisible(LayoutLayerVisible value);

        /// <summary>
        ///     Initializes a new instance of the LayoutLayerBase class.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="layout"></param>
        /// <param name="entities"></param>
        /// <param name="visible"></param>
        /// <param name="locked"></param>
        protected LayoutLayerBase(string name, Layout layout, IList<Entity> entities, LayoutLayerVisible visible = LayoutLayerVisible.Visible, LayoutLayerAccess locked = LayoutLayerAccess.Unlocked)
        {
            this.name = name;
            this.layout = layout;
            this.entities = entities;

            // This overload gives the layer its own empty child list.
            this.children = new List<ILayoutLayer>();

            this.visible = visible;
            this.locked = locked;
        }

        protected LayoutLayerBase(string name, Layout layout, IList<Entity> entities, IList<ILayoutLayer> children, LayoutLayerVisible visible = LayoutLayerVisible.Visible,
                                  LayoutLayerAccess locked = LayoutLayerAccess.Unlocked)
        {
            this.name = name;
            this.layout = layout;
            this.entities = entities;

            // Stores the caller's list itself, so later changes the caller makes to it show up in
            // Children.
            this.children = children;

            this.visible = visible;
            this.locked = locked;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IList<ILayoutLayer> Children => children;

        public IList<Entity> Entities => entities;

        public Layout Layout => layout;

        public LayoutLayerAccess Locked
        {
            get
            {
                return locked;
            }
            set
            {
                // Setting the same value is a no-op, so UpdateLock runs only on a real change.
                if (locked == value)
                    return;

                locked = value;
                UpdateLock(value);
            }
        }

        public LayoutLayerVisible Visible
        {
            get
            {
                return visible;
            }
            set
            {
                if (visible == value)
                    return;

                // The field is updated before the hook and the event, so handlers reading Visible
                // see the new value.
                visible = value;
                UpdateVisible(value);
                OnPropertyChanged(nameof(Visible));
            }
        }

        public string Name => name;

        protected void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void ToggleVisible()
        {
            // Intermediate and Hidden both become Visible, and Visible becomes Hidden; for
            // example, two calls starting at Intermediate end at Hidden. Values not listed leave
            // the state unchanged.
            switch (visible)
            {
                case LayoutLayerVisible.Intermediate:
                case LayoutLayerVisible.Hidden:
                    this.Visible = LayoutLayerVisible.Visible;
                    break;
                case LayoutLayerVisible.Visible:
                    this.Visible = LayoutLayerVisible.Hidden;
                    break;
            }
        }

        public void ToggleLock()
        {
            // Always throws; lock state can only be changed through the Locked property.
            throw new NotSupportedException();
        }

        public void Dispose()
        {

        }
    }
}
