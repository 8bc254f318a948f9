/*
 * Pairs a type with the data template that TypeTemplateSelector uses for items of that type.
 */
using System;
using System.Windows;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.View
{
    public sealed class TypeTemplateDefinition
    {
        public Type Type { get; set; }

        public DataTemplate Template { get; set; }
    }
}
