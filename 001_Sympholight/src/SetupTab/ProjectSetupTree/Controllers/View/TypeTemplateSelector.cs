/*
 * Template selector that picks a data template by the item's runtime type from a list of type and
 * template pairs.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Sympholight.SetupTab.ProjectSetupTree.Controllers.View
{
    public sealed class TypeTemplateSelector : DataTemplateSelector
    {
        #region Constructors

        public TypeTemplateSelector()
        {
            TemplateDefinitions = new List<TypeTemplateDefinition>();
        }

        #endregion

        #region Properties

        public List<TypeTemplateDefinition> TemplateDefinitions { get; set; }

        #endregion

        #region Overridden Methods

        public override DataTemplate? SelectTemplate(object? item, DependencyObject container)
        {
            // Definitions are checked in list order and the first match wins, so a base type
            // listed before a derived type also catches the derived items.
            foreach (TypeTemplateDefinition definition in this.TemplateDefinitions)
            {
                if (definition.Type.IsInstanceOfType(item))
                {
                    return definition.Template;
                }
            }
            // A null item, or one matching no definition, gets null, which leaves the choice to
            // WPF's default template lookup.
            return null;
        }
        #endregion
    }
}
