/*
 * Describes a content-object property whose data type is a ColorFilterBlockProperty and keeps that
 * concrete type available to callers.
 */
using System;
using Torverex.Content.Model;

namespace SympholightCore.Workflow.Model.Descriptors
{
    internal sealed class ColorFilterBlockPropertyDescriptor : BlockPropertyDescriptor<DesignTimeContentObject, RuntimeContentObject>
    {
        private readonly ColorFilterBlockProperty type;

        /// <summary>
        /// Passes null as the initial value, so new design-time instances start without a content
        /// object.
        /// </summary>
        public ColorFilterBlockPropertyDescriptor(string identifier, string displayName, ColorFilterBlockProperty colorFilter, WorkflowPropertyAccess access, string description, string category) : base(identifier, displayName, colorFilter, null, access, description, category)
        {
            type = colorFilter;
        }

        /// <summary>
        /// Hides the base Type with the narrower ColorFilterBlockProperty, and the same object
        /// backs both.
        /// </summary>
        public new ColorFilterBlockProperty Type
        {
            get { return type; }
        }
    }
}
