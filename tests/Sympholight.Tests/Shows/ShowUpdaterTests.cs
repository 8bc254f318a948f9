using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Ionic.Zip;
using SympholightCore.ShowManagement.Persistence.ScriptModel;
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
    }
}
