using System;
using System.Collections.Generic;

using Torverex.Content.Model;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Contracts.Internal.Threading;
using SympholightCore.ShowManagement.Persistence.ContentModel;

namespace SympholightCore.ContentModel
{
    /// <summary>
    /// The Persistent content model writer.
    /// </summary>
    public sealed class PersistentModelWriter : IPersistentModelWriter
    {
        #region Constants

        /// <summary>
        /// Specifies the current version of the external data model that is supported.
        /// </summary>
        public static int PersistentModelVersion = 7;

        #endregion Constants

        #region Data Members

        /// <summary>
        /// The model whose elements are written.
        /// </summary>
        private readonly DesignTimeContent _parent;
        private readonly ISynchronizationTarget _synchronizationTarget;

        #endregion Data Members

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PersistentModelWriter"/> class.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="synchronizationTarget">If the model is maintained by a synchronized engine, this target should
        /// be specified so that all operations resolving the content model can be executed under synchronization.</param>
        public PersistentModelWriter(DesignTimeContent parent, ISynchronizationTarget synchronizationTarget = null)
        {
            _parent = parent;
            _synchronizationTarget = synchronizationTarget;
        }

        #endregion Constructors

        #region IPersistentModelWriter Members

        public Type GetEditableModelType()
        {
            return typeof(DesignTimeContent);
        }

        public Type GetPersistentModelType()
        {
            return typeof(PersistentContentModel);
        }

        public int GetPersistentModelVersion()
        {
            return PersistentModelVersion;
        }

        /// <summary>
        /// Returns null if any object fails to save, so a partial file is never produced.
        /// </summary>
        public IPersistentModel SaveToPersistentModel()
        {
            // Cleanup the model. It is critical that this operation be performed under
            // synchronization (only for synchronized engines).
            if (_synchronizationTarget != null)
            {
                // Cleanup runs on the engine's synchronization context when one was given, since
                // the model is shared with that engine.
                _synchronizationTarget.ExecuteSynchronized(Cleanup);
            }
            else
            {
                _parent.Cleanup();
            }

            List<PersistentContentObject> values = new List<PersistentContentObject>();
            foreach (var contentObject in _parent.Elements)
            {
                PersistentContentObject value = GetPersistentObject(contentObject);
                if (value == null)
                {
                    // error saving data
                    return null;
                }

                values.Add(value);
            }

            // The version written must match the version the reader accepts, currently 7 in both.
            return new PersistentContentModel
            {
                Version = PersistentModelVersion, ContentObjects = values
            };
        }

        /// <summary>
        /// Returns null as soon as one property fails to save; the caller treats that as a failed
        /// save of the whole model.
        /// </summary>
        public static PersistentContentObject GetPersistentObject(DesignTimeContentObject contentObject)
        {
            PersistentContentObject value = new PersistentContentObject
            {
                ID = contentObject.ID,
                Type = contentObject.Type.Identifier,
                Properties = new List<PersistentContentObjectProperty>()
            };

            foreach (var property in contentObject.Properties)
            {
                PersistentContentObjectProperty p = new PersistentContentObjectProperty
                {
                    Name = property.Description.Identifier
                };

                if (!property.SavePersistentValue(p))
                {
                    // error saving property
                    return null;
                }

                value.Properties.Add(p);
            }

            return value;
        }

        #endregion IPersistentModelWriter Members

        #region Helpers

        private void Cleanup()
        {
            _parent.Cleanup();
        }

        #endregion Helpers
    }
}
