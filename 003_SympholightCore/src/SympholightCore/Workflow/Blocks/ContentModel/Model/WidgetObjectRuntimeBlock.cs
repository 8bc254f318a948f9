/*
 * A runtime block that holds the widget object supplied by its widget property and resolves, on
 * that object, the RuntimeProperty named by the selected parameter's Id. The cache is recomputed
 * whenever the widget or the selection property is set, created or removed, so the two may arrive
 * in any order. Running the block calls PrintWidget and returns true with no blocks to wait for.
 */
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using Torverex.Content.Model;
using SympholightCore.Workflow.Model.Descriptors;
using System;
using System.Collections.Generic;
using SympholightCore.Workflow.Model.DataTypes;
using Torverex.Base.Data;
using Torverex.Contracts.Internal.EventArgs;
using System.Diagnostics.CodeAnalysis;

namespace SympholightCore.Workflow.Blocks.ContentModel.Model
{
    /// <summary>
    /// Runtime block bound to a widget object and one of its properties
    /// </summary>
    internal sealed partial class WidgetObjectRuntimeBlock : ContentRuntimeBlock
    {
        private readonly RuntimeContent contentModel;
        /// <summary>
        /// Held until it is replaced or the block is destroyed; at that point Release is called on
        /// it.
        /// </summary>
        private RuntimeContentObject? designTimeCache;
        /// <summary>
        /// Null until both a widget and a selection whose Id names a property of the widget's class
        /// are known.
        /// </summary>
        private RuntimeProperty cachedParam;
        private StringDescriptionPair? selectedParam;

        protected override void OnDestroy()
        {
            base.OnDestroy();
            designTimeCache?.Release();
            designTimeCache = null;
            this.contentModel.PropertyChanged -= this.OnDesignTimeContentModelPropertyChanged;
        }

        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            if (property.Descriptor == WidgetObjectRuntimeBlockType.PropertyWidget)
            {
                var value = ((RuntimeContentObjectBlockProperty)property).Value;
                // A value identical to the cached one is released at once, so only the cached
                // object is kept. A different value replaces the cache after the old one is
                // released.
                if (value != designTimeCache)
                {
                    designTimeCache?.Release();
                    designTimeCache = value;
                    this.cachedParam = null;
                    // Re-resolves the parameter against the new widget, using the selection
                    // remembered in selectedParam.
                    var p = this.designTimeCache?.Type.ContentClass.GetPropertyDescriptionByIdentifier(this.selectedParam?.Id);
                    if (p != null)
                    {
                        this.cachedParam = this.designTimeCache?.GetProperty(p);
                    }
                }
                else
                {
                    value?.Release();
                }
            }
            else if (property.Descriptor.Identifier == StringResources.PropertyPropretyParamETI_Id)
            {
                // Mirrors OnPropertyCreated. The new selection is stored even when no widget is
                // cached yet, so a later widget change can resolve it.
                this.cachedParam = null;
                this.selectedParam = ((RuntimeBlockProperty<StringDescriptionPair?>)property).Value;
                var p = this.designTimeCache?.Type.ContentClass.GetPropertyDescriptionByIdentifier(((RuntimeBlockProperty<StringDescriptionPair?>)property).Value?.Id);
                if (p != null)
                {
                    this.cachedParam = this.designTimeCache?.GetProperty(p);
                }
            }
        }

        protected override void OnPropertyCreated(RuntimeBlockProperty property)
        {
            base.OnPropertyCreated(property);
            if (property.Descriptor.Identifier == StringResources.PropertyPropretyParamETI_Id)
            {
                this.cachedParam = null;
                this.selectedParam = ((RuntimeBlockProperty<StringDescriptionPair?>)property).Value;
                var p = this.designTimeCache?.Type.ContentClass.GetPropertyDescriptionByIdentifier(((RuntimeBlockProperty<StringDescriptionPair?>)property).Value?.Id);
                if (p != null)
                {
                    this.cachedParam = this.designTimeCache?.GetProperty(p);
                }
            }
        }

        /// <summary>
        /// Removing the selection property forgets both the selection and the resolved property.
        /// </summary>
        protected override void OnPropertyRemoved(RuntimeBlockProperty property)
        {
            base.OnPropertyRemoved(property);

            if (property.Descriptor.Identifier == StringResources.PropertyPropretyParamETI_Id)
            {
                this.cachedParam = null;
                this.selectedParam = null;
            }
        }
        protected override bool RunInternal(object? initiator, object? initiatorDescriptor, RuntimePort? remoteInitiator,
                                            out List<RuntimeBlock>? waitingForBlocks, ref bool blockRequestedReschedule)
        {
            waitingForBlocks = null;
            this.PrintWidget();
            return true;
        }
    }
}
