/*
 * Migrates a persistent content model from version 3 to 4 by rewriting the preview setting of
 * ActionPad buttons and toggle buttons. UpdateModel edits the model in place and returns the same
 * instance. A model of another type or version passes through untouched, so this updater can be
 * offered any model in a chain of updaters.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Content.ActionPad.Controls.ContentModel;
using SympholightCore.ShowManagement.Persistence.ContentModel;
using Torverex.Content.Model;

namespace SympholightCore.InternalDependencies.PersistentModelUpdate
{
    internal sealed class ContentModelUpdaterV3 : IPersistentModelUpdater
    {
        #region Ctors

        public ContentModelUpdaterV3()
        {
        }

        #endregion

        #region IPersistentModelUpdater members

        public Type GetPersistentModelType()
        {
            return typeof (PersistentContentModel);
        }

        public ReadOnlyCollection<int> GetSupportedPreviousVersions()
        {
            // Only version 3 is accepted, and the result is labelled version 4, so each updater in
            // the chain moves a model up by exactly one version.
            var versions = new List<int> {3};
            return versions.AsReadOnly();
        }

        public IPersistentModel UpdateModel(IPersistentModel previousModel, IList<IPersistentModel> allModels)
        {
            var persistentContentModel = previousModel as PersistentContentModel;
            if (persistentContentModel == null || previousModel.Version != 3)
            {
                return previousModel;
            }

            // The version is raised before the loop, and the model object is edited in place
            // rather than copied.
            persistentContentModel.Version = 4;

            // Rename ActionPad preview mode "Button" to "ApButton"
            for (var i = 0; i < persistentContentModel.ContentObjects.Count; ++i)
            {
                var contentObject = persistentContentModel.ContentObjects[i];
                if (contentObject.Type == ApButton.Type.Identifier || contentObject.Type == ApToggleButton.Type.Identifier)
                {
                    for (var j = 0; j < contentObject.Properties.Count; ++j)
                    {
                        var property = contentObject.Properties[j];
                        if (property.Name == ApButtonSettings.PropertyPreview.Identifier)
                        {
                            var value = property.Value;
                            // Any value beginning with Button in any letter case, such as Button
                            // or BUTTON, becomes the ApButton name. An already renamed value
                            // starts with Ap and is left alone, so a second pass changes nothing.
                            if (value.StartsWith("Button", StringComparison.OrdinalIgnoreCase))
                            {
                                property.Value = ApPreviewMode.ApButton.ToString();
                            }
                        }
                    }
                }
            }

            return previousModel;
        }

        #endregion
    }
}
