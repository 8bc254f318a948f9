using System;
using System.Collections.Generic;
using System.Linq;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Contracts.Internal.Configuration.Accessors;
using Torverex.Devices.Contracts.Internal.Configuration.Attributes;
using Torverex.Devices.Contracts.Internal.Configuration.Descriptors;
using Sympholight.Commands;
using Sympholight.Interfaces.Wave3D.Tools;
using SympholightCore.DaliSL;

namespace Sympholight.PropertyEditor.LayoutModel
{
    /// <summary>
    /// Property-panel view of selected DALI devices: besides the layout values of
    /// <see cref="FixtureSelectionObject"/>, the DALI attributes of the selected devices. A derived
    /// class reads them in <see cref="OnInitializeProperties"/> and follows each change of one of
    /// them in <see cref="OnSystemModelAttributeChanged"/>; the row it names is then refreshed.
    /// </summary>
    public abstract class DaliFixtureSelectionObject : FixtureSelectionObject
    {
        private readonly List<ISystemDevice> devices;
        private readonly HashSet<ISystemModel> observedModels = new HashSet<ISystemModel>();

        protected DaliFixtureSelectionObject(Layout layout, IList<int> itemIndices, bool isGeneric, ICommandManager undoRedoMngr,
            ExternalDaliManager daliManager, ISceneToolManager sceneToolManager, CommandManager.FocusDelegate focus, LayoutGroup selectedGroup)
            : base(layout, itemIndices, isGeneric, undoRedoMngr, sceneToolManager, focus, selectedGroup)
        {
            DaliManager = daliManager;

            // Layout elements carry the IDs of the devices they show.
            var selectedIds = new HashSet<Guid>(itemIndices.Select(i => layout.Elements[i].Id));
            devices = daliManager == null
                ? new List<ISystemDevice>()
                : daliManager.DaliDevices.Where(d => selectedIds.Contains(d.ID)).ToList();

            OnInitializeProperties(devices);

            foreach (var model in devices.Select(d => (ISystemModel)d.Model).Where(m => m != null))
            {
                if (observedModels.Add(model))
                {
                    model.AttributeChanged += OnAttributeChanged;
                }
            }
        }

        protected ExternalDaliManager DaliManager { get; }

        /// <summary>
        /// Reads the values shown for the selected devices.
        /// </summary>
        public abstract void OnInitializeProperties(List<ISystemDevice> devices);

        /// <summary>
        /// Takes over a changed attribute of a selected device and sets <paramref name="name"/> to
        /// the property that shows it.
        /// </summary>
        public abstract void OnSystemModelAttributeChanged(object sender, IAttributeDescriptorBase attributeDescriptor, object value, ref string name);

        /// <summary>
        /// The value all devices share, or null when they differ (or none is selected).
        /// </summary>
        protected static T? AreAllPropertyValueStructsUnique<T>(List<ISystemDevice> devices, AttributeDescriptor<T> descriptor) where T : struct
        {
            var values = devices.Select(d => d.GetAttributeValue(descriptor)).Distinct().Take(2).ToList();
            return values.Count == 1 ? values[0] : (T?)null;
        }

        /// <summary>
        /// The value all devices share, or null when they differ (or none is selected).
        /// </summary>
        protected static T AreAllPropertyValueClassesUnique<T>(List<ISystemDevice> devices, AttributeDescriptor<T> descriptor) where T : class
        {
            var values = devices.Select(d => d.GetAttributeValue(descriptor)).Distinct().Take(2).ToList();
            return values.Count == 1 ? values[0] : null;
        }

        /// <summary>
        /// The system device type all selected devices share, or null when they differ (or none
        /// is selected).
        /// </summary>
        public Torverex.Devices.Contracts.Internal.Configuration.Types.ISystemDeviceType SelectedUniqueDeviceType
        {
            get
            {
                var types = devices.Select(d => d.Type).Distinct().Take(2).ToList();
                return types.Count == 1 ? types[0] : null;
            }
        }

        /// <summary>
        /// The attributes of the selected devices that the descriptor describes.
        /// </summary>
        public IAttributeAccessorBase[] GetAttribCollection(IAttributeDescriptorBase descriptor)
        {
            return devices.Select(d => d.FindAttribute(descriptor)).Where(a => a != null).ToArray();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var model in observedModels)
                {
                    model.AttributeChanged -= OnAttributeChanged;
                }

                observedModels.Clear();
            }

            base.Dispose(disposing);
        }

        private void OnAttributeChanged(object sender, AttributeEventArgs e)
        {
            if (!(e.Attribute?.Owner is ISystemDevice device) || !devices.Contains(device))
            {
                return;
            }

            string name = null;
            OnSystemModelAttributeChanged(sender, e.Attribute.Descriptor, e.Attribute.GetValue(), ref name);
            if (name != null)
            {
                OnPropertyChanged(name);
            }
        }
    }
}
