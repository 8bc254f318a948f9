using System;
using System.Collections.Generic;
using System.Linq;

using Torverex.Base.Data;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.Model;
using Torverex.Devices.Configuration;
using Torverex.Contracts.Internal.ShowManagement.Persistence;
using Torverex.Contracts.Internal.Threading;
using SympholightCore.ShowManagement.Persistence;
using SympholightCore.ShowManagement.Persistence.ContentModel;

namespace SympholightCore.ContentModel
{
    /// <summary>
    /// The Persistent content model reader.
    /// </summary>
    public sealed class PersistentModelReader : IPersistentModelReader
    {
        #region Constants

        /// <summary>
        /// Specifies the current version of the external data model that is supported.
        /// </summary>
        public static int PersistentModelVersion = 7;

        #endregion Constants

        #region Data Members

        /// <summary>
        /// Receives every object read; also supplies existing objects when allowExistingObjects is
        /// set.
        /// </summary>
        private readonly DesignTimeContent _parent;
        /// <summary>
        /// Properties whose values reference other objects; they are resolved only after all
        /// objects are created so forward references work.
        /// </summary>
        private readonly List<DesignTimeProperty> _pendingPropertyValues = new List<DesignTimeProperty>();
        private readonly IEnumerable<ContentObjectType> _supportedTypes;

        /// <summary>
        /// Device info types that are recognised but no longer loaded; reading them succeeds
        /// without creating an object.
        /// </summary>
        private static readonly string[] DeviceContentObjects = new string[] {"DMXDEVINFO","ASCIIDEVINFO","DALIDEVINFO"};

        // Obsolete properties that pertain to ActionPad content objects
        private static readonly string[] ObsoleteProperties = new string[]
        {
            "APIsVisible",
            "APLeft",
            "APTop",
            "APWidth",
            "APHeight",
            "APTabID"
        };

        #endregion Data Members

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PersistentModelReader"/> class.
        /// </summary>
        /// <param name="parent">The content model that will receive data.</param>
        /// <param name="supportedTypes">List content object types that should be read.</param>
        public PersistentModelReader(DesignTimeContent parent, IEnumerable<ContentObjectType> supportedTypes)
        {
            _parent = parent;
            _supportedTypes = supportedTypes;
        }

        #endregion Constructors

        #region IPersistentModelReader Members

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

        public bool LoadFromPersistentModel(IPersistentModel persistentModel)
        {
            // Only PersistentContentModel at exactly version 7 is accepted; older or newer files
            // return false rather than being migrated.
            if (!(persistentModel is PersistentContentModel) || (persistentModel.Version != PersistentModelVersion))
            {
                return false;
            }

            List<DesignTimeContentObject> newobjects;
            return LoadFromPersistentModel((PersistentContentModel)persistentModel, out newobjects);
        }

        public bool UpdateFromPersistentModel(IPersistentModel persistentModel)
        {
            // Incremental updates are not supported; callers always get false.
            return false;
        }

        #endregion IPersistentModelReader Members

        #region Member Functions

        public bool LoadFromPersistentModel(PersistentContentModel persistentModel, out List<DesignTimeContentObject> newObjects)
        {
            return LoadFromPersistentModel(persistentModel, out newObjects, false);
        }

        public bool LoadFromPersistentModel(PersistentContentModel persistentModel, out List<DesignTimeContentObject> newObjects, bool allowExistingObjects)
        {
            newObjects = new List<DesignTimeContentObject>();

            // Clears leftovers from an earlier read that failed before resolving.
            _pendingPropertyValues.Clear();

            if (persistentModel.ContentObjects != null)
            {
                foreach (var persistentObject in persistentModel.ContentObjects)
                {
                    DesignTimeContentObject newObject;

                    // A failed object is logged and skipped, but loading goes on and still returns
                    // true; a partly read object may still be added to newObjects.
                    if (!this.ReadContentObject(persistentObject, out newObject, allowExistingObjects))
                    {
                        ShowFileManager.Log.ErrorFormat("Read error: Unknown object type {0}, ID={1}", persistentObject.Type, persistentObject.ID);
                        ShowFileManager.NotifyLog.WarnFormat("File is corrupted: Unknown object type {0}, ID={1}", persistentObject.Type, persistentObject.ID);
                    }

                    if (newObject != null)
                    {
                        newObjects.Add(newObject);
                    }
                }
            }

            // Runs after every object exists so references between objects in the same file can
            // resolve.
            ResolvePendingProperties();

            return true;
        }

        /// <summary>
        /// Public so callers that read single objects through ReadContentObject can resolve their
        /// pending values afterwards.
        /// </summary>
        public void ResolvePendingProperties()
        {
            for (int i = 0; i < _pendingPropertyValues.Count; ++i)
            {
                _pendingPropertyValues[i].ResolveValueString();
            }

            _pendingPropertyValues.Clear();
        }

        /// <summary>
        /// Reads data of a ContentObject from a persistent object that has been stored to XML.
        /// </summary>
        /// <param name="persistentContentObject">The persistent content object.</param>
        /// <param name="newObject">The new object.</param>
        /// <returns></returns>
        public bool ReadContentObject(PersistentContentObject persistentContentObject, out DesignTimeContentObject newObject)
        {
            return ReadContentObject(persistentContentObject, out newObject, false);
        }

        public bool ReadContentObject(PersistentContentObject persistentContentObject, out DesignTimeContentObject newObject, bool allowExistingObjects)
        {
            newObject = null;

            // When the ID already exists in the model, that object is reused and referenced again
            // instead of being duplicated.
            if (allowExistingObjects)
            {
                newObject = _parent.Find(persistentContentObject.ID);

                if (newObject != null)
                {
                    newObject.AddReference();
                }
            }

            if (newObject != null)
            {
                return true;
            }

            // An object needs a type and a non-empty ID; otherwise it is rejected.
            if (!(persistentContentObject.Type != null && !(persistentContentObject.ID.Equals(Guid.Empty))))
            {
                ShowFileManager.Log.Error("Read error: Invalid object information.");
                return false;
            }
            
            // Get a content object type for reading this persistent object...
            ContentObjectType objectType = null;
            foreach (ContentObjectType t in _supportedTypes)
            {
                if (t.Identifier == persistentContentObject.Type)
                {
                    // Found a supported type
                    objectType = t;
                    break;
                }
            }

            if (objectType != null)
            {
                // Register the identifiers of ActionPad controls that should be recreated...
                UniqueNameComponent uniqueNameComponent = _parent.UniqueNameComponent;
                // Null when the file has no identifier property for this object.
                string logicalName = persistentContentObject.Properties != null
                    ? persistentContentObject.FindProperty(BaseContentClass.PropertyIdentifier.Identifier)?.Value
                    : null;
                // ActionPad control names are reserved before the object is created so later
                // unique-name generation does not hand them out again.
                if (persistentContentObject.Type.Equals(ApButton.Type.Identifier)
                    || persistentContentObject.Type.Equals(ApColorPicker.Type.Identifier)
                    || persistentContentObject.Type.Equals(ApColorPickerWheel.Type.Identifier)
                    || persistentContentObject.Type.Equals(ApIFrame.Type.Identifier)
                    || persistentContentObject.Type.Equals(ApImage.Type.Identifier)
                    || persistentContentObject.Type.Equals(ApLabel.Type.Identifier)
                    || persistentContentObject.Type.Equals(ApToggleButton.Type.Identifier)
                    || persistentContentObject.Type.Equals(ApSlider.Type.Identifier))
                {
                    // Its an ActionPad control, so get the identifier and save if its not null
                    if (!String.IsNullOrEmpty(logicalName))
                    {
                        // register it as a used identifier so it doesn't collide when its recreated
                        uniqueNameComponent.RegisterNameWithoutCheck(logicalName);
                    }
                }

                // Keeps the stored ID so references from other objects still match.
                newObject = _parent.CreateObject(objectType, persistentContentObject.ID);
                if (persistentContentObject.Properties != null)
                {
                    foreach (var p in persistentContentObject.Properties)
                    {
                        var property = newObject.FindPropertyByIdentifier(p.Name);
                        if (property != null)
                        {
                            // All persistent objects are synchronised to the actual properties
                            bool foundPending;
                            // On an invalid value the read stops with false, but the created
                            // object stays in the model with only some properties set.
                            if (!property.LoadPersistentValue((IPersistentContentObjectProperty)p, out foundPending))
                            {
                                ShowFileManager.Log.ErrorFormat("Read error: Invalid persistent value {0} for property {1} with type ID={2}", p.Value, p.Name, persistentContentObject.Type);
                                return false;
                            }
                            else
                            {
                                if (foundPending)
                                {
                                    _pendingPropertyValues.Add(property);
                                }
                            }
                        }
                        else
                        {
                            // do not show warnings anymore, because these objects can never be resolved and
                            // it does not matter if they are discarded during loading...
                            bool obsolete = true;
                            // Despite its name, obsolete is false when the name is in
                            // ObsoleteProperties; a warning is logged only for unknown names
                            // outside that list.
                            for (int i = 0; i < ObsoleteProperties.Length; i++)
                            {
                                if (ObsoleteProperties[i] == p.Name)
                                {
                                    obsolete = false;
                                    break;
                                }
                            }

                            if (obsolete)
                            {
                                ShowFileManager.Log.WarnFormat("Wrong definition: Property '{0}' of object type {1} is missing.", p.Name, persistentContentObject.Type);
                            }
                        }
                    }
                }
            }
            else
            {
                // check whether the object type is one of the device info objects which are valid but are no longer supported...
                for (int index = 0; index < DeviceContentObjects.Length; index++)
                {
                    if (DeviceContentObjects[index] == persistentContentObject.Type)
                    {
                         // ok, we know about this kind of object, but it is no longer supported, so we ignore it
                         return true;
                    }
                }
                
                // Do not try to read objects that are not supported
                ShowFileManager.Log.ErrorFormat("Read error: Object type {0} specified but no implementation can be found or content class plugin is not available.", persistentContentObject.Type);
                return false;
            }

            return true;
        }

        #endregion Member Functions
    }
}
