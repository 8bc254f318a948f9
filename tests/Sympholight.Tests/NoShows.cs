using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using SympholightCore.ShowManagement.Persistence;
using Torverex.Contracts.Internal.Content;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Contracts.Internal.ShowManagement.Persistence.FixtureLibrary;
using Torverex.Scripting.Compatibility;

namespace Sympholight.Tests
{
    /// <summary>The show file manager's events only (test double).</summary>
    internal sealed class NoShows : IShowFileManager
    {
        public event EventHandler FixtureLibraryImported { add { } remove { } }
        public event EventHandler PrepareLoad { add { } remove { } }
        public event EventHandler FinishLoad { add { } remove { } }
        public event EventHandler MediaImported { add { } remove { } }
        public event EventHandler PatchImported { add { } remove { } }
        public event CancelEventHandler ShowCreating { add { } remove { } }
        public event EventHandler ShowLoaded { add { } remove { } }
        public event CancelEventHandler ShowOpening { add { } remove { } }
        public event EventHandler ShowSaved { add { } remove { } }
        public string AutoSaveDirectory => null;
        public bool IsMigratedShow => false;
        public IFixtureLibraryManager LibraryManager => null;
        public Guid ShowId => Guid.Empty;
        public string ShowName => null;
        public Guid ShowSavedId => Guid.Empty;
        public DateTime ShowSaveTimestamp => DateTime.MinValue;
        public void CreateNewShow(bool deleteAutoLoadShow = true) { }
        public void FinishImport() { }
        public uint GetShowSessionId() => 0;
        public IList<IMediaLibraryImageItemInternal> GetUsedMediaItems() => null;
        public LoadShowResult LoadFromFile(string filePath) => default(LoadShowResult);
        public LoadShowResult LoadFromStream(Stream stream, bool isShowWithMedia, bool isPatchOnly, string filePath) => default(LoadShowResult);
        public void PrepareForImport() { }
        public void RegisterModel(IEditableModel model) { }
        public void RegisterModelObserver(IModelObserver modelObserver) { }
        public void RegisterModelReader(IPersistentModelReader modelReader) { }
        public void RegisterModelUpdater(IPersistentModelUpdater modelUpdater) { }
        public void RegisterModelWriter(IPersistentModelWriter modelWriter) { }
        public void RegisterShowUpdater(IShowFileUpdater showUpdater) { }
        public bool ReloadShow() => false;
        public bool SaveToStream(Stream stream, bool includeMedia, bool resetShowMigration, IList<object> additionalObjects = null, IList<IEditableModel> modelsToInclude = null, string showFileName = null) => false;
        public void UnregisterModelObserver(IModelObserver modelObserver) { }
        public LoadShowResult ImportPatch(IPersistentShowFile persistentShowFileContent) => default(LoadShowResult);
        public bool UpdatePersistentTemplateModelVersion(int expectedPersistentModelVersion, Type expectedPersistentModelType, ref IPersistentModel persistentModel) => false;
    }
}
