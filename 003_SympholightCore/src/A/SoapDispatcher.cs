/*
 * Answers SOAP value-access requests against the shared RuntimeContent: subscribing and
 * unsubscribing, long-polling for subscribed changes, reading values by key, reading values
 * changed since a timestamp, writing values, and listing all published keys. Each Handle overload
 * validates its request and resolves key names of three slash-separated parts to RuntimeProperty
 * objects. It then builds a response and sends it through UpnPWebApiService, which also sends
 * every fault. Handlers for content events, attached in the constructor, record each property's
 * last UTC change time, prune a map of per-client set counts, and pass each change to every
 * subscription. The polling and writing handlers read these two maps, and each map is guarded by
 * locking the map itself.
 */
using Torverex.Content.Model;
using Torverex.Contracts.Internal.Common;
using SympholightCore.Http.Core;
using SympholightCore.Http.Soap;
using SympholightCore.A_.B_;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace A
{
    /// <summary>
    /// Dispatches SOAP requests to the correct content handle methods.
    /// </summary>
    class SoapDispatcher
    {
        /// <summary>
        /// A reference to the UPnP handler.
        /// </summary>
        private readonly UpnPWebApiService server;

        /// <summary>
        /// A reference to the content.
        /// </summary>
        private readonly RuntimeContent content;
        /// <summary>
        /// A dictionary with <see cref="RuntimeProperty"/>s and their time of the last modification.
        /// </summary>
        private readonly Dictionary<RuntimeProperty, DateTime> modificationTimes = new Dictionary<RuntimeProperty, DateTime>();
        /// <summary>
        /// A dictionary of all subscriptions.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, PropertySubscription> subscriptions = new ConcurrentDictionary<Guid, PropertySubscription>();
        /// <summary>
        /// A dictionary that is used to detect endless loops.
        /// </summary>
        private readonly Dictionary<ClientVarsetTuple, int> setCounts = new Dictionary<ClientVarsetTuple, int>();

        /// <summary>
        /// Initializes a new instance of the <see cref="SoapDispatcher"/> class.
        /// </summary>
        /// <param name="server">The server.</param>
        /// <param name="content">The content.</param>
        public SoapDispatcher(UpnPWebApiService server, RuntimeContent content)
        {
            this.server = server;
            this.content = content;

            // From here on, every property change, cleanup and collection change of the content
            // reaches this instance. These handlers are the only writers of modificationTimes, and
            // they also prune the setCounts that the set-values handler fills.
            this.content.PropertyChanged += OnPropertyChanged;
            this.content.CleanupFinished += OnCleanupFinished;
            this.content.ContentChanged += OnContentChanged;
        }

        /// <summary>
        /// Handles the subscribe request.
        /// </summary>
        /// <param name="context">The HTTP context.</param>
        /// <param name="request">The decoded SOAP request.</param>
        public void Handle(HttpContext context, SoapSubscribeRequest request)
        {
            // Create decides whether the request is acceptable. A null result is the only
            // rejection path here, and it is answered with a fault carrying code 402.
            PropertySubscription subscription = PropertySubscription.Create(request, content);
            if (subscription == null)
            {
                server.Send(context, 402, EHC.H(174622));
            }
            else
            {
                // The subscription's Handle is the key. If that Guid is already stored, the new
                // subscription replaces the old one, so the handle always maps to the most recent
                // object.
                subscriptions.AddOrUpdate(subscription.Handle, subscription, (key, value) => subscription);

                var res = new SoapSubscribeResponse
                {
                    Handle = subscription.Handle.ToString()
                };
                // The handle goes back as Guid text, and later unsubscribe and
                // get-subscribed-values requests must present it in a form that Guid.TryParse
                // accepts.
                server.Send(context, res.ToEnvelope());
            }
        }

        /// <summary>
        /// Handles the unsubscribe request.
        /// </summary>
        /// <param name="context">The HTTP context.</param>
        /// <param name="request">The decoded SOAP request.</param>
        public void Handle(HttpContext context, SoapUnsubscribeRequest request)
        {
            // A missing, unparseable or unknown handle all produce the same 402 fault. The
            // short-circuit order keeps TryParse from ever running on null.
            if (request.Handle == null || !Guid.TryParse(request.Handle, out Guid handle) || !subscriptions.ContainsKey(handle))
            {
                server.Send(context, 402, EHC.H(174622));
            }
            else
            {
                // Remove the subscription.
                subscriptions.TryRemove(handle, out _);
                // The empty success reply is sent without checking the result of TryRemove, since
                // the key was found just before.
                server.Send(context, new SoapUnsubscribeResponse().ToEnvelope());
            }
        }

        /// <summary>
        /// Handles a request for new value changes.
        /// </summary>
        /// <param name="context">The HTTP context.</param>
        /// <param name="request">The decoded SOAP request.</param>
        public void Handle(HttpContext context, SoapGetSubscribedValuesRequest request)
        {
            // Collects the properties to report. It is filled either wholesale from an active
            // subscription or by comparing recorded change times with the client's timestamp.
            List<RuntimeProperty> properties = new List<RuntimeProperty>();
            // Both the handle and the timestamp are required. Any missing piece or an unknown
            // handle yields the 402 fault, and nothing else is sent for this request.
            if (request.Handle == null || request.Timestamp == null || !Guid.TryParse(request.Handle, out Guid handle) || !subscriptions.TryGetValue(handle, out PropertySubscription subscription))
            {
                // If the request is invalid report an error.
                server.Send(context, 402, EHC.H(174622));
            }
            else
            {
                DateTime timestamp;
                // The same format string is used for every outgoing Timestamp, so a Timestamp
                // taken from an earlier response of this class parses here.
                if (!DateTime.TryParseExact(request.Timestamp, EHC.H(174647), CultureInfo.InvariantCulture, DateTimeStyles.None, out timestamp))
                {
                    server.Send(context, 402, EHC.H(174622));
                }
                else
                {
                    // modificationTimes holds DateTime.UtcNow values, so a Local result is
                    // converted before comparing. Utc and Unspecified values are compared as they
                    // are.
                    if (timestamp.Kind == DateTimeKind.Local)
                    {
                        timestamp = timestamp.ToUniversalTime();
                    }

                    string currentTimestamp;
                    // Captured before scanning, so a change recorded during the scan has a time at
                    // or after this stamp and is reported to a later request that sends this stamp
                    // back.
                    currentTimestamp = DateTime.UtcNow.ToString(EHC.H(174647));

                    // IsActive is read and cleared here. When it is set, every subscribed property
                    // is reported regardless of change times, and ResetChanged runs afterwards.
                    if (subscription.IsActive)
                    {
                        subscription.IsActive = false;
                        // This is the first client request after sending a notification, we assume that was the true subscribed state.
                        properties.AddRange(subscription.SubscribedProperties.Values);
                        subscription.ResetChanged();
                    }
                    else
                    {
                        // Compare the property modification timestamp with the last request to the timestamp in the request
                        // and only add the more recent once.
                        lock (modificationTimes)
                        {
                            // Example: client timestamp 10:00:00, property A changed at 10:00:05,
                            // B at 09:59:50, and C has no recorded change. Only A is added; C is
                            // absent from modificationTimes, so it is never reported on this path.
                            foreach (RuntimeProperty subscribedProperty in subscription.SubscribedProperties.Values)
                            {
                                // The comparison is >=, so a change stamped exactly at the client
                                // timestamp is reported again rather than skipped.
                                if (modificationTimes.TryGetValue(subscribedProperty, out DateTime requestTimestamp) && requestTimestamp >= timestamp)
                                {
                                    // Only add properties that are more recent than the request.
                                    properties.Add(subscribedProperty);
                                }
                            }

                            // This call resets the last notification time.
                            subscription.ResetChanged();
                        }
                    }

                    // If we have any property updates, send them to the client.
                    if (properties.Count > 0)
                    {
                        // The reply carries the stamp captured before the scan. Each property
                        // becomes one KeyValueElement, and the array is sized to the list, so
                        // every slot is filled.
                        SoapGetSubscribedValuesResponse msg = new SoapGetSubscribedValuesResponse
                        {
                            Timestamp = currentTimestamp,
                            Values = new KeyValuesRoot
                            {
                                KeyValues = new KeyValuesElement
                                {
                                    KeyValue = new KeyValueElement[properties.Count]
                                }
                            }
                        };

                        int i = 0;
                        foreach (RuntimeProperty pv in properties)
                        {
                            msg.Values.KeyValues.KeyValue[i] = new KeyValueElement
                            {
                                Name = string.Format(EHC.H(174650), pv.OwnerObject.Type.ContentClass.DisplayName, pv.OwnerObject.ID, pv.Description.Identifier),
                                Value = new[]
                                {
                                    new KeyValueEntry
                                    {
                                        // Every key carries exactly one entry at index 0. A null
                                        // text value is sent as an empty string.
                                        Index = 0,
                                        Value = pv.GetTextValue() ?? string.Empty
                                    }
                                }
                            };
                            i++;
                        }

                        server.Send(context, msg.ToEnvelope());
                    }
                    else
                    {
                        // Otherwise enable active waiting.
                        bool isActiveWaiting = subscription.WaitForChange();

                        // The stamp is taken again after waiting, so the client's next poll starts
                        // from the end of the wait rather than from its beginning.
                        currentTimestamp = DateTime.UtcNow.ToString(EHC.H(174647));
                        // Change times are scanned again only when WaitForChange returns true. On
                        // false the list stays empty, and the reply below carries no values, only
                        // the new timestamp.
                        if (isActiveWaiting)
                        {
                            // Compare the property modification timestamp with the last request to the timestamp in the request
                            // and only add the more recent once.
                            lock (modificationTimes)
                            {
                                // Same rule as the earlier scan: a property is reported when its
                                // last change time is at or after the client timestamp.
                                foreach (RuntimeProperty subscribedProperty in subscription.SubscribedProperties.Values)
                                {
                                    if (modificationTimes.TryGetValue(subscribedProperty, out DateTime requestTimestamp) && requestTimestamp >= timestamp)
                                    {
                                        // Only add properties that are more recent than the request.
                                        properties.Add(subscribedProperty);
                                    }
                                }

                                // This call resets the last notification time.
                                subscription.ResetChanged();
                            }
                        }

                        // Unlike the branch above, this reply is sent even with zero properties,
                        // which still gives the client a fresh timestamp for its next poll.
                        SoapGetSubscribedValuesResponse msg = new SoapGetSubscribedValuesResponse
                        {
                            Timestamp = currentTimestamp,
                            Values = new KeyValuesRoot
                            {
                                KeyValues = new KeyValuesElement
                                {
                                    KeyValue = new KeyValueElement[properties.Count]
                                }
                            }
                        };

                        int i = 0;
                        foreach (RuntimeProperty pv in properties)
                        {
                            msg.Values.KeyValues.KeyValue[i] = new KeyValueElement
                            {
                                Name = string.Format(EHC.H(174650), pv.OwnerObject.Type.ContentClass.DisplayName, pv.OwnerObject.ID, pv.Description.Identifier),
                                Value = new[]
                                {
                                    new KeyValueEntry
                                    {
                                        Index = 0,
                                        Value = pv.GetTextValue() ?? string.Empty
                                    }
                                }
                            };
                            i++;
                        }

                        server.Send(context, msg.ToEnvelope());
                    }
                }
            }
        }

        /// <summary>
        /// Handles a request for a given value.
        /// </summary>
        /// <param name="context">The HTTP context.</param>
        /// <param name="request">The decoded SOAP request.</param>
        public void Handle(HttpContext context, SoapGetValuesRequest request)
        {
            // KeySet must be present, but a null or empty key list is accepted and produces a
            // response with no values.
            if (request.Keys == null || request.Keys.KeySet == null)
            {
                server.Send(context, 402, EHC.H(174622));
            }
            else
            {
                List<RuntimeProperty> properties = new List<RuntimeProperty>();

                if (request.Keys.KeySet.Keys != null)
                {
                    foreach (KeySetKey key in request.Keys.KeySet.Keys)
                    {
                        if (!string.IsNullOrEmpty(key.Name))
                        {
                            // The first part is not checked, the second must parse as the object
                            // Guid, and the third names the property. Example: 'Lamp/<guid>/Level'
                            // gives 3 parts and looks up Level on that object; 'Level' alone, or a
                            // name with four parts, is skipped.
                            string[] keys = key.Name.Split(new[] { '/' });

                            if (keys.Length == 3 && Guid.TryParse(keys[1], out Guid id))
                            {
                                // Unknown objects and unknown property identifiers are skipped
                                // silently, so the response can hold fewer values than were
                                // requested.
                                RuntimeContentObject instance = content.GetInstance(id, true);
                                if (instance != null)
                                {
                                    RuntimeProperty prop = instance.FindPropertyByIdentifier(keys[2]);
                                    // Each instance obtained from GetInstance is released right
                                    // after the lookup, while the property reference is kept for
                                    // building the response.
                                    instance.Release();

                                    if (prop != null)
                                    {
                                        properties.Add(prop);
                                    }
                                }
                            }
                        }
                    }
                }

                // Values appear in request order, and a key repeated in the request yields
                // repeated elements.
                SoapGetValuesResponse msg = new SoapGetValuesResponse
                {
                    Timestamp = DateTime.UtcNow.ToString(EHC.H(174647)),
                    Values = new KeyValuesRoot
                    {
                        KeyValues = new KeyValuesElement
                        {
                            KeyValue = new KeyValueElement[properties.Count]
                        }
                    }
                };

                int i = 0;
                foreach (RuntimeProperty pv in properties)
                {
                    msg.Values.KeyValues.KeyValue[i] = new KeyValueElement
                    {
                        Name = string.Format(EHC.H(174650), pv.OwnerObject.Type.ContentClass.DisplayName, pv.OwnerObject.ID, pv.Description.Identifier),
                        Value = new[]
                        {
                            new KeyValueEntry
                            {
                                Index = 0,
                                Value = pv.GetTextValue() ?? string.Empty
                            }
                        }
                    };
                    i++;
                }

                server.Send(context, msg.ToEnvelope());
            }
        }

        /// <summary>
        /// Handles a request to get all values that changed after the given timestamp.
        /// </summary>
        /// <param name="context">The HTTP context.</param>
        /// <param name="request">The decoded SOAP request.</param>
        public void Handle(HttpContext context, SoapGetChangedValuesRequest request)
        {
            // The timestamp is checked before the key set, and either failure gives the same 402
            // fault.
            if (!DateTime.TryParseExact(request.Timestamp, EHC.H(174647), CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime timestamp))
            {
                server.Send(context, 402, EHC.H(174622));
            }
            else
            {
                if (timestamp.Kind == DateTimeKind.Local)
                {
                    timestamp = timestamp.ToUniversalTime();
                }

                if (request.Keys == null || request.Keys.KeySet == null)
                {
                    server.Send(context, 402, EHC.H(174622));
                }
                else
                {
                    // Captured before any lookup, as in the subscribed-values path, so changes
                    // made while this request runs fall at or after the returned stamp.
                    string currentTimestamp = DateTime.UtcNow.ToString(EHC.H(174647));
                    List<RuntimeProperty> properties = new List<RuntimeProperty>();

                    if (request.Keys.KeySet.Keys != null)
                    {
                        foreach (KeySetKey key in request.Keys.KeySet.Keys)
                        {
                            if (!string.IsNullOrEmpty(key.Name))
                            {
                                string[] keys = key.Name.Split(new[] { '/' });

                                if (keys.Length == 3 && Guid.TryParse(keys[1], out Guid id))
                                {
                                    // Key resolution and release follow the same three-part rule
                                    // as in the plain get-values handler.
                                    RuntimeContentObject instance = content.GetInstance(id, true);
                                    if (instance != null)
                                    {
                                        RuntimeProperty prop = instance.FindPropertyByIdentifier(keys[2]);
                                        instance.Release();

                                        if (prop != null)
                                        {
                                            lock (modificationTimes)
                                            {
                                                // The comparison is strictly greater, so a change
                                                // stamped exactly at the client timestamp is not
                                                // returned here, whereas the subscribed path uses
                                                // >=. Properties with no recorded change since the
                                                // last cleanup are never returned.
                                                if (modificationTimes.TryGetValue(prop, out DateTime time) && time > timestamp)
                                                {
                                                    properties.Add(prop);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // An empty list still yields a response with a zero-length value array and the
                    // new timestamp.
                    SoapGetChangedValuesResponse msg = new SoapGetChangedValuesResponse
                    {
                        Timestamp = currentTimestamp,
                        Values = new KeyValuesRoot
                        {
                            KeyValues = new KeyValuesElement
                            {
                                KeyValue = new KeyValueElement[properties.Count]
                            }
                        }
                    };

                    int i = 0;
                    foreach (RuntimeProperty pv in properties)
                    {
                        msg.Values.KeyValues.KeyValue[i] = new KeyValueElement
                        {
                            Name = string.Format(EHC.H(174650), pv.OwnerObject.Type.ContentClass.DisplayName, pv.OwnerObject.ID, pv.Description.Identifier),
                            Value = new[]
                            {
                                new KeyValueEntry
                                {
                                    Index = 0,
                                    Value = pv.GetTextValue() ?? string.Empty
                                }
                            }
                        };
                        i++;
                    }

                    server.Send(context, msg.ToEnvelope());
                }
            }
        }

        /// <summary>
        /// Handles a request, to set one or multiple values.
        /// </summary>
        /// <param name="context">The HTTP context.</param>
        /// <param name="request">The decoded SOAP request.</param>
        public void Handle(HttpContext context, SoapSetValuesRequest request)
        {
            // Values and KeyValues must exist. An absent KeyValue array is accepted and answered
            // with plain success.
            if (request.Values == null || request.Values.KeyValues == null)
            {
                server.Send(context, 402, EHC.H(174622));
            }
            else
            {
                // Mind that we ignore client identifiers here, as we cannot receive the varsets, anyway.
                if (request.Values.KeyValues.KeyValue != null)
                {
                    foreach (KeyValueElement keyValue in request.Values.KeyValues.KeyValue)
                    {
                        if (!string.IsNullOrEmpty(keyValue.Name))
                        {
                            string[] keys = keyValue.Name.Split(new[] { '/' });

                            // Keys use the same three-part form as in the reads. Keys that do not
                            // resolve are skipped without error and do not affect the success
                            // reply.
                            if (keys.Length == 3 && Guid.TryParse(keys[1], out Guid id))
                            {
                                RuntimeContentObject obj = content.GetInstance(id, true);
                                if (obj != null)
                                {
                                    RuntimeProperty prop = obj.FindPropertyByIdentifier(keys[2]);
                                    // Only properties carrying the published attribute are
                                    // written; any other property is ignored rather than rejected.
                                    if (prop != null && prop.Description.HasAttribute(Torverex.Content.Model.Attributes.ContentObjectPropertyPublishedAttribute.AttributeID))
                                    {
                                        bool setResult;
                                        // A missing value array, an empty one, or a null value in
                                        // the first entry all become TryParse(null). Only the
                                        // first entry of each key is ever used.
                                        if (keyValue.Value == null || keyValue.Value.Length == 0 || keyValue.Value[0]?.Value == null)
                                        {
                                            setResult = prop.TryParse(null);
                                        }
                                        else
                                        {
                                            string value = keyValue.Value[0].Value;
                                            bool allowSetting = true;
                                            // SetCount is optional. When it is absent or not an
                                            // integer, allowSetting stays true and no loop check
                                            // runs.
                                            if (keyValue.Value[0].SetCount != null && int.TryParse(keyValue.Value[0].SetCount, out int setCount))
                                            {
                                                // Check for endless loops.
                                                allowSetting = false;
                                                lock (setCounts)
                                                {
                                                    // The loop-check key combines the owner object's ID,
                                                    // the property identifier and the client identifier.
                                                    // A null client identifier is treated as empty by
                                                    // the tuple.
                                                    ClientVarsetTuple tuple = new ClientVarsetTuple(prop.OwnerObject.ID, prop.Description.Identifier, keyValue.Value[0].ClientIdentifier);
                                                    if (setCounts.TryGetValue(tuple, out int loopCount))
                                                    {
                                                        // A write is accepted only when its SetCount is
                                                        // strictly greater than the last accepted one for
                                                        // the same key. Example: stored 5; a request with 5
                                                        // gives 0 and is refused; one with 6 gives 1, is
                                                        // accepted and stores 6; one with 3 afterwards is
                                                        // refused and leaves 6 in place.
                                                        if (setCount - loopCount > 0)
                                                        {
                                                            setCounts[tuple] = setCount;
                                                            allowSetting = true;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // The first SetCount seen for a key is always
                                                        // accepted and becomes the baseline for later
                                                        // comparisons.
                                                        setCounts.Add(tuple, setCount);
                                                        allowSetting = true;
                                                    }
                                                }
                                            }

                                            // This short-circuits, so a refused loop check never
                                            // calls TryParse.
                                            setResult = allowSetting && prop.TryParse(value);
                                        }

                                        // A failed parse or a refused SetCount stops processing:
                                        // the object is released and a 600 fault is sent at once.
                                        // Keys earlier in the request have already been written
                                        // and stay written.
                                        if (!setResult)
                                        {
                                            obj.Release();
                                            server.Send(context, 600, EHC.H(174673));
                                            return;
                                        }
                                    }
                                    // Runs for every resolved object, whether or not its property
                                    // was found, published or written.
                                    obj.Release();
                                }
                            }
                        }
                    }
                }

                // Reached only when no matched write failed, including when nothing matched at
                // all.
                server.Send(context, new SoapSetValuesResponse().ToEnvelope());
            }
        }

        /// <summary>
        /// Handles a request, to get a description of all keys supported.
        /// </summary>
        /// <param name="context">The HTTP context.</param>
        /// <param name="request">The decoded SOAP request.</param>
        public void Handle(HttpContext context, SoapGetKeyDescriptionRequest request)
        {
            // Every instance returned here is released inside the loop, including those that
            // contribute no keys.
            List<RuntimeContentObject> contents = content.GetAllInstances(null);
            List<RuntimeProperty> properties = new List<RuntimeProperty>();

            foreach (RuntimeContentObject instance in contents)
            {
                // Only instances with a non-empty BaseContentClass.PropertyIdentifier value
                // contribute keys, and from those only properties with the published attribute.
                if (!string.IsNullOrEmpty(instance.GetPropertyValue<string, string>(BaseContentClass.PropertyIdentifier)))
                {
                    properties.AddRange(instance.Properties.Where(p => p.Description.HasAttribute(Torverex.Content.Model.Attributes.ContentObjectPropertyPublishedAttribute.AttributeID)));
                }

                instance.Release();
            }

            SoapGetKeyDescriptionResponse msg = new SoapGetKeyDescriptionResponse
            {
                Description = new KeyDescriptionsRoot
                {
                    KeyDescriptions = new KeyDescriptionsRootElement
                    {
                        KeyDescription = new KeyDescriptionElement[properties.Count]
                    }
                }
            };

            int i = 0;
            foreach (RuntimeProperty pv in properties)
            {
                string miny = null;
                string maxy = null;
                // Min and Max stay null when the property has no value-range attribute or a bound
                // is unset, so those fields can be absent from the reply.
                Torverex.Content.Model.Attributes.ContentObjectPropertyValueRangeAttribute att = pv.Description.GetAttribute(Torverex.Content.Model.Attributes.ContentObjectPropertyValueRangeAttribute.AttributeID) as Torverex.Content.Model.Attributes.ContentObjectPropertyValueRangeAttribute;
                if (att != null)
                {
                    if (att.Minimum != null)
                    {
                        miny = att.Minimum.ToString();
                    }
                    if (att.Maximum != null)
                    {
                        maxy = att.Maximum.ToString();
                    }
                }
                // The WriteRequest bit is tested in the Access mask. Any access value containing
                // that bit, alone or with other flags, gets the first string.
                string direction = ((pv.Description.Access & Torverex.Content.Model.ContentObjectPropertyAccess.WriteRequest) == Torverex.Content.Model.ContentObjectPropertyAccess.WriteRequest) ? EHC.H(174727) : EHC.H(174718);
                // Name is built with the same format string and arguments as the names in the
                // value responses.
                msg.Description.KeyDescriptions.KeyDescription[i] = new KeyDescriptionElement
                {
                    Name = string.Format(EHC.H(174650), pv.OwnerObject.Type.ContentClass.DisplayName, pv.OwnerObject.ID, pv.Description.Identifier),
                    Type = pv.Description.Type.RuntimeValueType.Name,
                    Min = miny,
                    Max = maxy,
                    Direction = direction
                };

                i++;
            }

            server.Send(context, msg.ToEnvelope());
        }

        /// <summary>
        /// Handles changes in the content.
        /// </summary>
        /// <param name="sender">The content.</param>
        /// <param name="e">The event arguments.</param>
        private void OnPropertyChanged(object sender, ValueEventArgs<RuntimeProperty> e)
        {
            // Records the change time in UTC under the same lock the readers take. A null property
            // records nothing.
            lock (modificationTimes)
            {
                RuntimeProperty property = e.Value;
                if (property != null)
                {
                    modificationTimes[property] = DateTime.UtcNow;
                }
            }

            // Subscriptions are notified outside the lock, and e.Value is passed on even when it
            // is null. A subscription added while this loop runs is not necessarily notified.
            foreach (PropertySubscription subscription in subscriptions.Values)
            {
                subscription.NotifyChanged(e.Value);
            }
        }

        /// <summary>
        /// Handles content cleanup events.
        /// </summary>
        /// <param name="sender">The content.</param>
        /// <param name="e">The event arguments.</param>
        private void OnCleanupFinished(object sender, ItemCollectionEventArgs<RuntimeContentObject> e)
        {
            // After a cleanup, no property has a recorded change time, so time-based polls report
            // nothing until new changes arrive. Every client's SetCount baseline also starts over.
            lock (modificationTimes)
            {
                // Cleanup the variable pool on cleanup.
                modificationTimes.Clear();
            }

            lock (setCounts)
            {
                setCounts.Clear();
            }
        }

        /// <summary>
        /// Handles content changes events.
        /// </summary>
        /// <param name="sender">The content.</param>
        /// <param name="e">The event arguments.</param>
        private void OnContentChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Reset clears both maps, as a cleanup does. Remove prunes the entries of the removed
            // objects. All other actions leave the maps untouched.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
            {
                lock (modificationTimes)
                {
                    // Cleanup the variable pool on cleanup.
                    modificationTimes.Clear();
                }

                lock (setCounts)
                {
                    setCounts.Clear();
                }
            }
            else if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                // The two maps are locked one after the other, never together, which matches every
                // other method of this class.
                lock (setCounts)
                {
                    // Listen to the remove operations.
                    for (int i = 0; i < e.OldItems.Count; i++)
                    {
                        // We wish to remove every property, we can find to the corresponding instance.
                        List<ClientVarsetTuple> toRemove = new List<ClientVarsetTuple>(e.OldItems.Count);
                        // Old items are cast to Guid, so removal events must carry object IDs.
                        // Matching keys are gathered first because removing from a Dictionary
                        // while enumerating its keys throws.
                        foreach (ClientVarsetTuple key in setCounts.Keys)
                        {
                            if (key.ObjectId == (Guid)e.OldItems[i])
                            {
                                toRemove.Add(key);
                            }
                        }

                        for (int j = 0; j < toRemove.Count; j++)
                        {
                            // Cleanup the variable pool on cleanup.
                            setCounts.Remove(toRemove[j]);
                        }
                    }
                }

                // The same gather-then-remove pattern drops the change time of every property
                // whose owner object ID is among the removed IDs.
                lock (modificationTimes)
                {
                    // Listen to the remove operations.
                    List<RuntimeProperty> toRemove = new List<RuntimeProperty>(e.OldItems.Count);
                    for (int i = 0; i < e.OldItems.Count; i++)
                    {
                        // We wish to remove every property, we can find to the corresponding instance.
                        foreach (RuntimeProperty prop in modificationTimes.Keys)
                        {
                            if (prop.OwnerObject.ID == (Guid)e.OldItems[i])
                            {
                                toRemove.Add(prop);
                            }
                        }
                    }

                    for (int i = 0; i < toRemove.Count; i++)
                    {
                        // Cleanup the variable pool on cleanup.
                        modificationTimes.Remove(toRemove[i]);
                    }
                }
            }
        }

        /// <summary>
        /// This class identifies a unique object id and variable set pair.
        /// </summary>
        private sealed class ClientVarsetTuple
        {
            /// <summary>
            /// The variable set.
            /// </summary>
            private readonly string variableSet;
            /// <summary>
            /// The client identifier.
            /// </summary>
            private readonly string clientIdentifier;
            /// <summary>
            /// Object identifier.
            /// </summary>
            private readonly Guid objectId;

            /// <summary>
            /// Initializes a new instance of the <see cref="ClientVarsetTuple"/> class.
            /// </summary>
            /// <param name="objectId">The object identifier.</param>
            /// <param name="variableSet">The variable set.</param>
            /// <param name="clientIdentifier">The client identifier.</param>
            public ClientVarsetTuple(Guid objectId, string variableSet, string clientIdentifier)
            {
                this.objectId = objectId;
                this.variableSet = variableSet;
                // A null client identifier becomes empty so that Equals and GetHashCode can call
                // methods on this field. All writes without an identifier therefore share one key
                // per object and property.
                this.clientIdentifier = clientIdentifier ?? string.Empty;
            }

            /// <summary>
            /// Gets the object id of this tuple.
            /// </summary>
            public Guid ObjectId { get { return objectId; } }

            /// <summary>
            /// Equals this instance.
            /// </summary>
            /// <param name="obj">The <see cref="object"/> to compare with this instance.</param>
            /// <returns>True when it is equal.</returns>
            public override bool Equals(object obj)
            {
                var result = false;
                ClientVarsetTuple tupleObj = obj as ClientVarsetTuple;
                if (tupleObj != null)
                {
                    // Two tuples are equal only when the object ID, the variable set and the
                    // client identifier all match, with ordinal string comparison.
                    result = ObjectId.Equals(tupleObj.ObjectId) && variableSet.Equals(tupleObj.variableSet) && clientIdentifier.Equals(tupleObj.clientIdentifier);
                }

                return result;
            }

            /// <summary>
            /// Gets the hash code.
            /// </summary>
            /// <returns>The hash code.</returns>
            public override int GetHashCode()
            {
                // Combines the three hashes with the multiplier 397, which stays consistent with
                // Equals because equal tuples have equal fields. variableSet must be non-null, or
                // this call throws.
                return (((0 ^ ObjectId.GetHashCode()) * 397) ^ variableSet.GetHashCode()) * 397 ^ clientIdentifier.GetHashCode();
            }
        }
    }
}
