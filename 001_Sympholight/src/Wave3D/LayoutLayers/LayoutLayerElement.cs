using System;
using System.ComponentModel;

namespace Sympholight.Wave3D.LayoutLayers
{
    /// <summary>
    /// Base of every entry in the layout layer tree: holds its own lock and visibility, derives the
    /// effective (parental) states from the parent chain, stores a changed state through the
    /// subclass and then updates itself.
    /// </summary>
    public abstract class LayoutLayerElement : ILayoutLayerElement
    {
        private readonly ILayoutLayerManager layoutLayerManager;
        private LayoutLayerAccess locked;
        private LayoutLayerVisible visible;

        protected LayoutLayerElement(ILayoutLayerManager layerManager, ILayoutLayer parent = null,
            LayoutLayerVisible visible = LayoutLayerVisible.Visible, LayoutLayerAccess access = LayoutLayerAccess.Unlocked)
        {
            layoutLayerManager = layerManager;
            Parent = parent;
            this.visible = visible;
            locked = access;
        }

        public event EventHandler UpdatedVisible;

        public event EventHandler UpdatedLocked;

        public event PropertyChangedEventHandler PropertyChanged;

        public abstract Guid ID { get; }

        public ILayoutLayer Parent { get; set; }

        public ILayoutLayerManager LayoutLayerManager => layoutLayerManager;

        public LayoutLayerAccess Locked
        {
            get { return locked; }
            set
            {
                if (locked == value)
                    return;
                locked = value;
                StoreLock();
                UpdateLock();
                OnPropertyChanged(nameof(Locked));
            }
        }

        public LayoutLayerVisible Visible
        {
            get { return visible; }
            set
            {
                if (visible == value)
                    return;
                visible = value;
                StoreVisible();
                UpdateVisible();
                OnPropertyChanged(nameof(Visible));
            }
        }

        /// <summary>
        /// Locked when this element or any parent is locked.
        /// </summary>
        public LayoutLayerAccess ParentalLocked
        {
            get
            {
                if (locked == LayoutLayerAccess.Locked || Parent == null)
                    return locked;
                return Parent.ParentalLocked;
            }
        }

        /// <summary>
        /// Hidden when this element or any parent is hidden.
        /// </summary>
        public LayoutLayerVisible ParentalVisible
        {
            get
            {
                if (visible == LayoutLayerVisible.Hidden || Parent == null)
                    return visible;
                return Parent.ParentalVisible;
            }
        }

        public void ToggleVisible()
        {
            Visible = visible == LayoutLayerVisible.Visible ? LayoutLayerVisible.Hidden : LayoutLayerVisible.Visible;
        }

        public void ToggleLock()
        {
            Locked = locked == LayoutLayerAccess.Locked ? LayoutLayerAccess.Unlocked : LayoutLayerAccess.Locked;
        }

        /// <summary>
        /// Writes the element's own lock to the model it stands for.
        /// </summary>
        protected abstract void StoreLock();

        /// <summary>
        /// Writes the element's own visibility to the model it stands for.
        /// </summary>
        protected abstract void StoreVisible();

        public virtual void UpdateLock()
        {
            OnUpdatedLocked();
        }

        public virtual void UpdateVisible()
        {
            OnUpdatedVisible();
        }

        protected void OnUpdatedLocked()
        {
            UpdatedLocked?.Invoke(this, EventArgs.Empty);
            OnPropertyChanged(nameof(ParentalLocked));
        }

        protected void OnUpdatedVisible()
        {
            UpdatedVisible?.Invoke(this, EventArgs.Empty);
            OnPropertyChanged(nameof(ParentalVisible));
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public virtual void Dispose()
        {
        }
    }
}
