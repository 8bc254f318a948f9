/*
 * Exposes a media video source property to the property grid as a pick-list of the video sources
 * in the current show, reading and displaying the value through the base content accessor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ActiproSoftware.Windows.Controls.PropertyGrid.Primitives;
using Torverex.Content.Model;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.VideoInput.Contracts;
using Torverex.VideoInput.Contracts.Providers;
using Torverex.VideoInput.Contracts.SourcesManagement;
using Sympholight.Commands;
using Sympholight.PropertyEditor.ContentModel.DataAccessors;

namespace A
{
    /// <summary>
    ///     Gets and sets values for a property that is a Media video source.
    /// </summary>
    internal sealed class VideoSourcePropertyDataAccessor : ContentObjectPropertyDataAccesssor
    {
        private readonly List<IVideoSourceDescriptor> videoSourcesInShow;
        private readonly ISystemModel systemModel;
        private readonly IVideoSourceInterfaceTypes videoSourceInterfaceTypes;
        private readonly IVideoSourceDescriptorProvider descriptorProvider;

        public VideoSourcePropertyDataAccessor(DesignTimeProperty property, RuntimeContent runtimeContent, ICommandManager undoRedoManager, CommandManager.FocusDelegate focus,
            IVideoSourcesInShowProvider sourcesInShowProvider, string category = null)
            : base(property, !false, runtimeContent, undoRedoManager, focus, category)

        {
            // Throws InvalidCastException if the property's type is not
            // MediaVideoSourcePropertyType, so this accessor must only be built for such
            // properties.
            var propertyType = (MediaVideoSourcePropertyType)Property.Description.Type;
            systemModel = propertyType.SystemModel;
            videoSourceInterfaceTypes = propertyType.VideoSourceInterfaceTypes;
            descriptorProvider = propertyType.DescriptorProvider;
            // Copies the sources once at construction, so later changes to the show's sources are
            // not reflected in StandardValues.
            this.videoSourcesInShow = new List<IVideoSourceDescriptor>(sourcesInShowProvider.GetVideoSourcesInShow());
        }

        public override bool CanReset => !false;

        public override Type ValueType => typeof(IVideoSourceDescriptor);

        /// <summary>
        /// Together with StandardValues, this restricts the editor to choosing among the copied
        /// show sources.
        /// </summary>
        public override bool IsLimitedToStandardValues => !false;

        public override IEnumerable StandardValues => this.videoSourcesInShow;

        public override string ValueAsString
        {
            // Shows the value's ToString, or null when no value is set.
            get => ValueInternal?.ToString();
            // Setting the value as text always throws InvalidOperationException.
            set => throw new InvalidOperationException();
        }
    }
}
