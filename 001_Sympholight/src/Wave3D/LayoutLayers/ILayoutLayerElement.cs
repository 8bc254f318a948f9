using System;
using System.ComponentModel;

namespace Sympholight.Wave3D.LayoutLayers
{
    /// <summary>
    /// Implementations raise PropertyChanged and are disposable. The documented defaults are
    /// Unlocked and Visible, but only Visible is the enum zero value; default(LayoutLayerAccess) is
    /// Locked, so an implementation has to assign Unlocked itself.
    /// </summary>
    public interface ILayoutLayerElement : IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// UpdatedVisible and UpdatedLocked are plain EventHandler events, separate from
        /// PropertyChanged.
        /// </summary>
        event EventHandler UpdatedVisible;

        event EventHandler UpdatedLocked;

        /// <summary>
        /// Gets the GUID of the ILayoutLayerElement.
        /// </summary>
        Guid ID { get; }

        /// <summary>
        /// Gets or sets a value indicating whether the this layout element is locked [default = <see cref="Sympholight.Wave3D.LayoutLayers.LayoutLayerAccess.Unlocked" />].
        /// </summary>
        LayoutLayerAccess Locked { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the this layout element is visible [default = <see cref="Sympholight.Wave3D.LayoutLayers.LayoutLayerVisible.Visible" />]. 
        /// </summary>
        LayoutLayerVisible Visible { get; set; }

        /// <summary>
        /// Gets a value indicating whether the this layout element is locked by parental lock.
        /// </summary>
        LayoutLayerAccess ParentalLocked { get; }

        /// <summary>
        /// Gets a value indicating whether the this layout element is invisible by parental 'Hidden' value.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [parental hidden]; otherwise, <c>false</c>.
        /// </value>
        LayoutLayerVisible ParentalVisible { get; }

        /// <summary>
        /// Toggles the visible state of this layout element.
        /// </summary>
        void ToggleVisible();

        /// <summary>
        /// Toggles the locked state of this layout element.
        /// </summary>
        void ToggleLock();

        /// <summary>
        /// Updates the visible state of this layout element.
        /// </summary>
        void UpdateVisible();

        /// <summary>
        /// Updates the locked state of this layout element.
        /// </summary>
        void UpdateLock();

        /// <summary>
        /// Gets or sets the parent of this layout element.
        /// </summary>
        ILayoutLayer Parent { get; set; }

        /// <summary>
        /// Manager reachable from any element; read-only here.
        /// </summary>
        ILayoutLayerManager LayoutLayerManager { get; }
    }
}
