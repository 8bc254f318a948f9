using System;
using System.Collections.Generic;
using System.Linq;
using SympholightCore.InternalDependencies.PersistentModelUpdate;
using SympholightCore.ShowManagement.Persistence.ContentModel;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.Model.IntensityEffects.Effects;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Xunit;

namespace Sympholight.Tests.ShowManagement
{
    public class ContentModelUpdaterTests
    {
        private static PersistentContentObject ContentObject(string type, params (string Name, string Value)[] properties) => new PersistentContentObject
        {
            ID = Guid.NewGuid(),
            Type = type,
            Properties = properties.Select(p => new PersistentContentObjectProperty { Name = p.Name, Value = p.Value }).ToList()
        };

        /// <summary>
        /// Content model 3 named the ActionPad buttons' preview mode "Button..."; 4 names it
        /// "ApButton". Other preview values stay.
        /// </summary>
        [Fact]
        public void ContentModelVersion3RenamesTheButtonPreviewMode()
        {
            var button = ContentObject(ApButton.Type.Identifier, (ApButtonSettings.PropertyPreview.Identifier, "Button"));
            var toggle = ContentObject(ApToggleButton.Type.Identifier, (ApButtonSettings.PropertyPreview.Identifier, "Active"));
            var model = new PersistentContentModel { Version = 3, ContentObjects = new List<PersistentContentObject> { button, toggle } };
            IPersistentModelUpdater updater = new ContentModelUpdaterV3();

            var updated = (PersistentContentModel)updater.UpdateModel(model, new List<IPersistentModel> { model });

            Assert.Equal(4, updated.Version);
            Assert.Equal(ApPreviewMode.ApButton.ToString(), button.Properties[0].Value);
            Assert.Equal("Active", toggle.Properties[0].Value);
        }

        /// <summary>
        /// Content model 5 plays a running text's size on a scale of 0 to 1: version 4's stored
        /// size is inverted.
        /// </summary>
        [Fact]
        public void ContentModelVersion4InvertsTheRunningTextSize()
        {
            var text = ContentObject(RunningTextEffect.Type.Identifier, (RunningTextEffect.PropertySize.Identifier, "4"));
            var model = new PersistentContentModel { Version = 4, ContentObjects = new List<PersistentContentObject> { text } };
            IPersistentModelUpdater updater = new ContentModelUpdaterV4(null);

            var updated = (PersistentContentModel)updater.UpdateModel(model, new List<IPersistentModel> { model });

            Assert.Equal(5, updated.Version);
            Assert.Equal("0.25", text.Properties[0].Value);
        }
    }
}
