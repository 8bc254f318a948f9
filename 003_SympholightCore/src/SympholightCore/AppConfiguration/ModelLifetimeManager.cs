/*
 * Holds the design-time models and universe repositories of the open show, folds their dirty flags
 * into one IsDirty value and one IsDirtyChanged event, and resets them together. Most models are
 * passed in, the scene and workflow models are created here, and the content model comes from the
 * IoC container when the field initializes. The constructor records the creating thread, and
 * CheckThreadAccessViolation compares later callers with it, raising an event rather than
 * throwing. The most recently constructed instance is published through the static
 * ThreadAccessProtection property.
 */
using System;
using System.Threading;
using Torverex.Base;
using Torverex.Contracts.Internal;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Devices.Rdm.Model.DesignTimeModel;
using Torverex.EDmx;
using Torverex.Sympholight.EDmx;
using SympholightCore.Arrangement;
using SympholightCore.Scripting.Model;
using SympholightCore.Workflow.Model;
using Torverex.Content.Model;

namespace SympholightCore.AppConfiguration
{
    /// <summary>
    /// Manages model lifetime of all editable models in the current show.
    /// </summary>
    public sealed class ModelLifetimeManager : IThreadAccessProtection, IDisposable
    {
        #region Private Fields

        private readonly string _threadName;
        private readonly int _threadId;
        /// <summary>
        /// Shared by every instance; each constructor overwrites it, so it always refers to the
        /// last manager created.
        /// </summary>
        private static IThreadAccessProtection _threadAccessProtection;
        private readonly ArtNetUniverseRepositorySympholight _artNetUniverseRepository;
        private readonly StreamingAcnUniverseRepositorySympholight _streamingAcnUniverseRepository;
        private readonly SequenceRepositorySympholight _sequenceRepository;
        private readonly ISystemModel _systemModel;
        private readonly RdmDesignTimeModel _rdmDesignTimeModel;
        private readonly LayoutModel _layoutModel;
        private readonly SceneModel _sceneModel;
        /// <summary>
        /// Resolved from the IoC container as the object is built, before the constructor body
        /// runs, instead of being passed in like the other models.
        /// </summary>
        private readonly DesignTimeContent _designTimeContent = IoC.Get<DesignTimeContent>();
        private readonly ScriptModel _scriptModel;
        private readonly IDesignTimeWorkflowModel _designTimeWorkflowModel;

        #endregion

        #region Constructor

        /// <summary>
        /// Only artNetUniverseRepository is checked explicitly, but every model except
        /// sequenceRepository is dereferenced when subscribing to IsDirtyChanged, so those must be
        /// non-null too; scriptModel must also be a ScriptModel, or the cast throws
        /// InvalidCastException.
        /// </summary>
        internal ModelLifetimeManager(ISystemModel systemModel, RdmDesignTimeModel rdmDesignTimeModel, IScriptModel scriptModel, LayoutModel layoutModel, ArtNetUniverseRepositorySympholight artNetUniverseRepository, 
                                    StreamingAcnUniverseRepositorySympholight streamingAcnUniverseRepository, SequenceRepositorySympholight sequenceRepository, bool doThreadGuard = true)
        {
            if (artNetUniverseRepository == null)
            {
                throw new ArgumentNullException(nameof(artNetUniverseRepository));
            }

            ThreadAccessProtection = this;
            // Passing doThreadGuard as false stores -1, which CheckThreadAccessViolation treats as
            // having no owning thread and never reports.
            _threadId = doThreadGuard ? Thread.CurrentThread.ManagedThreadId : -1;
            _threadName = Thread.CurrentThread.Name;
            _systemModel = systemModel;
            _rdmDesignTimeModel = rdmDesignTimeModel;
            _layoutModel = layoutModel;
            _sceneModel = new SceneModel();
            _scriptModel = (ScriptModel) scriptModel;
            _designTimeWorkflowModel = new DesignTimeWorkflowModel();
            _artNetUniverseRepository = artNetUniverseRepository;
            _streamingAcnUniverseRepository = streamingAcnUniverseRepository;
            _sequenceRepository = sequenceRepository;

            // Each model's change notification goes through OnIsDirtyChanged, so subscribers of
            // this manager hear about a change in any of them.
            DesignTimeContent.IsDirtyChanged += OnIsDirtyChanged;
            SystemModel.IsDirtyChanged += OnIsDirtyChanged;
            RdmDesignTimeModel.IsDirtyChanged += OnIsDirtyChanged;
            LayoutModel.IsDirtyChanged += OnIsDirtyChanged;
            SceneModel.IsDirtyChanged += OnIsDirtyChanged;
            ScriptModel.IsDirtyChanged += OnIsDirtyChanged;
            DesignTimeWorkflowModel.IsDirtyChanged += OnIsDirtyChanged;
            ArtNetUniverseRepository.IsDirtyChanged += OnIsDirtyChanged;
            StreamingAcnUniverseRepository.IsDirtyChanged += OnIsDirtyChanged;
        }

        #endregion


        #region IDisposable implementation

        /// <inheritdoc cref="IDisposable" />
        public void Dispose()
        {
            // Disposal not implemented any more, because some design time model instances still being refernced, e.g. by the script editor or script debugger.
        }

        #endregion

        #region Public Properties

        public static IThreadAccessProtection ThreadAccessProtection
        {
            get { return _threadAccessProtection; }
            private set { _threadAccessProtection = value; }
        }

        public ArtNetUniverseRepositorySympholight ArtNetUniverseRepository
        {
            get { return _artNetUniverseRepository; }
        }

        public StreamingAcnUniverseRepositorySympholight StreamingAcnUniverseRepository
        {
            get { return _streamingAcnUniverseRepository; }
        }

        public SequenceRepositorySympholight SequenceRepository
        {
            get { return _sequenceRepository; }
        }

        public ISystemModel SystemModel
        {
            get { return _systemModel; }
        }

        public RdmDesignTimeModel RdmDesignTimeModel
        {
            get { return _rdmDesignTimeModel; }
        }

        public LayoutModel LayoutModel
        {
            get { return _layoutModel; }
        }

        public SceneModel SceneModel
        {
            get { return _sceneModel; }
        }

        public DesignTimeContent DesignTimeContent
        {
            get { return _designTimeContent; }
        }

        public ScriptModel ScriptModel
        {
            get { return _scriptModel; }
        }

        public IDesignTimeWorkflowModel DesignTimeWorkflowModel
        {
            get { return _designTimeWorkflowModel; }
        }

        /// <summary>
        /// Reads true if any of the nine aggregated sources is dirty; assigning pushes the same
        /// value to each of them, so setting false clears every flag at once.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                return SystemModel.IsDirty || RdmDesignTimeModel.IsDirty || LayoutModel.IsDirty || SceneModel.IsDirty || DesignTimeContent.IsDirty ||
                    ScriptModel.IsDirty || DesignTimeWorkflowModel.IsDirty || ArtNetUniverseRepository.IsDirty|| StreamingAcnUniverseRepository.IsDirty;
            }
            set
            {
                SystemModel.IsDirty = value;
                RdmDesignTimeModel.IsDirty = value;
                LayoutModel.IsDirty = value;
                SceneModel.IsDirty = value;
                DesignTimeContent.IsDirty = value;
                ScriptModel.IsDirty = value;
                DesignTimeWorkflowModel.IsDirty = value;
                ArtNetUniverseRepository.IsDirty = value;
                StreamingAcnUniverseRepository.IsDirty = value;
            }
        }

        #endregion

        #region Public Events

        /// <summary>
        /// Raised with the original model as sender, not this manager, whenever any subscribed
        /// model reports a dirty change.
        /// </summary>
        public event EventHandler IsDirtyChanged;

        #endregion

        #region IThreadAccessProtection Members

        /// <inheritdoc cref="IThreadAccessProtection" />
        public event EventHandler ThreadAccessViolationOccured;

        /// <inheritdoc cref="IThreadAccessProtection" />
        public void CheckThreadAccessViolation()
        {
            // Example: if the manager was created on thread 1 with guarding on, a call from thread
            // 5 raises ThreadAccessViolationOccured, while the same call from thread 1, or any
            // call when the stored id is -1, does nothing.
            if (_threadId != -1 && _threadId != Thread.CurrentThread.ManagedThreadId)
            {
                ThreadAccessViolationOccured?.Invoke((object) this, new EventArgs());
            }
        }

        #endregion

        /// <summary>
        /// Resets the same nine sources that IsDirty aggregates, one after another, starting with
        /// the content model.
        /// </summary>
        public void Reset()
        {
            DesignTimeContent.Reset();
            SystemModel.Reset();
            RdmDesignTimeModel.Reset();
            LayoutModel.Reset();
            SceneModel.Reset();
            ScriptModel.Reset();
            DesignTimeWorkflowModel.Reset();
            ArtNetUniverseRepository.Reset();
            StreamingAcnUniverseRepository.Reset();
        }

        #region Private Members

        /// <summary>
        /// Forwards the sender and arguments unchanged, so a listener can tell which model changed.
        /// </summary>
        private void OnIsDirtyChanged(object sender, EventArgs e)
        {
            IsDirtyChanged?.Invoke(sender, e);
        }

        #endregion
    }
}
