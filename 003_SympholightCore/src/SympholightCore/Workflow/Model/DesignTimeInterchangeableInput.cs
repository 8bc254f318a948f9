/*
 * Holds a block input that can be either a data port or a property, and swaps between the two on
 * request. Changing CurrentContentType builds the new content from the input descriptor and
 * carries over the display name and, where possible, the data type. It notifies the owning block
 * before and after the swap, raises the type and content events, and only then disconnects an old
 * port. ChangeContent swaps content without any notification. Loading from persistence first
 * forces the persisted content type, then hands the details to the port or property loader.
 */
using System;
using Torverex.Contracts.Internal.EventArgs;
using log4net;
using SympholightCore.Workflow.Model.Descriptors;
using SympholightCore.Workflow.Persistence;

namespace SympholightCore.Workflow.Model
{
    public sealed class DesignTimeInterchangeableInput : IDesignTimeInterchangeableInput
    {
        private readonly InterchangeableInputDescriptor _inputDescriptor;
        private readonly IDesignTimeBlock _owner;

        public DesignTimeInterchangeableInput(IDesignTimeBlock owner, InterchangeableInputDescriptor descriptor, IInterchangeableInputContent content)
        {
            CurrentContent = content;
            _inputDescriptor = descriptor;
            _owner = owner;
        }

        public string Identifier => CurrentContent == null ? String.Empty : CurrentContent.Identifier;
        public string Displayname => CurrentContent == null ? String.Empty : CurrentContent.DisplayName;



        public InterchangeableInputDescriptor InputDescriptor => _inputDescriptor;

        public IInterchangeableInputContent CurrentContent { get; private set; }

        public InterchangeableInputType CurrentContentType
        {
            // Any content that is not a DesignTimePort, including null, counts as a property.
            get => CurrentContent is DesignTimePort
                ? InterchangeableInputType.Port
                : InterchangeableInputType.Property;
            set
            {
                var oldContentType = CurrentContentType;

                if (value != oldContentType)
                {
                    var oldContent = CurrentContent;
                    ((IDesignTimeBlockChangeHandler)Owner).OnInterchangeableInputTypeIsChanging(this, value);
                    if (value == InterchangeableInputType.Port)
                    {
                        // The new port takes over the old property's data type; the port's setter
                        // ignores it if the port descriptor does not list that type.
                        CurrentContent = InputDescriptor.PortDescriptor.CreateDesignTimePort(Owner);
                        ((IDesignTimeDataPort)CurrentContent).CurrentDataType = ((IDesignTimeBlockProperty)oldContent).CurrentDataType;
                    }
                    else
                    {
                        var currentType = ((IDesignTimeDataPort)oldContent).CurrentDataType;
                        var targetDescriptor = InputDescriptor.PropertyDescriptor;
                        // If the property descriptor lists the port's current type, a descriptor
                        // converted to that type is used; otherwise the property is built from the
                        // unmodified property descriptor.
                        for (int index = 0; index < targetDescriptor.DataTypes.Length; index++)
                        {
                            var dataType = targetDescriptor.DataTypes[index];
                            if (dataType == currentType)
                            {
                                targetDescriptor = currentType.CreateConvertedDescriptor(InputDescriptor.PropertyDescriptor);
                                break;
                            }
                        }

                        CurrentContent = targetDescriptor.CreateDesignTimeInstance(Owner);
                    }

                    CurrentContent.DisplayName = oldContent.DisplayName;
                    ((IDesignTimeBlockChangeHandler)Owner).OnInterchangeableInputTypeChanged(this, oldContent);
                    CurrentContentTypeChanged?.Invoke(this, new ValueChangedEventArgs<InterchangeableInputType>(oldContentType, value));
                    CurrentContentChanged?.Invoke(this, new ValueChangedEventArgs<IInterchangeableInputContent>(oldContent, CurrentContent));

                    // The old port is disconnected only after the events, so handlers still see
                    // its connections.
                    if (oldContentType == InterchangeableInputType.Port)
                    {
                        var port = (IDesignTimePort)oldContent;
                        port.Disconnect();
                    }

                    if (!Owner.Owner.SilentUpdate)
                    {
                        Owner.Owner.IsDirty = true;
                    }
                }
            }
        }
        public IDesignTimeBlock Owner => _owner;

        public event EventHandler<ValueChangedEventArgs<InterchangeableInputType>> CurrentContentTypeChanged;
        public event EventHandler<ValueChangedEventArgs<IInterchangeableInputContent>> CurrentContentChanged;

        /// <summary>
        /// Replaces the content without raising events, notifying the owner or marking the workflow
        /// dirty; an old port is disconnected, and the old content is returned to the caller.
        /// </summary>
        public IInterchangeableInputContent ChangeContent(IInterchangeableInputContent newContent)
        {
            var oldContent = CurrentContent;
            CurrentContent = newContent;

            if (oldContent is IDesignTimePort connectedOldContent)
            {
                connectedOldContent.Disconnect();
            }

            return oldContent;
        }

        public bool LoadPersistentInput(IPersistentWorkflowInterchangeableInput source, IDesignTimeBlock owner, ILog logTarget = null)
        {
            // Errors go to the owning workflow's log unless a target is passed.
            logTarget ??= Owner.Owner.Log;
            var result = false;

            // if we want a port
            if (source.Type == InterchangeableInputType.Port)
            {
                // if we already have a port, we it wont't change
                // otherwise the content gets replaced
                CurrentContentType = InterchangeableInputType.Port;
                // Only data ports are loaded; a persisted port of another class leaves the
                // switched content in place and returns false.
                if (source.Port.Type == PortClass.DataPort)
                {
                    if (!((IDesignTimePort)CurrentContent).LoadPersistentPort(source.Port, logTarget))
                    {
                        return false;
                    }

                    result = true;
                }
            }
            else if (source.Type == InterchangeableInputType.Property)
            {
                // if the interchangable input is now set to port, but we serialized a property
                // then we have to switch the content type to property again
                CurrentContentType = InterchangeableInputType.Property;
                var persistentProperty = source.Property;
                var property = (IDesignTimeBlockProperty)CurrentContent;

                // assign name
                if (source.Property.DisplayName != null)
                {
                    property.DisplayName = source.Property.DisplayName;
                }

                // sets the current data type
                if (persistentProperty.ValueType != property.CurrentDataType.Name)
                {
                    // A persisted type name that differs from the property's current type rebuilds
                    // the content from the descriptor converted to the matching entry of
                    // DataTypes.
                    bool typeFound = false;
                    if (property.Descriptor.DataTypes != null)
                    {
                        for (var index = 0; index < property.Descriptor.DataTypes.Length; index++)
                        {
                            var dataType = property.Descriptor.DataTypes[index];
                            if (dataType.Name == persistentProperty.ValueType)
                            {
                                typeFound = true;
                                var targetDescriptor = property.Descriptor.DataTypes[index].CreateConvertedDescriptor(property.Descriptor);
                                CurrentContent = targetDescriptor.CreateDesignTimeInstance(Owner);
                                break;
                            }
                        }
                    }

                    // A null DataTypes list or an unmatched name fails the load before any value
                    // is read.
                    if (!typeFound)
                    {
                        logTarget.ErrorFormat($"Die Property '{property.DisplayName}' (Block: '{Owner.Id}') erwartet den Datentyp '{persistentProperty.ValueType}', der einer von '{property.CurrentDataType.Name}' sein muss.");
                        return false;
                    }
                }

                // The value is loaded into CurrentContent, which may be the rebuilt property
                // rather than the one captured above.
                if (!((IDesignTimeBlockProperty)CurrentContent).LoadPersistentValue(source.Property))
                {
                    return false;
                }

                result = true;
            }
            else
            {
                // A content type that is neither port nor property fails the load without touching
                // the current content.
                logTarget.ErrorFormat($"Unbekannter Typ der austauschbaren Inhalts aus der Persistenz geladen: {source.Type}.");
                return false;
            }

            return result;
        }
    }
}
