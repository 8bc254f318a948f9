using System;
using System.Linq;

using Torverex.Content.Model;
using Sequencer = Torverex.Content.Model.Sequencer;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.OldRenderEngine.Engine.Core;
using Torverex.Scripting.Compatibility;
using SympholightCore.AppConfiguration;

namespace SympholightCore.ContentModel
{
    /// <summary>
    /// Observes the content that has been loaded from file and initiates additional activities
    /// for required types of content objects.
    /// </summary>
    public sealed class ContentModelObserver : IModelObserver
    {
        #region Data Members

        private readonly DesignTimeContent _designTimeContent;
        private readonly EngineCore _engine;
        private readonly DateTimeProvider _dateTimeProvider;
        private readonly bool _createInitialSequence;
        private bool _contentModelLoaded;
        private long _defaultFadeTimesForEffects;
        private long _defaultFadeTimesForMedia;

        #endregion Data Members

        #region Constructors

        /// <summary>
        /// Initializes the ContentObserver for a content model.
        /// </summary>
        /// <param name="designTimeContent">The content model to observe</param>
        /// <param name="engine">The engine associated with the content model</param>
        /// <param name="dateTimeProvider">A provider for the current time</param>
        /// <param name="createInitialSequence">Determines whether an initial sequence should be created.</param>
        public ContentModelObserver(
            DesignTimeContent designTimeContent,
            EngineCore engine,
            DateTimeProvider dateTimeProvider,
            bool createInitialSequence)
        {
            _designTimeContent = designTimeContent;
            _engine = engine;
            _dateTimeProvider = dateTimeProvider;
            _createInitialSequence = createInitialSequence;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets or sets the default fade time for effects.
        /// </summary>
        public long DefaultFadeTimesForEffects
        {
            get => _defaultFadeTimesForEffects;
            set => _defaultFadeTimesForEffects = value;
        }

        /// <summary>
        /// Gets or sets the default fade time for media.
        /// </summary>
        public long DefaultFadeTimesForMedia
        {
            get => _defaultFadeTimesForMedia;
            set => _defaultFadeTimesForMedia = value;
        }

        #endregion Properties

        #region IModelObserver Members

        /// <summary>
        /// Gets all content models that are managed by this observer.
        /// </summary>
        /// <returns></returns>
        public System.Collections.Generic.IEnumerable<IEditableModel> GetManagedModels()
        {
            return new IEditableModel[] { _designTimeContent };
        }

        /// <summary>
        /// Called when the content is about to be saved or reloaded.
        /// </summary>
        public void BeforePrepareModelChange()
        {
        }

        /// <summary>
        /// Called when the content is about to be reloaded.
        /// </summary>
        public void PrepareModelChange()
        {
            // Runtime objects are dropped before the design-time model is reloaded, so nothing
            // from the old show remains when Resynchronize runs.
            _engine.RuntimeContent.Clear();

            // The flag makes the release happen only after a successful Resynchronize, matching
            // the single AddReference taken there; a second call without a reload releases
            // nothing.
            if (_contentModelLoaded)
            {
                _contentModelLoaded = false;

                var showInformationInstances = _designTimeContent.GetElementsByClass(
                    ShowInformation.Class);
                if (showInformationInstances.Count > 0)
                {
                    // Releases the reference added in Resynchronize or CreateSynchInfo. Only the
                    // first instance is used, as in Resynchronize.
                    showInformationInstances[0].Release();
                }
            }
        }

        /// <summary>
        /// Called when the content needs resynchronization.
        /// </summary>
        /// <returns>True if the resynchronization was successful.</returns>
        public bool Resynchronize()
        {
            // Only the first ShowInformation instance is used; any further instances are left
            // untouched.
            var showInformationInstances = _designTimeContent.GetElementsByClass(
                ShowInformation.Class);

            if (showInformationInstances.Count == 0)
            {
                // No synchinfo instance was found, create a new one
                CreateSynchInfo();
            }
            else
            {
                // One reference is held per load and released again in PrepareModelChange.
                showInformationInstances[0].AddReference();
                UpdateSynchInfo(showInformationInstances[0]);
            }

            // Set before the remaining steps so PrepareModelChange releases the reference even if
            // a later step fails.
            _contentModelLoaded = true;

            // Looks up the runtime counterpart by the identifier string set in CreateSynchInfo; if
            // no runtime object carries that identifier, the start-up time is not recorded.
            var designTimeInfo = _engine.RuntimeContent.GetObjectByIdentifier("ShowInformation");
            if (designTimeInfo != null)
            {
                designTimeInfo.SetPropertyValue(ShowInformation.PropertyStartUpTime, _dateTimeProvider.Now);
            }

            // A sequence is created only when the caller asked for one and the loaded content has
            // none, so an existing show never gets an extra sequence.
            if (_createInitialSequence)
            {
                // Create an initial sequence if none is available
                var sequences = _designTimeContent.GetElementsByClass(
                    Sequence.Class);

                if (sequences.Count == 0)
                {
                    _designTimeContent.CreateObject(Sequence.Type);
                }
            }

            return true;
        }

        /// <summary>
        /// Called when resynchronization has been completed.
        /// </summary>
        public void NotifyResynchronizeCompleted()
        {
        }

        /// <summary>
        /// Called before the model should be saved to a stream.
        /// </summary>
        /// <returns>True if the model can be saved.</returns>
        public bool PrepareSaveToStream()
        {
            return true;
        }

        /// <summary>
        /// Called when the model has been saved to a steam.
        /// </summary>
        public void NotifySaveToStreamCompleted()
        {
        }

        #endregion IModelObserver Members

        #region Helpers

        /// <summary>
        /// Creates the ShowInformation object with the current default fade times, so those
        /// properties must be set before Resynchronize runs on content without show information.
        /// </summary>
        private void CreateSynchInfo()
        {
            var synchInfo = _designTimeContent.CreateObject(ShowInformation.Type);
            synchInfo.SetPropertyValue(BaseContentClass.PropertyDisplayName, "Show Information");
            // Resynchronize finds the runtime object by this identifier; both strings must stay in
            // step.
            synchInfo.SetPropertyValue(BaseContentClass.PropertyIdentifier, "ShowInformation");
            synchInfo.SetPropertyValue(
                ShowInformation.PropertyDefaultFadeTime, _defaultFadeTimesForEffects);
            synchInfo.SetPropertyValue(
                ShowInformation.PropertyDefaultMediaFadeTime, _defaultFadeTimesForMedia);
            // New shows start at full opacity, 100.0.
            synchInfo.SetPropertyValue(ShowInformation.PropertyOpacity, 100.0f);

            // One reference, released in PrepareModelChange like the reference added for a loaded
            // instance.
            synchInfo.AddReference();

            UpdateSynchInfo(synchInfo);
        }

        /// <summary>
        /// Ensures the show has exactly three post-render steps; a missing list or any other count
        /// is replaced by new color, intensity and RGBW steps in that order.
        /// </summary>
        private void UpdateSynchInfo(DesignTimeContentObject synchInfo)
        {
            var postRenderStepsProperty = (ObjectRefCollectionDesignTimeProperty)synchInfo.GetProperty(
                    ShowInformation.PropertyPostRenderSteps);

            // A list of 2 or 4 steps is discarded entirely, not topped up or trimmed, so custom
            // entries in a wrong-sized list are lost.
            if (postRenderStepsProperty.Value == null || postRenderStepsProperty.Value.Count() != 3)
            {
                var defaultPostRenderSteps = new System.Collections.Generic.List<DesignTimeContentObject>(3);
                defaultPostRenderSteps.Add(_designTimeContent.CreateObject(
                    Sequencer.PostRenderColorEffect.Type));
                defaultPostRenderSteps.Add(_designTimeContent.CreateObject(
                    Sequencer.PostRenderIntensityEffect.Type));
                defaultPostRenderSteps.Add(_designTimeContent.CreateObject(
                    Sequencer.PostRenderRgbwEffect.Type));

                ((ObjectRefCollectionDesignTimeProperty)synchInfo.GetProperty(
                    ShowInformation.PropertyPostRenderSteps)).ReplaceCollection(defaultPostRenderSteps);
            }
        }

        #endregion Helpers
    }
}
