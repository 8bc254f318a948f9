using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Ionic.Zip;
using System.Linq;
using SympholightCore.InternalDependencies.PersistentModelUpdate;
using SympholightCore.ShowManagement.Persistence.ContentModel;
using SympholightCore.ShowManagement.Persistence.ScriptModel;
using Torverex.Content.Model;
using SympholightCore.ShowManagement.Persistence.ScriptModel.ScriptUpdaters;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Xunit;

namespace Sympholight.Tests.Shows
{
    public class ShowUpdaterTests
    {
        private static byte[] Zip(params (string Name, string Text)[] entries)
        {
            using (var zip = new ZipFile())
            using (var stream = new MemoryStream())
            {
                foreach (var entry in entries)
                    zip.AddEntry(entry.Name, Encoding.UTF8.GetBytes(entry.Text));
                zip.Save(stream);
                return stream.ToArray();
            }
        }

        private static string Unzip(string base64Zip, string entryName)
        {
            using (var zip = ZipFile.Read(new MemoryStream(Convert.FromBase64String(base64Zip))))
            using (var stream = new MemoryStream())
            {
                zip[entryName].Extract(stream);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        /// <summary>
        /// Version 1 kept the scripts as one archive (the sources by ID and an index of their names);
        /// version 2 keeps each script with its name and its source packed on its own.
        /// </summary>
        [Fact]
        public void ScriptModelVersion1IsUpdatedToOneEntryPerScript()
        {
            var id = Guid.NewGuid();
            var source = "public class Blink { }";
            var index = "<ScriptModel><PersistentScriptModelScript Name=\"Blink\" ID=\"" + id + "\" /></ScriptModel>";
            var model = new PersistentScriptModel
            {
                Version = 1,
                Data = Convert.ToBase64String(Zip(("ScriptModel.xml", index), (id + ".cs", source))),
                Scripts = new List<PersistentScriptModelScript>()
            };
            IPersistentModelUpdater updater = new FillSourceDataScriptUpdaters();

            Assert.Contains(model.Version, updater.GetSupportedPreviousVersions());
            var updated = (PersistentScriptModel)updater.UpdateModel(model, new List<IPersistentModel> { model });

            Assert.Equal(2, updated.Version);
            var script = Assert.Single(updated.Scripts);
            Assert.Equal(id, script.ID);
            Assert.Equal("Blink", script.Name);
            Assert.Equal(source, Unzip(script.Code, id + ".cs"));
            Assert.Equal(string.Empty, updated.ScriptAssembly);
        }
    
        private static PersistentContentObject ContentObject(string type, params (string Name, string Value)[] properties) => new PersistentContentObject
        {
            ID = Guid.NewGuid(),
            Type = type,
            Properties = properties.Select(p => new PersistentContentObjectProperty { Name = p.Name, Value = p.Value }).ToList()
        };

        /// <summary>
        /// Content model 6 kept a sequence's mutex group as a number on the sequence; 7 keeps the
        /// group as an object listing its sequences in order. The sequences of one number get a
        /// group, their positions are numbered from 1 in the order they keep; a sequence with
        /// no group stays as it was and a group without sequences is dropped.
        /// </summary>
        [Fact]
        public void ContentModelVersion6GetsMutexGroupObjects()
        {
            var first = ContentObject(Sequence.Type.Identifier, (Sequence.PropertyExcludeCollection.Identifier, "2"), (Sequence.PropertyMutexPosition.Identifier, "5"));
            var second = ContentObject(Sequence.Type.Identifier, (Sequence.PropertyExcludeCollection.Identifier, "2"));
            var alone = ContentObject(Sequence.Type.Identifier, (Sequence.PropertyExcludeCollection.Identifier, "None"));
            var empty = ContentObject(MutexGroup.Type.Identifier, (MutexGroup.PropertyDescriptorMutexId.Identifier, "7"));
            var model = new PersistentContentModel { Version = 6, ContentObjects = new List<PersistentContentObject> { first, second, alone, empty } };
            // the first step of a start: the updater's logger names its own repository
            Torverex.Base.SympholightInitialization.Initialize();
            IPersistentModelUpdater updater = new ContentModelUpdaterV6();

            var updated = (PersistentContentModel)updater.UpdateModel(model, new List<IPersistentModel> { model });

            Assert.Equal(7, updated.Version);
            Assert.DoesNotContain(empty, updated.ContentObjects);
            var group = Assert.Single(updated.GetContentObjectsOfType(MutexGroup.Type.Identifier));
            Assert.Equal("2", group.GetProperty(MutexGroup.PropertyDescriptorMutexId).Value);
            Assert.Equal("Mutex Group 2", group.GetProperty(BaseContentClass.PropertyDisplayName).Value);
            Assert.Equal(new[] { first.ID.ToString(), second.ID.ToString() }, group.GetProperty(MutexGroup.PropertySequences).Values);
            Assert.Equal("1", first.GetProperty(Sequence.PropertyMutexPosition).Value);
            Assert.Equal("2", second.GetProperty(Sequence.PropertyMutexPosition).Value);
            Assert.Null(alone.GetProperty(Sequence.PropertyMutexPosition));
        }
    
        /// <summary>
        /// Content model 2 let ActionPad buttons and labels target a wildcard group by a "__"
        /// prefix; 3 names the group itself. Without a layout model nothing else changes.
        /// </summary>
        [Fact]
        public void ContentModelVersion2DropsTheWildcardPrefixOfActionPadTargets()
        {
            var button = ContentObject(Torverex.Content.ActionPad.Controls.ContentModel.ApButton.Type.Identifier, ("TargetName", "__All DMX RGB Fixtures"));
            var label = ContentObject(Torverex.Content.ActionPad.Controls.ContentModel.ApLabel.Type.Identifier, ("TargetName", "Stage"));
            var model = new PersistentContentModel { Version = 2, ContentObjects = new List<PersistentContentObject> { button, label } };
            IPersistentModelUpdater updater = new SympholightCore.ShowManagement.Persistence.ContentModelUpdater(new Torverex.Devices.Arrangement.LayoutModel(), new ContentObjectType[0]);

            var updated = (PersistentContentModel)updater.UpdateModel(model, new List<IPersistentModel> { model });

            Assert.Equal(3, updated.Version);
            Assert.Equal("All DMX RGB Fixtures", button.GetProperty("TargetName").Value);
            Assert.Equal("Stage", label.GetProperty("TargetName").Value);
        }

        /// <summary>
        /// An ActionPad control without a target (no TargetName value) is left as it is, and the
        /// other controls are still updated.
        /// </summary>
        [Fact]
        public void ContentModelVersion2KeepsActionPadControlsWithoutTarget()
        {
            var untargeted = ContentObject(Torverex.Content.ActionPad.Controls.ContentModel.ApLabel.Type.Identifier, ("TargetName", null));
            var button = ContentObject(Torverex.Content.ActionPad.Controls.ContentModel.ApButton.Type.Identifier, ("TargetName", "__All DMX RGB Fixtures"));
            var model = new PersistentContentModel { Version = 2, ContentObjects = new List<PersistentContentObject> { untargeted, button } };
            IPersistentModelUpdater updater = new SympholightCore.ShowManagement.Persistence.ContentModelUpdater(new Torverex.Devices.Arrangement.LayoutModel(), new ContentObjectType[0]);

            var updated = (PersistentContentModel)updater.UpdateModel(model, new List<IPersistentModel> { model });

            Assert.Equal(3, updated.Version);
            Assert.Null(untargeted.GetProperty("TargetName").Value);
            Assert.Equal("All DMX RGB Fixtures", button.GetProperty("TargetName").Value);
        }

        /// <summary>
        /// A version 4 layout may have no images or labels (their lists are missing from the
        /// file); it is made visible all the same.
        /// </summary>
        [Fact]
        public void LayoutModelVersion4WithoutImagesOrLabelsIsMadeVisible()
        {
            var item = new SympholightCore.ShowManagement.Persistence.LayoutModel.PersistentLayoutItem();
            var layout = new SympholightCore.ShowManagement.Persistence.LayoutModel.PersistentLayout
            {
                Items = new List<SympholightCore.ShowManagement.Persistence.LayoutModel.PersistentLayoutItem> { item },
                Groups = new List<SympholightCore.ShowManagement.Persistence.LayoutModel.PersistentLayoutGroup>()
            };
            var model = new SympholightCore.ShowManagement.Persistence.LayoutModel.PersistentLayoutModel { Version = 4, Layouts = new List<SympholightCore.ShowManagement.Persistence.LayoutModel.PersistentLayout> { layout } };
            IPersistentModelUpdater updater = new SympholightCore.ShowManagement.Persistence.LayoutModel.NotAllLayersVisibleByDefaultUpdater();

            var updated = (SympholightCore.ShowManagement.Persistence.LayoutModel.PersistentLayoutModel)updater.UpdateModel(model, new List<IPersistentModel> { model });

            Assert.Equal(5, updated.Version);
            Assert.True(item.Preview);
        }
    }
}
