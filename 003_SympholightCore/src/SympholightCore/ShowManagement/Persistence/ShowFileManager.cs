using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Torverex.Base.Utils;
using Torverex.Content.MediaLibrary;
using Torverex.Content.Model;
using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.Content;
using Torverex.Contracts.Internal.Engine;
using Torverex.Contracts.Internal.ShowManagement;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Contracts.Internal.ShowManagement.Persistence.FixtureLibrary;
using Torverex.Scripting.Compatibility;
using Ionic.Zip;
using log4net;
using SympholightCore.AppConfiguration;
using SympholightCore.ShowManagement.Persistence.EffectTemplates;
using SympholightCore.ShowManagement.Persistence.FixtureLibrary;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;

namespace SympholightCore.ShowManagement.Persistence
{
    /// <summary>
    /// Central coordinator for show lifetime: every path that replaces the show's content (create,
    /// import, load, patch, reload) ends with observers resynchronized and ids reset or taken from
    /// the file, and every save stamps the ids and version history that a later load reads back.
    /// </summary>
    public class ShowFileManager :
        IShowFileManager
    {
        /// <summary>
        /// Extension for a patch: LoadFromFile routes such files to ImportPatch, which updates the
        /// current models in place instead of replacing the show.
        /// </summary>
        public const string FileExtensionPatchOnly = ".smsp";
        /// <summary>
        /// Extension for a zip archive holding show.smes plus media, effect templates and the
        /// fixture library; a file of this kind loaded from the auto-save folder is deleted after
        /// loading.
        /// </summary>
        public const string FileExtensionWithMedia = ".smsm";
        /// <summary>
        /// Extension for a plain show file without media; any extension other than the patch and
        /// media ones is loaded as plain XML, with the default fixture library imported first.
        /// </summary>
        public const string FileExtensionWithoutMedia = ".smse";

        /// <summary>
        /// Lets ApplyPersistentModels run one loop for both cases: a full load calls
        /// LoadFromPersistentModel, a patch calls UpdateFromPersistentModel; a false return marks
        /// the model as failed.
        /// </summary>
        private delegate bool PersistentModelFunction(IPersistentModelReader reader, IPersistentModel model);

        /// <summary>
        /// Sentinel meaning "never saved": set by the constructor, CreateNewShow, FinishImport and
        /// every failed-load reset, and replaced only by a save of dirty models or by a timestamp
        /// parsed from a loaded file.
        /// </summary>
        public static readonly DateTime
            InvalidSaveDate = new(2000, 1, 1, 0, 0, 0, 0);

        private static readonly ILog
            log = LogManager.GetLogger(
                "ShowFileManager",
                "Play");

        /// <summary>
        /// Not written to inside this class; it is only exposed through NotifyLog.
        /// </summary>
        private static readonly ILog
            notifyLog = LogManager.GetLogger(
                "Notify",
                "Play");

        /// <summary>
        /// Supplies the time for save timestamps and the fallback save time when a loaded file's
        /// timestamp does not parse.
        /// </summary>
        private readonly IDateTimeProvider dateTimeProvider;

        /// <summary>
        /// Imports effect templates from a media archive and adds exported templates to the entry
        /// dictionary when saving with media.
        /// </summary>
        private readonly EffectTemplateArchive effectTemplateFileManager;

        /// <summary>
        /// Only used to raise FireLibraryChanged after all archive imports succeed.
        /// </summary>
        private readonly MediaManager mediaManager;

        private readonly ModelLifetimeManager modelLifetimeManager;

        /// <summary>
        /// Imports media from a zip archive and, when saving, produces the dictionary of entry name
        /// to stream that becomes the archive; a null dictionary means media export failed.
        /// </summary>
        private readonly PackageManager packageManager;

        /// <summary>
        /// VisualizeError(false) is called at the end of create, import and successful load paths,
        /// and also in some error handlers.
        /// </summary>
        private readonly IPlatformFeatures platformFeatures;

        /// <summary>
        /// Builds the list of media items that are packaged when a show is saved with media.
        /// </summary>
        private readonly UsedMediaItemsCollector usedMediaItemsCollector;

        /// <summary>
        /// Paused while models are replaced during a full load or a patch and resumed afterwards,
        /// including on the error paths of the private LoadFromStream.
        /// </summary>
        private readonly WorkflowScheduler workflowScheduler;

        /// <summary>
        /// May be null; the ShowId setter uses it only through null-conditional calls to re-root
        /// two runtime factories.
        /// </summary>
        private readonly RuntimeWorkflowModel runtimeWorkflowModel;

        /// <summary>
        /// Versioned application-data folder named AutoSave; each full load copies its data here,
        /// while CreateNewShow and PrepareForImport delete the whole folder.
        /// </summary>
        private readonly string autoSaveDirectory;

        /// <summary>
        /// Fixture library handler; it is created here, so FixtureLibraryImported subscriptions
        /// always reach this instance.
        /// </summary>
        private readonly IFixtureLibraryManager libraryManager;

        /// <summary>
        /// Notified in registration order; that order also sets which observers are rolled back
        /// when PrepareSaveToStream fails part way.
        /// </summary>
        private readonly List<IModelObserver> modelObservers =
            new List<IModelObserver>();

        /// <summary>
        /// Matched to models by exact runtime type in FindModelReader; the first registered match
        /// wins.
        /// </summary>
        private readonly List<IPersistentModelReader> modelReaders =
            new List<IPersistentModelReader>();

        /// <summary>
        /// Registration order is the order in which ApplyPersistentModels loads models and in which
        /// they are cleared.
        /// </summary>
        private readonly List<IEditableModel> editableModels =
            new List<IEditableModel>();

        /// <summary>
        /// Per-model migration steps; for each version step, the first registered updater whose
        /// type and previous-version list fit the data is used.
        /// </summary>
        private readonly List<IPersistentModelUpdater> modelUpdaters =
            new List<IPersistentModelUpdater>();

        /// <summary>
        /// Matched to models by exact runtime type in FindModelWriter; a model without a writer is
        /// left out of the saved file.
        /// </summary>
        private readonly List<IPersistentModelWriter> modelWriters =
            new List<IPersistentModelWriter>();

        /// <summary>
        /// File-level migrations applied by UpdateShowFile until the file reaches show-file version
        /// 2.
        /// </summary>
        private readonly List<IShowFileUpdater> showUpdaters =
            new List<IShowFileUpdater>();

        /// <summary>
        /// History of application versions that saved the show: replaced from the file on load,
        /// cleared on CreateNewShow, and extended by AddShowFileVersion on every save.
        /// </summary>
        private readonly List<PersistentShowFileVersion> showFileVersions =
            new List<PersistentShowFileVersion>();

        /// <summary>
        /// True only while LoadFromFile loads a file that already sits in the auto-save folder, so
        /// the private LoadFromStream can read that file stream instead of copying it into the same
        /// folder.
        /// </summary>
        private bool isLoadingAutoSave;

        private Guid showId;

        /// <summary>
        /// Set to true by UpdatePersistentModelVersion whenever a model updater runs during load or
        /// patch; cleared by create, import, each full load and, on request, by a successful save.
        /// </summary>
        private bool isMigratedShow;

        /// <summary>
        /// Path of the loaded or saved show, the placeholder "(filepath not specified)" when a
        /// stream load had no path, or null for a new or failed show.
        /// </summary>
        private string showName;

        /// <summary>
        /// Guid.Empty for a show that was never saved; a new Guid is drawn by each save in which an
        /// included model is dirty.
        /// </summary>
        private Guid showSavedId;

        private DateTime showSaveTimestamp;

        /// <summary>
        /// Builds the media, effect template and fixture library helpers itself from the passed
        /// dependencies; registration of models and observers happens afterwards through the
        /// Register methods.
        /// </summary>
        public ShowFileManager(
            ModelLifetimeManager modelLifetimeManager,
            IPathHelper pathHelper,
            DesignTimeContent designTimeContent,
            PackageManager packageManager,
            MediaManager mediaManager,
            IDateTimeProvider dateTimeProvider,
            IPlatformFeatures platformFeatures,
            WorkflowScheduler workflowScheduler,
            RuntimeWorkflowModel runtimeWorkflowModel,
            IFixtureDeviceTypeRegistration fixtureDeviceTypeRegistration)
        {
            this.modelLifetimeManager = modelLifetimeManager;
            this.packageManager = packageManager;
            this.mediaManager = mediaManager;
            usedMediaItemsCollector = new UsedMediaItemsCollector(designTimeContent);
            effectTemplateFileManager = new EffectTemplateArchive(pathHelper);
            libraryManager = new FixtureLibraryManager(
                pathHelper,
                modelLifetimeManager.SystemModel,
                fixtureDeviceTypeRegistration);
            this.dateTimeProvider = dateTimeProvider;
            this.platformFeatures = platformFeatures;
            this.workflowScheduler = workflowScheduler;
            this.runtimeWorkflowModel = runtimeWorkflowModel;
            // The path is resolved once here, so AutoSaveDirectory stays fixed for the lifetime of
            // this object.
            autoSaveDirectory = pathHelper.GetPath(
                RootPathKind.ApplicationData,
                VersionedPath.Versioned,
                new[] { "AutoSave" });
            // ShowId stays Guid.Empty until CreateNewShow, FinishImport or a load assigns one.
            ShowSaveTimestamp = InvalidSaveDate;
        }

        /// <summary>
        /// Subscriptions are forwarded to the fixture library manager, so handlers are stored there
        /// and fire when it imports a library.
        /// </summary>
        public event EventHandler FixtureLibraryImported
        {
            add => LibraryManager.LibraryImported += value;
            remove => LibraryManager.LibraryImported -= value;
        }

        /// <summary>
        /// Raised with null arguments at the start of each full load, before scheduling is paused.
        /// </summary>
        public event EventHandler
            PrepareLoad;

        /// <summary>
        /// Raised with null arguments once when a full load ends, whether it succeeded, failed to
        /// copy into the auto-save folder, or threw while parsing and applying models.
        /// </summary>
        public event EventHandler
            FinishLoad;

        /// <summary>
        /// Raised after media, effect templates and fixture library of an archive were all
        /// imported, just before the embedded show is parsed.
        /// </summary>
        public event EventHandler
            MediaImported;

        /// <summary>
        /// Raised only when ImportPatch ends with Success.
        /// </summary>
        public event EventHandler
            PatchImported;

        /// <summary>
        /// Cancelable; CreateNewShow and PrepareForImport stop when a handler sets Cancel, and
        /// ReloadShow raises it as well.
        /// </summary>
        public event CancelEventHandler
            ShowCreating;

        public event EventHandler
            ShowLoaded;

        /// <summary>
        /// Cancelable; raised only for non-patch loads through the public LoadFromStream, before
        /// anything is read from the stream.
        /// </summary>
        public event CancelEventHandler
            ShowOpening;

        /// <summary>
        /// Raised after the XML was written successfully, even when the private save is part of a
        /// media archive that is written afterwards.
        /// </summary>
        public event EventHandler
            ShowSaved;

        public static ILog Log => log;

        public static ILog NotifyLog => notifyLog;

        public string AutoSaveDirectory => autoSaveDirectory;

        public bool IsMigratedShow
        {
            get => isMigratedShow;
            private set => isMigratedShow = value;
        }

        public IFixtureLibraryManager
            LibraryManager => libraryManager;

        /// <summary>
        /// When the id changes, the runtime variable-name factory and the engine factory are
        /// re-rooted under "ShowId\{id}" and "Engines\{id}", so runtime data is kept per show;
        /// assigning the current value does nothing.
        /// </summary>
        public virtual Guid ShowId
        {
            get => showId;
            private set
            {
                if (showId == value)
                {
                    return;
                }

                showId = value;

                // If the factory is missing or of another type, the cast yields null and the
                // variable-name path is left unchanged.
                var runtimeVarNameModelFactory = runtimeWorkflowModel?.FindFactory(
                    RuntimeVarNameModelFactory.FactoryName) as
                    RuntimeEngineScriptResourceFactory;

                runtimeVarNameModelFactory?.SetToPathFromRootPath(
                    $"ShowId\\{showId}");

                if (runtimeWorkflowModel?.FindFactory(EngineModelFactory.FactoryName) is
                    EngineModelFactory engineModelFactory)
                {
                    engineModelFactory.SetToPathFromRootPath(
                        $"Engines\\{showId}");
                }
            }
        }

        public string ShowName
        {
            get => showName;
            private set => showName = value;
        }

        public virtual Guid ShowSavedId
        {
            get => showSavedId;
            private set => showSavedId = value;
        }

        public DateTime ShowSaveTimestamp
        {
            get => showSaveTimestamp;
            private set => showSaveTimestamp = value;
        }

        /// <summary>
        /// Replaces the current show with an empty one: observers are prepared, models cleared and
        /// resynchronized, the default fixture library imported and fresh ids assigned, then
        /// ShowLoaded is raised.
        /// </summary>
        public void CreateNewShow(bool deleteAutoLoadShow = true)
        {
            var showCreating = ShowCreating;

            if (showCreating != null)
            {
                var cancelEventArgs = new CancelEventArgs();

                showCreating(
                    this,
                    cancelEventArgs);

                if (cancelEventArgs.Cancel)
                {
                    return;
                }
            }

            // Exceptions while deleting are swallowed, so creation continues even if files remain
            // in the auto-save folder.
            if (deleteAutoLoadShow)
            {
                try
                {
                    if (Directory.Exists(AutoSaveDirectory))
                    {
                        Directory.Delete(AutoSaveDirectory, true);
                    }
                }
                catch (Exception)
                {
                }
            }

            IsMigratedShow = false;

            // The new show starts with an empty version history; its first save appends the
            // running version.
            showFileVersions.Clear();

            // Every observer gets BeforePrepareModelChange before any of them gets
            // PrepareModelChange.
            for (var index = 0;
                index < modelObservers.Count;
                ++index)
            {
                modelObservers[index].BeforePrepareModelChange();
            }

            for (var index = 0;
                index < modelObservers.Count;
                ++index)
            {
                modelObservers[index].PrepareModelChange();
            }

            DesignTimeWorkflowModel designTimeWorkflowModel = null;

            // Workflow scheduling is paused while the models are cleared and resumed after the
            // new ids are set. Only the first DesignTimeWorkflowModel is paused.
            foreach (var editableModel in editableModels)
            {
                if (editableModel is DesignTimeWorkflowModel workflowModel)
                {
                    workflowModel.PauseScheduling();
                    designTimeWorkflowModel = workflowModel;

                    break;
                }
            }

            // Models are cleared only after all observers were prepared.
            foreach (var editableModel in editableModels)
            {
                editableModel.Clear();
            }

            // NotifyResynchronizeCompleted is sent only if every observer reports a successful
            // resynchronization.
            var synchronizedChanges = ResynchronizeChanges();

            // Dirty flags are reset after resynchronizing, so changes made while clearing and
            // resynchronizing do not mark the new show as modified.
            foreach (var editableModel in editableModels)
            {
                editableModel.IsDirty = false;
            }

            LibraryManager.ImportDefaultLibrary();

            ShowName = null;

            // A new id re-roots the runtime factories through the ShowId setter before scheduling
            // resumes.
            ShowId = Guid.NewGuid();

            ShowSavedId = Guid.Empty;

            ShowSaveTimestamp = InvalidSaveDate;

            // Scheduling resumes only after the new ids are in place.
            designTimeWorkflowModel?.ResumeScheduling();

            ShowLoaded?.Invoke(
                this,
                EventArgs.Empty);

            platformFeatures.VisualizeError(false);

            // Forces a full garbage collection once the old models have been cleared.
            GC.Collect();

            Log.Info("Show created.");
        }

        /// <summary>
        /// Completes the sequence begun by PrepareForImport: it neither clears models nor resets
        /// dirty flags, so the content present when it is called is kept as a new, never-saved show
        /// with a fresh id.
        /// </summary>
        public void FinishImport()
        {
            var synchronizedChanges = ResynchronizeChanges();

            ShowName = null;

            ShowId = Guid.NewGuid();

            ShowSavedId = Guid.Empty;

            ShowSaveTimestamp = InvalidSaveDate;

            ShowLoaded?.Invoke(
                this,
                EventArgs.Empty);

            GC.Collect();

            platformFeatures.VisualizeError(false);
        }

        /// <summary>
        /// Packs four bytes of the id's byte array into one value, byte 13 highest and byte 6
        /// lowest; for example bytes 13, 1, 9 and 6 holding 0x12, 0x34, 0x56 and 0x78 give
        /// 0x12345678. Guid.Empty gives 0.
        /// </summary>
        public virtual uint GetShowSessionId()
        {
            var byteArray = ShowId.ToByteArray();

            return (uint)byteArray[13] << 24 | (uint)byteArray[1] << 16 |
                   (uint)byteArray[9] << 8 | byteArray[6];
        }

        /// <summary>
        /// Returns the media items the collector finds in the design-time content; SaveToStream
        /// packages exactly these when saving with media.
        /// </summary>
        public IList<IMediaLibraryImageItemInternal>
            GetUsedMediaItems()
        {
            return usedMediaItemsCollector.GetUsedMediaItems();
        }

        /// <summary>
        /// Opens a show file, chooses archive, patch or plain handling from its extension, and
        /// deletes a media archive afterwards if it was loaded from the auto-save folder.
        /// </summary>
        public LoadShowResult LoadFromFile(string filePath)
        {
            // A null, empty or missing path returns FailureAccessingStream without raising any
            // event.
            if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
            {
                var loadShowResult =
                    LoadShowResult.MissingReferencedModelData;
                var fileInfo = new FileInfo(filePath);
                var flag = false;

                // Exact string comparison of full directory names; a path that differs only in
                // case or by a trailing separator is not treated as an auto-save file.
                if (fileInfo.Directory?.FullName ==
                    AutoSaveDirectory)
                {
                    isLoadingAutoSave = true;
                    flag = true;
                }
                
                // ReadWrite sharing lets the file stay open here while it is used by the private
                // LoadFromStream.
                using (var fileStream =
                       new FileStream(
                           filePath,
                           FileMode.Open,
                           FileAccess.Read,
                           FileShare.ReadWrite))
                {
                    // Extension checks ignore case, so ".SMSM" is treated as a media archive;
                    // every other extension except the patch one is loaded as a plain show.
                    loadShowResult = LoadFromStream(
                        fileStream,
                        fileInfo.Extension.Equals(
                            ".smsm",
                            StringComparison.InvariantCultureIgnoreCase),
                        fileInfo.Extension.Equals(
                            ".smsp",
                            StringComparison.InvariantCultureIgnoreCase),
                        filePath);
                    
                    // Cleared inside the using block, before the stream is closed.
                    isLoadingAutoSave = false;
                }

                // Both operands are evaluated because of the non-short-circuit &; only media
                // archives from the auto-save folder are deleted, and a failed delete is logged
                // but does not change the result.
                if (fileInfo.Extension.Equals(
                        ".smsm",
                        StringComparison.InvariantCultureIgnoreCase) & flag)
                {
                    try
                    {
                        fileInfo.Delete();
                    }
                    catch (Exception ex)
                    {
                        Log.Error(
                            "Failed to delete temporary show file.",
                            ex);

                        platformFeatures.VisualizeError(false);
                    }
                }

                return loadShowResult;
            }
            
            return LoadShowResult.FailureAccessingStream;
        }

        /// <summary>
        /// Loads from a stream: raises ShowOpening for full loads, unpacks media archives, then
        /// delegates to ImportPatch or the private LoadFromStream; any exception resets to an empty
        /// show and returns InvalidFileFormat.
        /// </summary>
        public LoadShowResult LoadFromStream(
            Stream stream,
            bool isShowWithMedia,
            bool isPatchOnly,
            string filePath)
        {
            // The placeholder is used in logs and becomes ShowName on success; it also names the
            // auto-save copy, for example "(filepath not specified).smsa".
            if (string.IsNullOrEmpty(filePath))
            {
                filePath = "(filepath not specified)";
            }
            
            Log.InfoFormat(
                "Opening show from disk: '{0}' ...",
                filePath);

            try
            {
                var showOpening = ShowOpening;

                // Patches never raise ShowOpening.
                if (!isPatchOnly && showOpening != null)
                {
                    var cancelEventArgs = new CancelEventArgs(
                        false);

                    showOpening(
                        this,
                        cancelEventArgs);

                    if (cancelEventArgs.Cancel)
                    {
                        Log.InfoFormat(
                            "Opening of show '{0}' was cancelled.",
                            filePath);

                        return LoadShowResult.OperationCancelled;
                    }
                }

                LoadShowResult result;

                if (isShowWithMedia)
                {
                    using (var zipFile = ZipFile.Read(stream))
                    {
                        ZipEntry zipEntry = null;

                        // The entry name is compared case-insensitively against "show.smes" at the
                        // archive root; an entry inside a folder does not match.
                        for (var index = 0;
                            index < zipFile.Count;
                            ++index)
                        {
                            var zipEntry1 = zipFile[index];

                            if (zipEntry1.FileName.ToLowerInvariant() ==
                                "show.smes")
                            {
                                zipEntry = zipEntry1;

                                break;
                            }
                        }

                        if (zipEntry == null)
                        {
                            Log.ErrorFormat(
                                "Failed to find '{0}' in specified archive.",
                                filePath);

                            result = LoadShowResult.InvalidFileFormat;
                        }
                        else
                        {
                            bool flag;

                            // The out flag chooses the error: true reports a missing media library
                            // definition, false reports damaged media files.
                            if (!packageManager.ImportFromFile(
                                zipFile,
                                out flag))
                            {
                                if (flag)
                                {
                                    Log.ErrorFormat(
                                        "Failed to load media library definition of '{0}'.",
                                        filePath ?? "(filepath not specified)");

                                    result = LoadShowResult.MissingReferencedModelData;
                                }
                                else
                                {
                                    Log.ErrorFormat(
                                        "Cannot open '{0}'. The file contains damaged or corrupt media files.",
                                        filePath);

                                    result = LoadShowResult.InvalidFileFormat;
                                }
                            }
                            else if (!effectTemplateFileManager.ImportTemplates(
                                zipFile))
                            {
                                Log.ErrorFormat(
                                    "Failed to load effect templates definition of '{0}'.",
                                    filePath);

                                result = LoadShowResult.InvalidFileFormat;
                            }
                            else if (!LibraryManager.ImportFromFile(
                                zipFile))
                            {
                                Log.ErrorFormat(
                                    "Failed to load fixture library of '{0}'.",
                                    filePath);

                                result = LoadShowResult.InvalidFileFormat;
                            }
                            else
                            {
                                // Media change notifications go out only after all three imports
                                // have succeeded.
                                mediaManager.FireLibraryChanged(null);

                                MediaImported?.Invoke(
                                    this,
                                    EventArgs.Empty);

                                // The entry reader is passed to the private LoadFromStream, which
                                // copies it into the auto-save folder before parsing.
                                using (var stream1 =
                                       zipEntry.OpenReader())
                                {
                                    result = LoadFromStream(
                                        stream1,
                                        filePath);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A patch keeps the current fixture library; a plain show gets the default
                    // library first because a plain file carries none of its own.
                    if (isPatchOnly)
                    {
                        result = LoadFromStream(stream);
                    }
                    else
                    {
                        LibraryManager.ImportDefaultLibrary();

                        result = LoadFromStream(
                            stream,
                            filePath);
                    }
                }

                // Only Success sets ShowName; results without a case here, such as
                // PatchDataMismatch or FailureAccessingStream, are returned without an extra log
                // line.
                switch (result)
                {
                    case LoadShowResult.Success:
                        Log.InfoFormat(
                            "Opening of show '{0}' is completed.",
                            filePath);

                        ShowName = filePath;

                        break;

                    case LoadShowResult.InvalidFileFormat:
                        Log.ErrorFormat(
                            "Opening of show '{0}' failed: The fileformat is not recognized.",
                            filePath);

                        break;

                    case LoadShowResult.MissingReferencedModelData:
                        Log.ErrorFormat(
                            "Failed to load media library definition of '{0}'.",
                            filePath);

                        break;

                    case LoadShowResult.PatchHasIncompatibleVersion:
                        Log.ErrorFormat(
                            "Opening of show '{0}' failed: Access to file '{0}' failed.",
                            filePath);

                        break;

                    case LoadShowResult.PersistentShowVersionTooNew:
                        Log.ErrorFormat(
                            "Opening of show '{0}' failed: Failed to load missing libraries.",
                            filePath);

                        break;

                    case LoadShowResult.IncompatibleShowVersion:
                        Log.ErrorFormat(
                            "Opening of show '{0}' failed: Incorrect version of media library.",
                            filePath);
                        
                        break;
                }

                return result;
            }
            catch (Exception ex)
            {
                IsMigratedShow = false;

                for (var index = 0;
                    index < modelObservers.Count;
                    ++index)
                {
                    modelObservers[index].BeforePrepareModelChange();
                }

                for (var index = 0;
                    index < modelObservers.Count;
                    ++index)
                {
                    modelObservers[index].PrepareModelChange();
                }

                foreach (var editableModel in editableModels)
                {
                    editableModel.Clear();
                }

                // NotifyResynchronizeCompleted goes out only if all observers resynchronize
                // successfully.
                var synchronizedChanges = ResynchronizeChanges();

                foreach (var editableModel in editableModels)
                {
                    editableModel.IsDirty = false;
                }

                ShowName = null;

                ShowId = Guid.NewGuid();

                ShowSavedId = Guid.Empty;

                ShowSaveTimestamp = InvalidSaveDate;

                ShowLoaded?.Invoke(
                    this,
                    EventArgs.Empty);

                GC.Collect();

                platformFeatures.VisualizeError(false);

                Log.Error(
                    "Opening of show '" + filePath +
                    "' failed:" + Environment.NewLine +
                    "File may contain malformed data!",
                    ex);

                Log.Info(
                    "An empty show is opened, for recovery.");

                return LoadShowResult.InvalidFileFormat;
            }
        }

        /// <summary>
        /// Begins an import into an empty show: after a non-cancelled ShowCreating it deletes the
        /// auto-save folder and clears the models, but keeps ids, version history and dirty flags
        /// until FinishImport.
        /// </summary>
        public void PrepareForImport()
        {
            var showCreating = ShowCreating;
            
            if (showCreating != null)
            {
                var cancelEventArgs = new CancelEventArgs();

                showCreating(
                    this,
                    cancelEventArgs);

                if (cancelEventArgs.Cancel)
                {
                    return;
                }
            }

            // Deletion failures are swallowed here as well.
            try
            {
                if (Directory.Exists(AutoSaveDirectory))
                {
                    Directory.Delete(
                        AutoSaveDirectory,
                        true);
                }
            }
            catch (Exception)
            {
            }

            IsMigratedShow = false;

            // Unlike CreateNewShow, only PrepareModelChange is sent, not BeforePrepareModelChange.
            for (var index = 0;
                index < modelObservers.Count;
                ++index)
            {
                modelObservers[index].PrepareModelChange();
            }

            foreach (var editableModel in editableModels)
            {
                editableModel.Clear();
            }
        }

        /// <summary>
        /// Registration order is load order; null throws ArgumentNullException and a second
        /// registration of the same instance throws ArgumentException.
        /// </summary>
        public void RegisterModel(IEditableModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            if (editableModels.Contains(model))
            {
                throw new ArgumentException(
                    "Model was already registered.");
            }

            editableModels.Add(model);
        }

        /// <summary>
        /// Observers cannot be added twice; UnregisterModelObserver removes them again.
        /// </summary>
        public void RegisterModelObserver(
            IModelObserver modelObserver)
        {
            if (modelObserver == null)
            {
                throw new ArgumentNullException("modelObserver");
            }

            if (modelObservers.Contains(modelObserver))
            {
                throw new ArgumentException(
                    "Model observer is already registered.");
            }

            modelObservers.Add(modelObserver);
        }

        /// <summary>
        /// Readers are looked up by exact model type, so two readers for one model type leave the
        /// second unused.
        /// </summary>
        public void RegisterModelReader(
            IPersistentModelReader modelReader)
        {
            if (modelReader == null)
            {
                throw new ArgumentNullException("modelReader");
            }

            if (modelReaders.Contains(modelReader))
            {
                throw new ArgumentException(
                    "Model reader is already registered.");
            }

            modelReaders.Add(modelReader);
        }

        /// <summary>
        /// Updaters are tried in registration order for each migration step.
        /// </summary>
        public void RegisterModelUpdater(
            IPersistentModelUpdater modelUpdater)
        {
            if (modelUpdater == null)
            {
                throw new ArgumentNullException("modelUpdater");
            }

            if (modelUpdaters.Contains(modelUpdater))
            {
                throw new ArgumentException(
                    "Model updater is already registered.");
            }

            modelUpdaters.Add(modelUpdater);
        }

        /// <summary>
        /// Writers are looked up by exact model type, so two writers for one model type leave the
        /// second unused.
        /// </summary>
        public void RegisterModelWriter(
            IPersistentModelWriter modelWriter)
        {
            if (modelWriter == null)
            {
                throw new ArgumentNullException("modelWriter");
            }

            if (modelWriters.Contains(modelWriter))
            {
                throw new ArgumentException(
                    "Model writer is already registered.");
            }

            modelWriters.Add(modelWriter);
        }

        /// <summary>
        /// Show updaters are tried in registration order for each file-level version step.
        /// </summary>
        public void RegisterShowUpdater(IShowFileUpdater showUpdater)
        {
            if (showUpdater == null)
            {
                throw new ArgumentNullException("showUpdater");
            }

            if (showUpdaters.Contains(showUpdater))
            {
                throw new ArgumentException(
                    "Show updater is already registered.");
            }

            showUpdaters.Add(showUpdater);
        }

        /// <summary>
        /// Serializes the current show into memory and runs it back through the full load path, so
        /// migration, auto-save copy and observer resynchronization all run again; returns false if
        /// saving, loading or anything else fails.
        /// </summary>
        public bool ReloadShow()
        {
            var showCreating = ShowCreating;

            if (showCreating != null)
            {
                var cancelEventArgs = new CancelEventArgs();

                showCreating(
                    this,
                    cancelEventArgs);
            }

            try
            {
                using (var memoryStream = new MemoryStream())
                {
                    // Captured before saving because the load resets every dirty flag; if any
                    // model was dirty, the save also draws a new ShowSavedId, which the reload
                    // reads back.
                    var flag = editableModels.Any(
                        editableModel => editableModel.IsDirty);

                    string persistentFile;

                    // A MemoryStream is not a FileStream, so this save leaves ShowName unchanged.
                    if (!SaveToStream(memoryStream, out persistentFile))
                    {
                        return false;
                    }

                    // The private LoadFromStream copies from the current position, so the stream
                    // must be rewound first.
                    memoryStream.Seek(
                        0L,
                        SeekOrigin.Begin);

                    if (LoadFromStream(
                            memoryStream,
                            ShowName) ==
                        LoadShowResult.Success)
                    {
                        // Restores dirty state on all models when any was dirty before, even
                        // models that were clean.
                        if (flag)
                        {
                            foreach (var editableModel in
                                     editableModels)
                            {
                                editableModel.IsDirty = true;
                            }
                        }

                        return true;
                    }
                    
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Saves the show, either as plain XML straight into the stream or, with includeMedia, as a
        /// zip holding media, effect templates, fixture library and "Show.smes"; the caller's
        /// stream is written but not closed.
        /// </summary>
        public bool SaveToStream(
            Stream stream,
            bool includeMedia,
            bool resetShowMigration,
            IList<object> additionalObjects = null,
            IList<IEditableModel> modelsToInclude = null,
            string showFileName = null)
        {
            var flag = false;

            if (includeMedia)
            {
                if (!string.IsNullOrEmpty(showFileName))
                {
                    Log.InfoFormat(
                        "Saving show as '{0}' ...",
                        showFileName);
                }
                else
                {
                    Log.InfoFormat(
                        "Saving show ...",
                        Array.Empty<object>());
                }
                
                // Every stream in this dictionary, including the serialized show, is disposed in
                // the finally block after the zip has been written.
                Dictionary<string, Stream> dictionary = null;

                try
                {
                    using (var zipFile1 = new ZipFile())
                    {
                        var usedMediaItems =
                            GetUsedMediaItems();

                        // A null dictionary means media export failed; nothing is written to the
                        // stream and false is returned.
                        dictionary =
                            packageManager.ExportToFile(
                                usedMediaItems);

                        if (dictionary != null)
                        {
                            // Effect templates are taken only from additionalObjects; duplicates
                            // are removed first by GetEffectTemplates.
                            if (additionalObjects != null)
                            {
                                var effectTemplates =
                                    GetEffectTemplates(
                                        additionalObjects);

                                effectTemplateFileManager.ExportTemplates(
                                    effectTemplates,
                                    ref dictionary);
                            }

                            LibraryManager.ExportToFile(
                                ref dictionary);

                            var memoryStream =
                                new MemoryStream();
                            string persistentFile;

                            // The show is serialized into memory first so it can be added as one
                            // more archive entry.
                            if (SaveToStream(
                                    memoryStream,
                                    out persistentFile,
                                    modelsToInclude))
                            {
                                memoryStream.Seek(
                                    0L,
                                    SeekOrigin.Begin);

                                // Dictionary.Add throws if an entry with this name already exists;
                                // the exception is caught below, logged, and the save returns
                                // false.
                                dictionary.Add(
                                    "Show.smes",
                                    memoryStream);

                                foreach (var keyValuePair in
                                         dictionary)
                                {
                                    zipFile1.AddEntry(
                                        keyValuePair.Key,
                                        keyValuePair.Value);
                                }

                                // The whole archive is written to the caller's stream only after
                                // every part was produced, so a failure before this line leaves
                                // that stream untouched.
                                zipFile1.Save(stream);

                                Log.Info("Show saved.");

                                flag = true;

                                // ShowName changes only when a file name is given; without one it
                                // keeps what the inner save set.
                                if (!string.IsNullOrEmpty(showFileName))
                                {
                                    ShowName = showFileName;
                                }

                                if (resetShowMigration)
                                {
                                    IsMigratedShow = false;
                                }
                            }
                            else
                            {
                                // On failure the out string holds the reason from the inner save,
                                // such as the name of an observer or model that failed.
                                Log.Error(persistentFile +
                                          ".");
                            }
                        }
                        else
                        {
                            Log.Error("Failed to save media library.");
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(
                        "Error while saving show: " +
                        ex.Message,
                        ex);
                }
                finally
                {
                    if (dictionary != null)
                    {
                        foreach (var stream1 in dictionary.Values)
                        {
                            stream1.Dispose();
                        }
                    }
                }
            }
            else
            {
                // Without media the XML goes straight into the caller's stream; if it is a
                // FileStream the inner save sets ShowName to its path, which a given file name
                // then overrides.
                if (!string.IsNullOrEmpty(showFileName))
                {
                    Log.InfoFormat(
                        "Saving show as '{0}' without media ...",
                        showFileName);
                }
                else
                {
                    Log.InfoFormat(
                        "Saving show without media ...",
                        Array.Empty<object>());
                }
                
                string persistentFile;

                flag = SaveToStream(
                    stream,
                    out persistentFile,
                    modelsToInclude);

                if (flag)
                {
                    Log.Info("Show saved.");

                    if (!string.IsNullOrEmpty(showFileName))
                    {
                        ShowName = showFileName;
                    }

                    if (resetShowMigration)
                    {
                        IsMigratedShow = false;
                    }
                }
                else
                {
                    Log.Error(persistentFile + ".");
                }
            }
            
            return flag;
        }

        /// <summary>
        /// Removing an observer that is not registered is ignored; null throws.
        /// </summary>
        public void UnregisterModelObserver(
            IModelObserver modelObserver)
        {
            if (modelObserver == null)
            {
                throw new ArgumentNullException("modelObserver");
            }
            
            modelObservers.Remove(modelObserver);
        }
        
        /// <summary>
        /// Collects the effect templates among the additional objects, dropping duplicates through
        /// the set's equality; the order of the returned list is not guaranteed to match the input.
        /// </summary>
        private static IList<PersistentEffectTemplate>
            GetEffectTemplates(IList<object> additionalObjects)
        {
            var templateSet =
                new HashSet<PersistentEffectTemplate>();

            foreach (var obj in additionalObjects)
            {
                if (obj is PersistentEffectTemplate effectTemplate)
                {
                    templateSet.Add(effectTemplate);
                }
            }
            
            return new List<PersistentEffectTemplate>(templateSet);
        }

        /// <summary>
        /// Returns the first reader whose editable model type equals the model's runtime type
        /// exactly; a subclass does not match, and null makes ApplyPersistentModels skip the model.
        /// </summary>
        private IPersistentModelReader FindModelReader(
            IEditableModel model)
        {
            for (var index = 0;
                index < modelReaders.Count;
                ++index)
            {
                var persistentModelReader = modelReaders[index];

                if (persistentModelReader.
                        GetEditableModelType() ==
                    model.GetType())
                {
                    return persistentModelReader;
                }
            }
            
            return null;
        }

        /// <summary>
        /// Returns the first writer whose editable model type equals the model's runtime type
        /// exactly; null makes the save skip the model without failing.
        /// </summary>
        private IPersistentModelWriter FindModelWriter(
            IEditableModel model)
        {
            for (var index = 0;
                index < modelWriters.Count;
                ++index)
            {
                var persistentModelWriter = modelWriters[index];

                if (persistentModelWriter.
                        GetEditableModelType() ==
                    model.GetType())
                {
                    return persistentModelWriter;
                }
            }
            
            return null;
        }

        /// <summary>
        /// Patch path: the whole stream is buffered in memory, parsed, and applied by ImportPatch.
        /// </summary>
        private LoadShowResult LoadFromStream(
            Stream stream)
        {
            using (var memoryStream = new MemoryStream())
            {
                stream.CopyTo(memoryStream);

                memoryStream.Seek(0L, SeekOrigin.Begin);

                var persistentShowFile =
                    PersistentShowFile.FromXml(
                        memoryStream);

                return ImportPatch(persistentShowFile);
            }
        }

        /// <summary>
        /// Applies a parsed patch on top of the current models: migrates the file, updates each
        /// matching model through its reader while scheduling is paused, then resynchronizes
        /// observers; the models are not cleared first.
        /// </summary>
        public LoadShowResult ImportPatch(
            IPersistentShowFile persistentShowFileContent)
        {
            var result = LoadShowResult.Success;
            var flag = false;

            // The cast requires a PersistentShowFile; any other implementation throws
            // InvalidCastException. If the file checks fail, determinedResult is already true and
            // no model is updated.
            persistentShowFileContent =
                UpdateShowFile(
                    (PersistentShowFile)persistentShowFileContent,
                    ref result,
                    ref flag);

            workflowScheduler.Pause();

            result = ApplyPersistentModels(
                (PersistentShowFile)
                persistentShowFileContent,
                null,
                result,
                UpdateFromPersistentModel,
                ref flag,
                true);

            // Observers resynchronize whatever the result, because some models may already have
            // been updated before a failure.
            ResynchronizeChanges();

            // On Success only, errors are visualized as cleared and PatchImported is raised; any
            // other result resets dirty flags on all models.
            if (result == LoadShowResult.Success)
            {
                platformFeatures.VisualizeError(false);

                PatchImported?.Invoke(
                    this,
                    EventArgs.Empty);
            }
            else
            {
                foreach (var editableModel in editableModels)
                {
                    editableModel.IsDirty = false;
                }
            }

            workflowScheduler.Resume();

            return result;
        }

        /// <summary>
        /// For each editable model in registration order, finds its reader, takes the first
        /// persistent model in the file that is an instance of the reader's persistent type,
        /// migrates it and passes it to the given function; once determinedResult is true, no
        /// further models are processed.
        /// </summary>
        private LoadShowResult ApplyPersistentModels(
            PersistentShowFile persistentShowFileContent,
            List<IEditableModel> remainingModels,
            LoadShowResult result,
            PersistentModelFunction
                persistentModelFunction, 
            ref bool determinedResult,
            bool isPatch = false)
        {
            // The check on determinedResult also stops the loop when UpdateShowFile has already
            // decided the result, so a rejected file applies no model at all.
            for (var editableModelIndex = 0;
                !determinedResult &&
                editableModelIndex < editableModels.Count;
                ++editableModelIndex)
            {
                var editableModel =
                    editableModels[editableModelIndex];

                var editableModelReader =
                    FindModelReader(editableModel);

                if (editableModelReader != null)
                {
                    var persistentModelType =
                        editableModelReader.
                            GetPersistentModelType();

                    var editableModelVersion =
                        editableModelReader.
                            GetPersistentModelVersion();

                    // Snapshot of all persistent models, passed to every updater together with the
                    // model being migrated.
                    var persistentModels = persistentShowFileContent.
                        Models.Cast<IPersistentModel>().ToList();

                    for (var persistentModelIndex = 0;
                        persistentModelIndex <
                        persistentShowFileContent.
                            Models.Count;
                        ++persistentModelIndex)
                    {
                        IPersistentModel persistentModel =
                            persistentShowFileContent.
                                Models[
                                    persistentModelIndex];

                        // Only the first matching persistent model per editable model is used:
                        // every branch below ends the inner loop. A model with no match in the
                        // file is left as cleared and stays in remainingModels.
                        if (persistentModel != null &&
                            persistentModelType.
                                IsInstanceOfType(
                                    persistentModel))
                        {
                            // Migration may replace the local persistentModel with a new instance;
                            // the file's Models list still holds the original.
                            if (!UpdatePersistentModelVersion(
                                    editableModelVersion,
                                    persistentModelType,
                                    ref persistentModel,
                                    persistentModels))
                            {
                                result = LoadShowResult.
                                    PatchHasIncompatibleVersion;

                                determinedResult = true;

                                break;
                            }

                            // Success removes the model from remainingModels during a full load; a
                            // patch passes null, so nothing is tracked.
                            if (persistentModelFunction(
                                    editableModelReader,
                                    persistentModel))
                            {
                                remainingModels?.Remove(
                                    editableModel);

                                break;
                            }

                            // A failed patch reports PatchDataMismatch, a failed full load reports
                            // InvalidFileFormat, and both stop all remaining models.
                            if (isPatch)
                            {
                                Log.Error(
                                    "Failed to patch " +
                                    persistentModel.
                                        ModelDescription);

                                result = LoadShowResult.
                                    PatchDataMismatch;

                                determinedResult = true;

                                break;
                            }

                            Log.Error(
                                "Failed to load " +
                                persistentModel.
                                    ModelDescription);

                            result = LoadShowResult.
                                InvalidFileFormat;

                            determinedResult = true;

                            break;
                        }
                    }
                }
            }
            
            return result;
        }

        /// <summary>
        /// Full load: prepares observers and pauses scheduling, obtains a readable copy in the
        /// auto-save folder, parses and migrates it, loads every model, resynchronizes observers,
        /// and sets ids and timestamp from the file or resets them on failure.
        /// </summary>
        private LoadShowResult LoadFromStream(
            Stream stream,
            string filePath)
        {
            IsMigratedShow = false;

            PrepareLoad?.Invoke(
                this,
                null);

            workflowScheduler.Pause();

            // Only PrepareModelChange is sent here; BeforePrepareModelChange is not.
            for (var index = 0;
                index < modelObservers.Count;
                ++index)
            {
                modelObservers[index].PrepareModelChange();
            }

            var flag = false;
            FileStream fileStream = null;
            
            // The caller's file stream is reused directly unless the platform is Unix and the
            // "reopenstream" marker is missing from the auto-save folder. In that case it is
            // closed, passed through ReopenAutoSaveFile and reopened; flag marks that this method
            // owns the new stream.
            if (isLoadingAutoSave && stream is FileStream showFileStream)
            {
                if (Environment.OSVersion.Platform !=
                    PlatformID.Unix ||
                    File.Exists(
                        Path.Combine(
                            AutoSaveDirectory,
                            "reopenstream")))
                {
                    fileStream = showFileStream;
                }
                else
                {
                    var name = showFileStream.Name;
                    showFileStream.Dispose();
                    ReopenAutoSaveFile(name);
                    fileStream = File.OpenRead(name);
                    flag = true;
                }
            }

            // Other sources are copied into the auto-save folder first. All other files there are
            // deleted except one whose full name equals filePath, and the copy is named by
            // GetSaveFileName, for example "Gala.smse" becomes "Gala.smsa".
            if (fileStream == null)
            {
                try
                {
                    string str;

                    if (!Directory.Exists(AutoSaveDirectory))
                    {
                        Directory.CreateDirectory(
                            AutoSaveDirectory);
                    }
                    else
                    {
                        foreach (var fileInfo in
                                 new DirectoryInfo(
                                        AutoSaveDirectory).
                                     GetFiles())
                        {
                            // Compared by exact full path, so the currently loaded file survives
                            // only if filePath is written the same way.
                            if (!fileInfo.FullName.Equals(filePath))
                            {
                                fileInfo.Delete();
                            }
                        }
                    }

                    str = Path.Combine(
                        AutoSaveDirectory,
                        GetSaveFileName(filePath));
                    using (var fileStream1 =
                           new FileStream(
                               str,
                               FileMode.Create,
                               FileAccess.ReadWrite,
                               FileShare.ReadWrite))
                    {
                        // Copies from the stream's current position, which is why ReloadShow
                        // rewinds its memory stream before loading.
                        stream.CopyTo(fileStream1, 4096);
                        fileStream1.Flush();
                    }
                    
                    // The copy is reopened read-only and owned by this method, so it is disposed
                    // in the finally block below.
                    ReopenAutoSaveFile(str);
                    fileStream = File.OpenRead(str);
                    flag = true;
                }
                catch (Exception ex)
                {
                    Log.Error(
                        "Failed to create show file on AutoSave location.",
                        ex);

                    platformFeatures.VisualizeError(false);

                    workflowScheduler.Resume();

                    FinishLoad?.Invoke(this, null);

                    return LoadShowResult.FailureAccessingStream;
                }
            }

            // Tracks whether the normal end was reached, so the finally block resumes scheduling
            // and raises FinishLoad only when an exception cut the load short; that exception
            // still propagates to the public LoadFromStream.
            var loadFinished = false;

            try
            {
                fileStream.Seek(0L, SeekOrigin.Begin);

                var result = LoadShowResult.Success;
                var determinedResult = false;
                var persistentShowFile =
                    PersistentShowFile.FromXml(
                        fileStream);

                // The id from the file is applied before migration, so runtime factories are
                // re-rooted even if the file is rejected; a rejection replaces it with a fresh id
                // below.
                ShowId = persistentShowFile.ShowId;

                // The version history comes from the file before migration, so the next save
                // appends to what the file recorded.
                showFileVersions.Clear();

                showFileVersions.AddRange(
                    persistentShowFile.Versions);

                persistentShowFile = UpdateShowFile(
                    persistentShowFile,
                    ref result,
                    ref determinedResult);

                // ShowName is set only if the file passed the checks in UpdateShowFile.
                if (!determinedResult)
                {
                    ShowName = filePath;
                }

                foreach (var editableModel in editableModels)
                {
                    editableModel.Clear();
                }

                // Models removed by successful loads drop out of this copy; the ones left were not
                // present in the file.
                var remainingModels =
                    new List<IEditableModel>(editableModels);

                result = ApplyPersistentModels(
                    persistentShowFile,
                    remainingModels,
                    result,
                    LoadFromPersistentModel,
                    ref determinedResult);

                if (!determinedResult)
                {
                    for (var index = remainingModels.Count - 1;
                        index >= 0;
                        --index)
                    {
                        var editableModel =
                            remainingModels[index];

                        editableModel.IsDirty = false;
                    }

                    ShowId = persistentShowFile.ShowId;

                    ShowSavedId = persistentShowFile.SaveId;

                    // The timestamp must match "yyyy-MM-ddTHH:mm:ss" exactly with the invariant
                    // culture; any other form, or a missing value, falls back to the provider's
                    // current time.
                    ShowSaveTimestamp =
                        DateTime.TryParseExact(
                            persistentShowFile.Timestamp,
                            "yyyy-MM-ddTHH:mm:ss",
                            CultureInfo.InvariantCulture,
                            DateTimeStyles.None,
                            out var result1)
                            ? result1
                            : dateTimeProvider.Now;
                }
                else
                {
                    // Any failure leaves empty, clean models and a new, never-saved identity.
                    foreach (var editableModel in editableModels)
                    {
                        editableModel.Clear();
                        editableModel.IsDirty = false;
                    }

                    ShowId = Guid.NewGuid();

                    ShowSavedId = Guid.Empty;

                    ShowSaveTimestamp = InvalidSaveDate;
                }

                remainingModels.Clear();

                // Resynchronize is used here without the automatic notification; if any observer
                // fails, the load becomes InvalidFileFormat, models are cleared and observers
                // resynchronize once more against the empty models.
                var flag1 = Resynchronize();

                if (!flag1)
                {
                    result = LoadShowResult.InvalidFileFormat;
                    
                    Log.Error(
                        "A problem has been detected during Synchronize.");

                    foreach (var editableModel in editableModels)
                    {
                        editableModel.Clear();
                    }

                    var synchronized =
                        Resynchronize();

                    // Here the ids read from the file are kept; only the name is cleared.
                    ShowName = null;
                }

                // Sent after every full load, whether or not resynchronization succeeded.
                NotifyResynchronizeCompleted();

                foreach (var editableModel in editableModels)
                {
                    editableModel.IsDirty = false;
                }

                // Errors are visualized as cleared and ShowLoaded is raised only on Success.
                if (result == LoadShowResult.Success)
                {
                    platformFeatures.VisualizeError(false);

                    ShowLoaded?.Invoke(
                        this,
                        EventArgs.Empty);
                }

                loadFinished = true;

                workflowScheduler.Resume();

                FinishLoad?.Invoke(this, null);

                GC.Collect();

                return result;
            }
            finally
            {
                // Only streams opened by this method are disposed; a reused caller stream stays
                // owned by LoadFromFile.
                if (flag)
                {
                    fileStream.Dispose();
                }

                if (!loadFinished)
                {
                    workflowScheduler.Resume();

                    FinishLoad?.Invoke(this, null);
                }
            }
        }

        /// <summary>
        /// Runs only on Unix when "/dev/shm/reopenstream" exists. It moves the file to a fixed name
        /// in /dev/shm, runs an external mv and waits for it, moves whichever file then exists back
        /// to the original path, writes the empty "reopenstream" marker into the auto-save folder
        /// and starts umount without waiting.
        /// </summary>
        private void ReopenAutoSaveFile(string pathString)
        {
            if (Environment.OSVersion.Platform != PlatformID.Unix ||
                !File.Exists("/dev/shm/reopenstream"))
            {
                return;
            }

            var str1 = "/dev/shm/AutoSave_OLD.smsa";
            const string str2 = "/dev/shm/AutoSave.smsa";
            // File.Move fails if the target exists, so any leftover file under this name is
            // deleted first; File.Delete does nothing when the file is absent.
            File.Delete(str1);
            File.Move(pathString, str1);
            
            Process.Start(
                    "mv",
                    "\"" + str2 + "\" \"" + str1)?.
                WaitForExit();
            
            File.Move(File.Exists(str2) ? str2 : str1, pathString);
            // The marker makes later auto-save loads in the private LoadFromStream reuse the given
            // file stream instead of calling this method again.
            File.WriteAllBytes(
                Path.Combine(
                    AutoSaveDirectory,
                    "reopenstream"),
                Array.Empty<byte>());
            File.Delete(str1);
            Process.Start("umount");
        }

        /// <summary>
        /// Null or empty gives "AutoSave", which has no extension; otherwise the extension is
        /// replaced, so "D:\Shows\Gala.smsm" gives "Gala.smsa".
        /// </summary>
        public static string GetSaveFileName(string filePath)
        {
            var str = "AutoSave";
            if (filePath != null && !string.IsNullOrEmpty(filePath))
            {
                str = Path.GetFileNameWithoutExtension(filePath) + ".smsa";
            }
            
            return str;
        }

        /// <summary>
        /// Sent in registration order to every observer.
        /// </summary>
        private void NotifyResynchronizeCompleted()
        {
            for (var index = 0;
                index < modelObservers.Count;
                ++index)
            {
                modelObservers[index].NotifyResynchronizeCompleted();
            }
        }

        /// <summary>
        /// Resynchronizes all observers and sends NotifyResynchronizeCompleted only if every one
        /// succeeded; returns that outcome.
        /// </summary>
        private bool ResynchronizeChanges()
        {
            var hasAllData = Resynchronize();

            if (hasAllData)
            {
                NotifyResynchronizeCompleted();
            }
            
            return hasAllData;
        }

        /// <summary>
        /// The non-short-circuit &amp;= calls every observer even after one has failed, and the
        /// result is true only if all succeed; with no observers it is true.
        /// </summary>
        private bool Resynchronize()
        {
            var synchronized = true;
            
            for (var index = 0;
                index < modelObservers.Count;
                ++index)
            {
                synchronized &= modelObservers[index].Resynchronize();
            }

            return synchronized;
        }

        /// <summary>
        /// Serializes the included models to XML. Observers must prepare first and are always told
        /// when the attempt ends; the out string carries the reason when false is returned.
        /// </summary>
        private bool SaveToStream(
            Stream stream,
            out string persistentFile,
            IList<IEditableModel> modelsToInclude = null)
        {
            persistentFile = string.Empty;

            for (var index = 0;
                index < modelObservers.Count;
                ++index)
            {
                // If an observer refuses, only the ones already prepared are notified, in reverse
                // order; for observers O0, O1 and O2 with O2 failing, O1 then O0 get
                // NotifySaveToStreamCompleted and O2 gets nothing.
                if (!modelObservers[index].PrepareSaveToStream())
                {
                    for (var index1 = index - 1;
                        index1 >= 0;
                        --index1)
                    {
                        modelObservers[index1].NotifySaveToStreamCompleted();
                    }

                    persistentFile =
                        string.Format(
                            "Observer '{0}' failed to PrepareSaveToStream",
                            modelObservers[index]);

                    return false;
                }
            }

            var persistentModelList = new List<PersistentModel>();

            var succes = true;

            // Null means all registered models; a given list must contain only models this manager
            // can match to writers.
            if (modelsToInclude == null)
            {
                modelsToInclude = editableModels;
            }

            foreach (var editableModel in modelsToInclude)
            {
                var persistentModelWriter =
                    FindModelWriter(
                        editableModel);

                if (persistentModelWriter != null)
                {
                    // A writer returning null or a non-PersistentModel fails the whole save, and
                    // the out string names the model; models without a writer are simply omitted.
                    if (persistentModelWriter.
                            SaveToPersistentModel() is
                        PersistentModel
                        persistentModel)
                    {
                        persistentModelList.Add(
                            persistentModel);
                    }
                    else
                    {
                        succes = false;

                        persistentFile =
                            string.Format(
                                "Observer '{0}' failed to PrepareSaveToStream",
                                editableModel);

                        break;
                    }
                }
            }

            if (succes)
            {
                var showSavedId = ShowSavedId;

                // A new SaveId and save time are drawn only if an included model is dirty, so
                // re-saving an unchanged show keeps its SaveId. Dirty flags are not cleared here.
                if (modelsToInclude.Any(
                        editableModel => editableModel.IsDirty))
                {
                    ShowSavedId = Guid.NewGuid();

                    ShowSaveTimestamp = dateTimeProvider.Now;
                }

                // Saving into a file stream makes that file the show's name.
                if (stream is FileStream fileStream)
                {
                    ShowName   = fileStream.Name;
                }
                
                // Version 2 is the highest show-file version UpdateShowFile accepts. The written
                // Timestamp is read separately from the provider and may differ slightly from
                // ShowSaveTimestamp.
                var persistentShowFile =
                    new PersistentShowFile
                    {
                        Version = 2,
                        ShowId = ShowId,
                        SaveId = ShowSavedId,
                        Timestamp = dateTimeProvider.Now.ToString(
                            "yyyy-MM-ddTHH:mm:ss"),
                        Models = persistentModelList,
                        Versions = showFileVersions
                    };

                // Versions holds the same list object as showFileVersions, so the entry added here
                // is part of the XML written next.
                AddShowFileVersion(persistentShowFile.Timestamp);

                try
                {
                    persistentShowFile.SaveToXml(
                        stream);
                }
                catch (Exception)
                {
                    // A serialization failure restores the previous SaveId and fails the save.
                    ShowSavedId              = showSavedId;
                    persistentFile = "Failed to serialize the file";
                    succes         = false;
                }
            }

            // Every observer is notified once preparation succeeded, regardless of the outcome of
            // writing.
            for (var index = 0;
                index < modelObservers.Count;
                ++index)
            {
                modelObservers[index].NotifySaveToStreamCompleted();
            }

            if (succes)
            {
                ShowSaved?.Invoke(
                    this,
                    EventArgs.Empty);
            }

            return succes;
        }

        /// <summary>
        /// Patch adapter for ApplyPersistentModels: updates the existing model from the persistent
        /// data.
        /// </summary>
        private static bool UpdateFromPersistentModel(
            IPersistentModelReader reader,
            IPersistentModel model)
        {
            return reader.UpdateFromPersistentModel(model);
        }

        /// <summary>
        /// Full-load adapter for ApplyPersistentModels: loads the model from the persistent data.
        /// </summary>
        private static bool LoadFromPersistentModel(
            IPersistentModelReader reader,
            IPersistentModel model)
        {
            return reader.LoadFromPersistentModel(model);
        }

        /// <summary>
        /// Raises a persistent model to the reader's version one step at a time. For a reader at 3
        /// and data at 1, an updater listing 1 yields version 2, then one listing 2 yields 3, and
        /// true is returned; data at 4 is rejected at once. A step that yields null or no higher
        /// version stops and fails.
        /// </summary>
        private bool UpdatePersistentModelVersion(
            int modelVersion,
            Type modelType,
            ref IPersistentModel persistentModel,
            IList<IPersistentModel> persistentModels)
        {
            if (modelVersion < persistentModel.Version)
            {
                Log.ErrorFormat(
                    "Patch has version {0} but persistent data has version {1}.",
                    modelVersion,
                    persistentModel.Version);

                return false;
            }

            if (modelVersion > persistentModel.Version)
            {
                Log.WarnFormat(
                    "Patch has version {0} but persistent data has version {1}, migration needed for '{2}'.",
                    modelVersion,
                    persistentModel.Version,
                    modelType.Name);
            }

            while (modelVersion > persistentModel.Version)
            {
                var startingVersion = persistentModel.Version;
                
                // The first registered updater whose persistent type fits the data and whose
                // previous versions include the current version does this step.
                foreach (var
                         showFileConversion
                         in modelUpdaters)
                {
                    if (!showFileConversion.
                            GetPersistentModelType().
                            IsInstanceOfType(
                                persistentModel) ||
                        !showFileConversion.
                            GetSupportedPreviousVersions().
                            Contains(
                                persistentModel.Version))
                    {
                        continue;
                    }

                    persistentModel =
                        showFileConversion.UpdateModel(
                            persistentModel,
                            persistentModels);

                    // Any applied step marks the show as migrated, even if later steps fail.
                    IsMigratedShow = true;
                    
                    break;
                }
                
                // Guards against endless looping: a step that yields null, no step at all, or no
                // version increase ends the loop.
                if (persistentModel == null ||
                    persistentModel.Version <= startingVersion)
                {
                    break;
                }
            }
            
            // Also fails when a step overshoots the target version.
            if (persistentModel == null ||
                persistentModel.Version != modelVersion)
            {
                Log.Error("Failed to migrate persistent data.");
                
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Same stepwise migration as UpdatePersistentModelVersion for a single model, but updaters
        /// get an empty list of other models, a needed migration is logged as information, and
        /// IsMigratedShow is left unchanged.
        /// </summary>
        public bool UpdatePersistentTemplateModelVersion(
            int expectedPersistentModelVersion,
            Type expectedPersistentModelType,
            ref IPersistentModel persistentModel)
        {
            if (expectedPersistentModelVersion < persistentModel.Version)
            {
                Log.ErrorFormat(
                    "Current persistent model has version {0} but persistent data has version {1}.",
                    expectedPersistentModelVersion,
                    persistentModel.Version);

                return false;
            }

            if (expectedPersistentModelVersion > persistentModel.Version)
            {
                Log.InfoFormat(
                    "Patch has version {0} but persistent data has version {1}, migration needed for '{2}'.",
                    expectedPersistentModelVersion,
                    persistentModel.Version,
                    expectedPersistentModelType.Name);
            }

            while (expectedPersistentModelVersion > persistentModel.Version)
            {
                var startingVersion = persistentModel.Version;

                foreach (var
                         showFileConversion
                         in modelUpdaters)
                {
                    if (!showFileConversion.
                            GetPersistentModelType().
                            IsInstanceOfType(
                                persistentModel) ||
                        !showFileConversion.
                            GetSupportedPreviousVersions().
                            Contains(
                                persistentModel.Version))
                    {
                        continue;
                    }

                    persistentModel =
                        showFileConversion.UpdateModel(
                            persistentModel,
                            new List<IPersistentModel>());

                    break;
                }

                if (persistentModel == null ||
                    persistentModel.Version <= startingVersion)
                {
                    break;
                }
            }

            if (persistentModel == null ||
                persistentModel.Version != expectedPersistentModelVersion)
            {
                Log.Error("Failed to migrate persistent data.");

                return false;
            }

            return true;
        }

        /// <summary>
        /// Records the running build in the version history: if the last entry has the same
        /// Major.Minor value and Build as the executing assembly, only its timestamp is refreshed;
        /// otherwise a new entry is appended, so the list keeps one entry per run of saves by the
        /// same build.
        /// </summary>
        private void AddShowFileVersion(string persistedTimestamp)
        {
            var fullVersion = string.Format(
                "{0}.{1}",
                Assembly.GetExecutingAssembly().GetName().Version.Major,
                Assembly.GetExecutingAssembly().GetName().Version.Minor);

            var showFileBuild = Assembly.GetExecutingAssembly().GetName().Version.Build;
            
            var persistentShowFileVersion = new PersistentShowFileVersion
            {
                Build = showFileBuild,
                Timestamp = persistedTimestamp,
                Value = fullVersion
            };

            var showFileVersion = showFileVersions.LastOrDefault();

            if (showFileVersion != null)
            {
                if (showFileVersion.Value.Equals(fullVersion) &&
                    showFileVersion.Build == showFileBuild)
                {
                    showFileVersion.Timestamp = persistedTimestamp;
                }
                else
                {
                    showFileVersions.Add(persistentShowFileVersion);
                }
            }
            else
            {
                showFileVersions.Add(persistentShowFileVersion);
            }
        }   

        /// <summary>
        /// Checks and migrates the file as a whole, in order: a last recorded version newer than
        /// the running assembly gives IncompatibleShowVersion, missing Models gives
        /// InvalidFileFormat, and a file version above 2 gives PersistentShowVersionTooNew.
        /// Otherwise the file is raised to version 2 through the show updaters. Any rejection sets
        /// determinedResult, so callers apply no models.
        /// </summary>
        private PersistentShowFile UpdateShowFile(
            PersistentShowFile persistentShowFile,
            ref LoadShowResult result,
            ref bool determinedResult)
        {
            var currentVersion = Assembly.GetExecutingAssembly().GetName().Version;

            var lastVersion = persistentShowFile.Versions?.LastOrDefault();

            if (lastVersion != null &&
                PersistentShowFileVersionExtensions.IsNewerThan(
                    lastVersion,
                    currentVersion))
            {
                var showFileVersion = string.Format(
                    "{0}.{1}",
                    lastVersion.Value,
                    lastVersion.Build);

                var currentShowVersion = string.Format(
                    "{0}.{1}.{2}",
                    currentVersion.Major,
                    currentVersion.Minor,
                    currentVersion.Build);

                Log.ErrorFormat(
                    "Show file version {0} is newer then current show version {1}.",
                    showFileVersion,
                    currentShowVersion);

                result = LoadShowResult.IncompatibleShowVersion;
                determinedResult = true;
            }
            else if (persistentShowFile?.Models == null)
            {
                Log.Error("Failed to parse loaded file.");

                result = LoadShowResult.InvalidFileFormat;
                determinedResult = true;
            }
            else if (persistentShowFile.Version > 2)
            {
                Log.ErrorFormat(
                    "Persistent show file has version {0} but current version is {1}",
                    2,
                    persistentShowFile.Version);

                result = LoadShowResult.PersistentShowVersionTooNew;
                determinedResult = true;
            }
            else
            {
                // For a file at version 0, an updater listing 0 might return a version-1 file, and
                // the next pass one listing 1 a version-2 file. When no updater changes the
                // version, the loop stops without setting an error and the file is used at its
                // lower version.
                while (persistentShowFile.Version < 2)
                {
                    var version = persistentShowFile.Version;

                    for (var index = 0;
                        index < showUpdaters.Count;
                        ++index)
                    {
                        var showFileConversion = showUpdaters[index];
                        if (showFileConversion.
                                GetSupportedPreviousVersions().
                                Contains(version))
                        {
                            var showFile =
                                (PersistentShowFile)
                                showFileConversion.UpdateShowFile(
                                    persistentShowFile);

                            // A null result lets the next updater that lists this version try the
                            // same step.
                            if (showFile != null)
                            {
                                persistentShowFile = showFile;

                                break;
                            }
                        }
                    }

                    if (version == persistentShowFile.Version)
                    {
                        break;
                    }
                }
            }

            return persistentShowFile;
        }
    }
}
