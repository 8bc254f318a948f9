namespace Torverex.Contracts.Internal.ShowManagement.Persistence
{
    using System;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.IO;

    using Torverex.Contracts.Internal.Content;
    using Torverex.Devices.DeviceManagement;
    using Torverex.Scripting.Compatibility;

    using SympholightCore.ShowManagement.Persistence;
    using Torverex.Contracts.Internal.ShowManagement.Persistence.FixtureLibrary;

    /// <summary>
    /// This interface describes an object which can be used to save and load a show
    /// </summary>
    public interface IShowFileManager
    {
        /// <summary>
        /// Occurs, if a fixture library is imported
        /// </summary>
        event EventHandler FixtureLibraryImported;

        /// <summary>
        /// Occurs prior to loading a show or finishing the import of fixture libraries
        /// </summary>
        event EventHandler PrepareLoad;

        /// <summary>
        /// Occurs, after a show was loaded or an import of a fixture library was finished
        /// </summary>
        event EventHandler FinishLoad;

        /// <summary>
        /// Occurs, if the show file contained new pictures
        /// </summary>
        event EventHandler MediaImported;

        /// <summary>
        /// A patch is told apart from a full show: LoadFromStream takes an isPatchOnly flag, and
        /// ImportPatch answers InvalidPatchContent when handed a show file instead of a patch.
        /// PrepareLoad and FinishLoad also fire around fixture library imports, not only show
        /// loads.
        /// </summary>
        event EventHandler PatchImported;

        /// <summary>
        /// Occurs prior to a show is created
        /// </summary>
        event CancelEventHandler ShowCreating;

        /// <summary>
        /// Occurs, after a show has finished loading
        /// </summary>
        event EventHandler ShowLoaded;

        /// <summary>
        /// Occurs prior to a show is opened
        /// </summary>
        event CancelEventHandler ShowOpening;

        /// <summary>
        /// Occurs after a show was saved
        /// </summary>
        event EventHandler ShowSaved;

        /// <summary>
        /// Gets the directory path where autosaved shows are saved
        /// </summary>
        string AutoSaveDirectory { get; }

        /// <summary>
        /// Gets whether the show was migrated from a show created with SL4 or not
        /// </summary>
        bool IsMigratedShow { get; }

        /// <summary>
        /// Gets the library manager, which can be used to import fixture libraries
        /// </summary>
        IFixtureLibraryManager LibraryManager { get; }

        /// <summary>
        /// Gets this show's id
        /// </summary>
        Guid ShowId { get; }

        /// <summary>
        /// Gets the name of the current show
        /// This name is the name of the file (without extension) if you save the show
        /// If the show is new, it is renamed when you save it to a file
        /// </summary>
        string ShowName { get; }

        /// <summary>
        /// Gets the id of the show when it was saved
        /// If this is a new show Guid.Empty will be returned
        /// </summary>
        Guid ShowSavedId { get; }

        /// <summary>
        /// Gets the time, when the show was saved
        /// </summary>
        DateTime ShowSaveTimestamp { get; }

        /// <summary>
        /// Creates a new show and replaces the current active Show model.
        /// </summary>
        /// <param name="deleteAutoLoadShow">
        /// The Value which defines if the show file that is reloaded 
        /// after the last show initialization fail should be deleted. 
        /// </param>
        void CreateNewShow(bool deleteAutoLoadShow = true);

        /// <summary>
        /// This method executes all things that are necessary to finish the import of all selected fixture libraries
        /// </summary>
        void FinishImport();

        /// <summary>
        /// Gets the id of the show session when the show was saved
        /// </summary>
        /// <returns>The Session id</returns>
        uint GetShowSessionId();

        /// <summary>
        /// Gets all media library items which are used in the show
        /// </summary>
        /// <returns>A list of media library items</returns>
        IList<IMediaLibraryImageItemInternal> GetUsedMediaItems();

        /// <summary>
        /// This method loads a show from a file without sending it to the platform
        /// </summary>
        /// <param name="filePath">The path to the show file which should be loaded</param>
        /// <returns>returns whether the show file was successfully loaded.</returns>
        LoadShowResult LoadFromFile(string filePath);

        /// <summary>
        /// This method loads a show from a stream without sending it to the platform
        /// </summary>
        /// <param name="stream">The stream from which the show file is read</param>
        /// <param name="isShowWithMedia">if set to <c>true</c> the show contains media</param>
        /// <param name="filePath">The path of the file that was loaded</param>
        /// <returns>Defines the result state of the show load process</returns>
        LoadShowResult LoadFromStream(Stream stream, bool isShowWithMedia, bool isPatchOnly, string filePath);

        /// <summary>
        /// This finishes the import and loads the selected fixtures from all libraries
        /// </summary>
        void PrepareForImport();

        /// <summary>
        /// Registers an editable model which then will be saved
        /// </summary>
        /// <param name="model">An editable model</param>
        void RegisterModel(IEditableModel model);

        /// <summary>
        /// Registers an observer with the model's writer and reader
        /// </summary>
        /// <param name="modelObserver">The model observer</param>
        void RegisterModelObserver(IModelObserver modelObserver);

        /// <summary>
        /// Registers a model reader which then will be used to read persistent model objects from the file.
        /// The model reader is able to read optional data like the fixture library. The more compatible data is available, the easier it will be to provide compatibility with older versions.
        /// It is recommended to implement a model reader via <see cref="IPersistentModelReader"/> before changing the <see cref="IPersistentModel"/>.
        /// This way it will be easier to provide compatibility with old show files.
        /// </summary>
        /// <param name="modelReader">The model reader</param>
        void RegisterModelReader(IPersistentModelReader modelReader);

        /// <summary>
        /// Registers a model updater, which is able to update this model for different versions of the <see cref="IPersistentModel"/>.
        /// The model updater gets invoked if the show file gets read in <see cref="LoadFromStream"/> and the model is about to be initialized with read data that has a different version as the <see cref="IPersistentModel"/>'s version.
        /// </summary>
        /// <param name="modelUpdater">The model updater</param>
        void RegisterModelUpdater(IPersistentModelUpdater modelUpdater);

        /// <summary>
        /// Registers a model writer which then will be used by the IShowFileManager to write persistent model objects to the file.<para />
        /// If the model implements <see cref="IEditableModel"/> it is not necessary to register the model writer, because it will be registered automatically.
        /// </summary>
        /// <param name="modelWriter">The model writer</param>
        void RegisterModelWriter(IPersistentModelWriter modelWriter);

        /// <summary>
        /// Registers a show updater, which is responsible to update the show file between different versions.
        /// </summary>
        /// <param name="showUpdater">The show updater to register.</param>
        void RegisterShowUpdater(IShowFileUpdater showUpdater);

        /// <summary>
        /// Reloads the current show file
        /// </summary>
        /// <returns>A boolean, which indicates if the show file was successfully reloaded</returns>
        bool ReloadShow();

        /// <summary>
        /// Saves the current show into a file.
        /// </summary>
        /// <param name="stream">
        /// The stream which will be used to serialize the presets
        /// (Each call is opening a new file)
        /// </param>
        /// <param name="includeMedia">if set to <c>true</c> the show will contain the required pictures</param>
        /// <param name="resetShowMigration">if set to <c>true</c> the show migration flag is set to false</param>
        /// <param name="additionalObjects">The list of additional objects which should be included in the save process</param>
        /// <param name="modelsToInclude">A list of models which should be written to the show file. Default behavior: Write all registered models.</param>
        /// <returns>Returns a value indicating whether the save operation succeeded.</returns>
        bool SaveToStream(
            Stream stream, 
            bool includeMedia, 
            bool resetShowMigration, 
            IList<object> additionalObjects = null, 
            IList<IEditableModel> modelsToInclude = null,
            string showFileName = null);

        /// <summary>
        /// Unregisters an observer with the model's writer and reader
        /// </summary>
        /// <param name="modelObserver">The model observer</param>
        void UnregisterModelObserver(IModelObserver modelObserver);

        /// <summary>
        /// Imports the patch from the given stream.
        /// </summary>
        /// <param name="persistentShowFileContent">The persistent patch file.</param>
        /// <returns>The result of the operation.</returns>
        LoadShowResult ImportPatch(IPersistentShowFile persistentShowFileContent);

        /// <summary>
        /// Performs an update of the provided persistent template model to the expected persistent model version.
        /// </summary>
        /// <param name="expectedPersistentModelVersion">The persistent model version the <see cref="IPersistentTemplateModel"/> is expected to have.</param>
        /// <param name="expectedPersistentModelType">The type of the expected persistent model.</param>
        /// <param name="persistentModel">The persistent model to update.</param>
        /// <returns>True if the model was successfully updated.</returns>
        bool UpdatePersistentTemplateModelVersion(
            int expectedPersistentModelVersion,
            Type expectedPersistentModelType,
            ref IPersistentModel persistentModel);
    }
}
