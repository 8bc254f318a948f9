/*
 * Serves the SOAP operations on the runtime content: subscribe, unsubscribe, polling a
 * subscription, reading values, reading values changed since a timestamp, setting values and
 * listing published keys. Each public K overload checks its request and resolves names of three
 * '/'-separated parts to runtime properties: the second part is an object Guid and the third a
 * property identifier. It then answers through the SHS handler's D methods, with either a reply
 * envelope or a fault. Content events feed two shared tables, each guarded by a lock on itself.
 * The first holds the last change time of each property. The second holds the last accepted set
 * count per object, property and client. Both tables are emptied on cleanup or reset and pruned
 * for removed objects.
 */
using Torverex.Content.Model;
using Torverex.Contracts.Internal.Common;
using PropertyUtils = Torverex.Content.Model.PropertyUtils;
using RuntimeProperty = Torverex.Content.Model.RuntimeProperty;
using RuntimeContent = Torverex.Content.Model.RuntimeContent;
using RuntimeContentObject = Torverex.Content.Model.RuntimeContentObject;
using SoapGetChangedValuesResponse = SympholightCore.Http.Soap.SoapGetChangedValuesResponse;
using SoapGetChangedValuesRequest = SympholightCore.Http.Soap.SoapGetChangedValuesRequest;
using SoapGetKeyDescriptionRequest = SympholightCore.Http.Soap.SoapGetKeyDescriptionRequest;
using SoapGetKeyDescriptionResponse = SympholightCore.Http.Soap.SoapGetKeyDescriptionResponse;
using SoapGetSubscribedValuesRequest = SympholightCore.Http.Soap.SoapGetSubscribedValuesRequest;
using SoapGetSubscribedValuesResponse = SympholightCore.Http.Soap.SoapGetSubscribedValuesResponse;
using SoapGetValuesRequest = SympholightCore.Http.Soap.SoapGetValuesRequest;
using SoapGetValuesResponse = SympholightCore.Http.Soap.SoapGetValuesResponse;
using SoapSetValuesRequest = SympholightCore.Http.Soap.SoapSetValuesRequest;
using SoapSetValuesResponse = SympholightCore.Http.Soap.SoapSetValuesResponse;
using SoapSubscribeRequest = SympholightCore.Http.Soap.SoapSubscribeRequest;
using SoapSubscribeResponse = SympholightCore.Http.Soap.SoapSubscribeResponse;
using SoapUnsubscribeRequest = SympholightCore.Http.Soap.SoapUnsubscribeRequest;
using SoapUnsubscribeResponse = SympholightCore.Http.Soap.SoapUnsubscribeResponse;
using SympholightCore.Http.Core;
using SympholightSoap = SympholightCore.Http.Soap;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace A
{
    internal class MHS
    {
        /// <summary>
        /// Identifies one set-count sequence by object, property identifier and client; a null
        /// client identifier is stored as empty, so null and empty clients share one counter.
        /// </summary>
        private sealed class SetCountKey
        {
            private readonly string propertyIdentifier;

            private readonly string clientIdentifier;

            private readonly Guid objectId;

            public Guid ObjectId
            {
                get
                {
                    return objectId;
                }
            }

            public SetCountKey(Guid objectId, string propertyIdentifier, string clientIdentifier)
            {
                this.objectId = objectId;
                this.propertyIdentifier = propertyIdentifier;
                this.clientIdentifier = ((clientIdentifier == null) ? string.Empty : clientIdentifier);
            }

            /// <summary>
            /// Equal only to another SetCountKey with the same object ID and ordinal-equal property
            /// and client identifiers; any other object, including null, compares unequal.
            /// </summary>
            public override bool Equals(object obj)
            {
                bool result = false;
                SetCountKey other = obj as SetCountKey;
                if (other != null)
                {
                    result = (ObjectId.Equals(other.ObjectId) && string.Equals(propertyIdentifier, other.propertyIdentifier) && string.Equals(clientIdentifier, other.clientIdentifier));
                }

                return result;
            }

            /// <summary>
            /// Folds the object ID, property identifier and client identifier in that order by
            /// multiply-and-xor, so keys that are equal under Equals always hash alike.
            /// </summary>
            public override int GetHashCode()
            {
                int result = 0;
                result ^= ObjectId.GetHashCode();
                result = result * 397 ^ propertyIdentifier.GetHashCode();
                return result * 397 ^ clientIdentifier.GetHashCode();
            }
        }

        private readonly RuntimeContent content;

        private readonly SHS soapHandler;

        /// <summary>
        /// Last UTC time each property changed, written by OnPropertyChanged and read by the
        /// polling handlers; every access takes a lock on this dictionary.
        /// </summary>
        private readonly Dictionary<RuntimeProperty, DateTime> changeTimes = new Dictionary<RuntimeProperty, DateTime>();

        /// <summary>
        /// Live subscriptions by handle; a concurrent dictionary, so the property-change handler
        /// can enumerate it while requests add and remove entries.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, GTS> subscriptions = new ConcurrentDictionary<Guid, GTS>();

        /// <summary>
        /// Highest accepted set count per SetCountKey, used by the set-values handler to drop
        /// repeated or older writes; accessed only under a lock on itself.
        /// </summary>
        private readonly Dictionary<SetCountKey, int> setCounts = new Dictionary<SetCountKey, int>();

        /// <summary>
        /// Hooks the content events that keep changeTimes, setCounts and the subscriptions current;
        /// these handlers can run before any request arrives.
        /// </summary>
        public MHS(SHS handler, RuntimeContent runtimeContent)
        {
            soapHandler = handler;
            content = runtimeContent;
            content.PropertyChanged += OnPropertyChanged;
            content.CleanupFinished += OnCleanupFinished;
            content.ContentChanged += OnContentChanged;
        }

        /// <summary>
        /// Builds a subscription from the request and registers it under its handle; a null result
        /// is answered with a 402 fault and nothing is registered.
        /// </summary>
        public void K(HttpContext context, SoapSubscribeRequest request)
        {
            GTS subscription = GTS.K(request, content);
            if (subscription == null)
            {
                soapHandler.D(context, 402, OPS.K(326726));
                return;
            }

            // The update delegate returns the new subscription, so subscribing again with an
            // existing handle replaces the old entry.
            subscriptions.AddOrUpdate(subscription.Handle, subscription, (Guid id, GTS existing) => subscription);
            SoapSubscribeResponse response = new SoapSubscribeResponse
            {
                Handle = subscription.Handle.ToString()
            };
            soapHandler.D(context, response.ToEnvelope());
        }

        /// <summary>
        /// A missing, non-Guid or unknown handle gets a 402 fault; otherwise the subscription is
        /// removed and an empty reply is sent.
        /// </summary>
        public void K(HttpContext context, SoapUnsubscribeRequest request)
        {
            Guid result;
            if (request.Handle == null || !Guid.TryParse(request.Handle, out result) || !subscriptions.ContainsKey(result))
            {
                soapHandler.D(context, 402, OPS.K(326726));
                return;
            }

            subscriptions.TryRemove(result, out GTS _);
            soapHandler.D(context, new SoapUnsubscribeResponse().ToEnvelope());
        }

        /// <summary>
        /// Returns the subscribed properties whose change time is at or after the request
        /// timestamp, together with a fresh timestamp in the same format; a bad handle or timestamp
        /// gets a 402 fault.
        /// </summary>
        public void K(HttpContext context, SoapGetSubscribedValuesRequest request)
        {
            List<RuntimeProperty> list = new List<RuntimeProperty>();
            if (request.Handle == null || request.Timestamp == null || !Guid.TryParse(request.Handle, out Guid key) || !subscriptions.TryGetValue(key, out GTS value))
            {
                soapHandler.D(context, 402, OPS.K(326726));
                return;
            }

            // The timestamp must match the shared format exactly under the invariant culture; any
            // other text, null included, is rejected.
            if (!DateTime.TryParseExact(request.Timestamp, OPS.K(326751), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime result))
            {
                soapHandler.D(context, 402, OPS.K(326726));
                return;
            }

            // Only a Local kind is converted; Utc and Unspecified values are compared unchanged
            // with the UTC change times, so a timestamp without a zone is read as UTC.
            if (result.Kind == DateTimeKind.Local)
            {
                result = result.ToUniversalTime();
            }

            // Taken before the properties are collected, so a change stamped during the scan is no
            // earlier than this value and still matches when a later poll sends it back.
            string timestamp = DateTime.UtcNow.ToString(OPS.K(326751));
            // When the subscription's flag is set, every subscribed property is returned whatever
            // its change time, and the flag is cleared so the next poll takes the time-filtered
            // path unless it is set again.
            if (value.get_K())
            {
                value.set_K(false);
                list.AddRange(value.SubscribedProperties.Values);
                value.K();
            }
            else
            {
                // The scan and the following call on the subscription run under the changeTimes
                // lock, so OnPropertyChanged cannot stamp a time between them.
                lock (changeTimes)
                {
                    foreach (RuntimeProperty value2 in value.SubscribedProperties.Values)
                    {
                        // A property stamped exactly at the request time is included because this
                        // test is at-or-after; GetChangedValues uses a strict comparison and would
                        // leave it out.
                        if (changeTimes.TryGetValue(value2, out DateTime value3) && value3 >= result)
                        {
                            list.Add(value2);
                        }
                    }

                    value.K();
                }
            }

            // Something matched, so the reply goes out at once with the timestamp captured before
            // the scan.
            if (list.Count > 0)
            {
                SoapGetSubscribedValuesResponse soapGetSubscribedValuesResponse = new SoapGetSubscribedValuesResponse();
                soapGetSubscribedValuesResponse.Timestamp = timestamp;
                SympholightSoap.KeyValuesRoot keyValuesRoot = new SympholightSoap.KeyValuesRoot();
                SympholightSoap.KeyValuesElement keyValuesElement = new SympholightSoap.KeyValuesElement();
                int num = 0;
                // The array is sized to the list first, and num advances by one per property, so
                // every slot is filled in list order.
                keyValuesElement.KeyValue = new SympholightSoap.KeyValueElement[list.Count];
                keyValuesRoot.KeyValues = keyValuesElement;
                soapGetSubscribedValuesResponse.Values = keyValuesRoot;
                SoapGetSubscribedValuesResponse soapGetSubscribedValuesResponse2 = soapGetSubscribedValuesResponse;
                foreach (RuntimeProperty item in list)
                {
                    SympholightSoap.KeyValueElement[] keyValue = soapGetSubscribedValuesResponse2.Values.KeyValues.KeyValue;
                    int num2 = num;
                    SympholightSoap.KeyValueElement keyValueElement2 = new SympholightSoap.KeyValueElement();
                    // The name is formatted from the owner's content class display name, object ID
                    // and property identifier; every reply in this class uses the same three
                    // arguments.
                    keyValueElement2.Name = string.Format(OPS.K(326754), item.OwnerObject.Type.ContentClass.DisplayName, item.OwnerObject.ID, item.Description.Identifier);
                    // Exactly one entry at index 0 holds the property's text, and null text is
                    // sent as an empty string.
                    keyValueElement2.Value = new SympholightSoap.KeyValueEntry[1]
                    {
                        new SympholightSoap.KeyValueEntry
                        {
                            Index = 0,
                            Value = (item.GetTextValue() ?? string.Empty)
                        }
                    };
                    keyValue[num2] = keyValueElement2;
                    num++;
                }

                soapHandler.D(context, soapGetSubscribedValuesResponse2.ToEnvelope());
            }
            else
            {
                // Nothing matched, so the subscription's D result decides whether change times are
                // scanned once more with the same request time. The reply timestamp is taken after
                // that call and before any rescan. A reply is always sent, with a zero-length
                // array when the list stays empty.
                bool changed = value.D();
                timestamp = DateTime.UtcNow.ToString(OPS.K(326751));
                if (changed)
                {
                    lock (changeTimes)
                    {
                        foreach (RuntimeProperty value4 in value.SubscribedProperties.Values)
                        {
                            if (changeTimes.TryGetValue(value4, out DateTime value5) && value5 >= result)
                            {
                                list.Add(value4);
                            }
                        }

                        value.K();
                    }
                }

                // Built like the reply above; an empty list gives a KeyValue array of length zero,
                // not null.
                SoapGetSubscribedValuesResponse soapGetSubscribedValuesResponse3 = new SoapGetSubscribedValuesResponse();
                soapGetSubscribedValuesResponse3.Timestamp = timestamp;
                SympholightSoap.KeyValuesRoot keyValuesRoot2 = new SympholightSoap.KeyValuesRoot();
                SympholightSoap.KeyValuesElement keyValuesElement3 = new SympholightSoap.KeyValuesElement();
                int num4 = 0;
                keyValuesElement3.KeyValue = new SympholightSoap.KeyValueElement[list.Count];
                keyValuesRoot2.KeyValues = keyValuesElement3;
                soapGetSubscribedValuesResponse3.Values = keyValuesRoot2;
                SoapGetSubscribedValuesResponse soapGetSubscribedValuesResponse4 = soapGetSubscribedValuesResponse3;
                foreach (RuntimeProperty item2 in list)
                {
                    SympholightSoap.KeyValueElement[] keyValue3 = soapGetSubscribedValuesResponse4.Values.KeyValues.KeyValue;
                    int num5 = num4;
                    SympholightSoap.KeyValueElement keyValueElement4 = new SympholightSoap.KeyValueElement();
                    keyValueElement4.Name = string.Format(OPS.K(326754), item2.OwnerObject.Type.ContentClass.DisplayName, item2.OwnerObject.ID, item2.Description.Identifier);
                    keyValueElement4.Value = new SympholightSoap.KeyValueEntry[1]
                    {
                        new SympholightSoap.KeyValueEntry
                        {
                            Index = 0,
                            Value = (item2.GetTextValue() ?? string.Empty)
                        }
                    };
                    keyValue3[num5] = keyValueElement4;
                    num4++;
                }

                soapHandler.D(context, soapGetSubscribedValuesResponse4.ToEnvelope());
            }
        }

        /// <summary>
        /// Returns the current text of every requested key that resolves to a property, in request
        /// order. A missing key set gets a 402 fault. Names that cannot be resolved are skipped
        /// silently, so the reply can be shorter than the request, and a key listed twice appears
        /// twice.
        /// </summary>
        public void K(HttpContext context, SoapGetValuesRequest request)
        {
            if (request.Keys?.KeySet == null)
            {
                soapHandler.D(context, 402, OPS.K(326726));
                return;
            }

            List<RuntimeProperty> list = new List<RuntimeProperty>();
            if (request.Keys.KeySet.Keys != null)
            {
                SympholightSoap.KeySetKey[] keys = request.Keys.KeySet.Keys;
                foreach (SympholightSoap.KeySetKey keySetKey in keys)
                {
                    if (string.IsNullOrEmpty(keySetKey.Name))
                    {
                        continue;
                    }

                    // A usable name has exactly three parts: the first is ignored, the second must
                    // parse as a Guid and the third is the property identifier. A name such as
                    // 'a/b/c/d', or one whose middle part is not a Guid, is skipped.
                    string[] array = keySetKey.Name.Split('/');
                    if (array.Length != 3 || !Guid.TryParse(array[1], out Guid key))
                    {
                        continue;
                    }

                    // Each instance obtained here is released right after the property lookup,
                    // before that property's value is read below.
                    RuntimeContentObject instance = content.GetInstance(key, true);
                    if (instance != null)
                    {
                        RuntimeProperty runtimeProperty = instance.FindPropertyByIdentifier(array[2]);
                        instance.Release();
                        if (runtimeProperty != null)
                        {
                            list.Add(runtimeProperty);
                        }
                    }
                }
            }

            SoapGetValuesResponse soapGetValuesResponse = new SoapGetValuesResponse();
            soapGetValuesResponse.Timestamp = DateTime.UtcNow.ToString(OPS.K(326751));
            int num = 0;
            SympholightSoap.KeyValuesRoot keyValuesRoot = new SympholightSoap.KeyValuesRoot();
            SympholightSoap.KeyValuesElement keyValuesElement = new SympholightSoap.KeyValuesElement();
            keyValuesElement.KeyValue = new SympholightSoap.KeyValueElement[list.Count];
            keyValuesRoot.KeyValues = keyValuesElement;
            soapGetValuesResponse.Values = keyValuesRoot;
            SoapGetValuesResponse soapGetValuesResponse2 = soapGetValuesResponse;
            foreach (RuntimeProperty item in list)
            {
                SympholightSoap.KeyValueElement[] keyValue = soapGetValuesResponse2.Values.KeyValues.KeyValue;
                int num2 = num;
                SympholightSoap.KeyValueElement keyValueElement2 = new SympholightSoap.KeyValueElement();
                keyValueElement2.Name = string.Format(OPS.K(326754), item.OwnerObject.Type.ContentClass.DisplayName, item.OwnerObject.ID, item.Description.Identifier);
                keyValueElement2.Value = new SympholightSoap.KeyValueEntry[1]
                {
                    new SympholightSoap.KeyValueEntry
                    {
                        Index = 0,
                        Value = (item.GetTextValue() ?? string.Empty)
                    }
                };
                keyValue[num2] = keyValueElement2;
                num++;
            }

            soapHandler.D(context, soapGetValuesResponse2.ToEnvelope());
        }

        /// <summary>
        /// Returns a resolved property only when its recorded change time is strictly after the
        /// request timestamp. Properties with no entry, because they never changed or the table was
        /// cleared since, are left out.
        /// </summary>
        public void K(HttpContext context, SoapGetChangedValuesRequest request)
        {
            // A null timestamp also ends here, since TryParseExact returns false for null input;
            // it is checked before the key set is.
            if (!DateTime.TryParseExact(request.Timestamp, OPS.K(326751), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out DateTime result))
            {
                soapHandler.D(context, 402, OPS.K(326726));
                return;
            }

            if (result.Kind == DateTimeKind.Local)
            {
                result = result.ToUniversalTime();
            }

            if (request.Keys?.KeySet == null)
            {
                soapHandler.D(context, 402, OPS.K(326726));
                return;
            }

            // Captured before the scan, so a change stamped during it lies after this value and is
            // reported when a later request sends this value back.
            string s = DateTime.UtcNow.ToString(OPS.K(326751));
            List<RuntimeProperty> list = new List<RuntimeProperty>();
            if (request.Keys.KeySet.Keys != null)
            {
                SympholightSoap.KeySetKey[] keys = request.Keys.KeySet.Keys;
                foreach (SympholightSoap.KeySetKey keySetKey in keys)
                {
                    if (string.IsNullOrEmpty(keySetKey.Name))
                    {
                        continue;
                    }

                    string[] array = keySetKey.Name.Split('/');
                    if (array.Length != 3 || !Guid.TryParse(array[1], out Guid key))
                    {
                        continue;
                    }

                    RuntimeContentObject instance = content.GetInstance(key, true);
                    if (instance != null)
                    {
                        RuntimeProperty runtimeProperty = instance.FindPropertyByIdentifier(array[2]);
                        instance.Release();
                        if (runtimeProperty != null)
                        {
                            lock (changeTimes)
                            {
                                // Example: with request time T, a property stamped exactly T is
                                // not returned, and one stamped one tick later is.
                                if (changeTimes.TryGetValue(runtimeProperty, out DateTime value) && value > result)
                                {
                                    list.Add(runtimeProperty);
                                }
                            }
                        }
                    }
                }
            }

            SoapGetChangedValuesResponse soapGetChangedValuesResponse = new SoapGetChangedValuesResponse();
            soapGetChangedValuesResponse.Timestamp = s;
            SympholightSoap.KeyValuesRoot keyValuesRoot = new SympholightSoap.KeyValuesRoot();
            SympholightSoap.KeyValuesElement keyValuesElement = new SympholightSoap.KeyValuesElement();
            keyValuesElement.KeyValue = new SympholightSoap.KeyValueElement[list.Count];
            keyValuesRoot.KeyValues = keyValuesElement;
            soapGetChangedValuesResponse.Values = keyValuesRoot;
            SoapGetChangedValuesResponse soapGetChangedValuesResponse2 = soapGetChangedValuesResponse;
            int num = 0;
            foreach (RuntimeProperty item in list)
            {
                SympholightSoap.KeyValueElement[] keyValue = soapGetChangedValuesResponse2.Values.KeyValues.KeyValue;
                int num2 = num;
                SympholightSoap.KeyValueElement keyValueElement2 = new SympholightSoap.KeyValueElement();
                keyValueElement2.Name = string.Format(OPS.K(326754), item.OwnerObject.Type.ContentClass.DisplayName, item.OwnerObject.ID, item.Description.Identifier);
                keyValueElement2.Value = new SympholightSoap.KeyValueEntry[1]
                {
                    new SympholightSoap.KeyValueEntry
                    {
                        Index = 0,
                        Value = (item.GetTextValue() ?? string.Empty)
                    }
                };
                keyValue[num2] = keyValueElement2;
                num++;
            }

            soapHandler.D(context, soapGetChangedValuesResponse2.ToEnvelope());
        }

        /// <summary>
        /// Applies each key's first value to its property in request order, resolving names as the
        /// reads do and skipping those that do not resolve. The first value that fails to parse, or
        /// that the set-count check rejects, stops the loop with a 600 fault. Keys earlier in the
        /// request have already been applied by then.
        /// </summary>
        public void K(HttpContext context, SoapSetValuesRequest request)
        {
            if (request.Values?.KeyValues == null)
            {
                soapHandler.D(context, 402, OPS.K(326726));
                return;
            }

            if (request.Values.KeyValues.KeyValue != null)
            {
                SympholightSoap.KeyValueElement[] keyValue = request.Values.KeyValues.KeyValue;
                foreach (SympholightSoap.KeyValueElement keyValueElement in keyValue)
                {
                    if (string.IsNullOrEmpty(keyValueElement.Name))
                    {
                        continue;
                    }

                    string[] array = keyValueElement.Name.Split('/');
                    if (array.Length != 3 || !Guid.TryParse(array[1], out Guid key))
                    {
                        continue;
                    }

                    RuntimeContentObject instance = content.GetInstance(key, true);
                    if (instance == null)
                    {
                        continue;
                    }

                    RuntimeProperty runtimeProperty = instance.FindPropertyByIdentifier(array[2]);
                    if (runtimeProperty != null)
                    {
                        bool parsed;
                        // A missing value array, an empty one or a null first value is handed to
                        // TryParse as null, and no set-count check applies in that case.
                        if (keyValueElement.Value == null || keyValueElement.Value.Length == 0 || keyValueElement.Value[0]?.Value == null)
                        {
                            parsed = runtimeProperty.TryParse((string)null);
                        }
                        else
                        {
                            bool result = true;
                            string value = keyValueElement.Value[0].Value;
                            // A SetCount that is missing or not an integer skips the check and the
                            // value goes through. A numeric one must be strictly greater than the
                            // last accepted count for the same object, property and client.
                            if (keyValueElement.Value[0].SetCount != null && int.TryParse(keyValueElement.Value[0].SetCount, out int result2))
                            {
                                result = false;
                                lock (setCounts)
                                {
                                    SetCountKey key2 = new SetCountKey(runtimeProperty.OwnerObject.ID, runtimeProperty.Description.Identifier, keyValueElement.Value[0].ClientIdentifier);
                                    if (setCounts.TryGetValue(key2, out int value3))
                                    {
                                        // Example: last accepted 5; an incoming 6 gives 1 and is
                                        // accepted and stored, while 5 or 3 give 0 or less and are
                                        // rejected. Because the test subtracts, default unchecked
                                        // arithmetic makes a count going from int.MaxValue to
                                        // int.MinValue differ by 1, so it is accepted.
                                        if (result2 - value3 > 0)
                                        {
                                            setCounts[key2] = result2;
                                            result = true;
                                        }
                                    }
                                    else
                                    {
                                        // The first count seen for a key is always accepted,
                                        // whatever its value.
                                        setCounts.Add(key2, result2);
                                        result = true;
                                    }
                                }
                            }

                            // A rejected count short-circuits, so TryParse is not called for that
                            // value.
                            parsed = result && runtimeProperty.TryParse(value);
                        }

                        // The instance is released on this early return as well as at the end of
                        // each iteration.
                        if (!parsed)
                        {
                            instance.Release();
                            soapHandler.D(context, 600, OPS.K(326777));
                            return;
                        }
                    }

                    instance.Release();
                }
            }

            soapHandler.D(context, new SoapSetValuesResponse().ToEnvelope());
        }

        /// <summary>
        /// Describes every published property of every instance that has a non-empty value for
        /// BaseContentClass.PropertyIdentifier; nothing in the request is read.
        /// </summary>
        public void K(HttpContext context, SoapGetKeyDescriptionRequest request)
        {
            List<RuntimeContentObject> allInstances = content.GetAllInstances(null);
            List<RuntimeProperty> list = new List<RuntimeProperty>();
            foreach (RuntimeContentObject item in allInstances)
            {
                if (!string.IsNullOrEmpty(item.GetPropertyValue(BaseContentClass.PropertyIdentifier)))
                {
                    list.AddRange(from p in item.Properties
                                  where p.Description.HasAttribute(Torverex.Content.Model.Attributes.ContentObjectPropertyPublishedAttribute.AttributeID)
                                  select p);
                }

                // Each instance is released after its properties are collected and before they are
                // read to build the descriptions.
                item.Release();
            }

            SoapGetKeyDescriptionResponse response = new SoapGetKeyDescriptionResponse();
            SympholightSoap.KeyDescriptionsRoot keyDescriptionsRoot = new SympholightSoap.KeyDescriptionsRoot();
            SympholightSoap.KeyDescriptionsRootElement keyDescriptionsRootElement = new SympholightSoap.KeyDescriptionsRootElement();
            keyDescriptionsRootElement.KeyDescription = new SympholightSoap.KeyDescriptionElement[list.Count];
            keyDescriptionsRoot.KeyDescriptions = keyDescriptionsRootElement;
            response.Description = keyDescriptionsRoot;
            SoapGetKeyDescriptionResponse response2 = response;
            int num = 0;
            foreach (RuntimeProperty item2 in list)
            {
                string text = null;
                string text2 = null;
                // Min and Max come from the value-range attribute when it is present; a missing
                // bound stays null, and the serializer then leaves that attribute out.
                Torverex.Content.Model.Attributes.ContentObjectPropertyValueRangeAttribute contentObjectPropertyValueRangeAttribute = item2.Description.GetAttribute(Torverex.Content.Model.Attributes.ContentObjectPropertyValueRangeAttribute.AttributeID) as Torverex.Content.Model.Attributes.ContentObjectPropertyValueRangeAttribute;
                if (contentObjectPropertyValueRangeAttribute != null)
                {
                    if (contentObjectPropertyValueRangeAttribute.Min != null)
                    {
                        text = contentObjectPropertyValueRangeAttribute.Min.ToString();
                    }

                    if (contentObjectPropertyValueRangeAttribute.Max != null)
                    {
                        text2 = contentObjectPropertyValueRangeAttribute.Max.ToString();
                    }
                }

                response2.Description.KeyDescriptions.KeyDescription[num] = new SympholightSoap.KeyDescriptionElement
                {
                    Name = string.Format(OPS.K(326754), item2.OwnerObject.Type.ContentClass.DisplayName, item2.OwnerObject.ID, item2.Description.Identifier),
                    Type = item2.Description.Type.RuntimeValueType.Name,
                    Min = text,
                    Max = text2,
                    Direction = (((int)item2.Description.Access & 14) == 14) ? OPS.K(326831) : OPS.K(326822)
                };
                num++;
            }

            soapHandler.D(context, response2.ToEnvelope());
        }

        /// <summary>
        /// Stamps the changed property with the current UTC time, then passes it to every
        /// subscription outside the changeTimes lock; a null property is not stamped but is still
        /// passed on.
        /// </summary>
        private void OnPropertyChanged(object sender, ValueEventArgs<RuntimeProperty> args)
        {
            lock (changeTimes)
            {
                RuntimeProperty value = args.Value;
                if (value != null)
                {
                    changeTimes[value] = DateTime.UtcNow;
                }
            }

            foreach (GTS value2 in subscriptions.Values)
            {
                value2.K(args.Value);
            }
        }

        /// <summary>
        /// After a cleanup run every change time and set count is dropped. Time-filtered polls then
        /// match nothing until properties change again, and the next numeric set count for any key
        /// is accepted as if it were the first.
        /// </summary>
        private void OnCleanupFinished(object sender, ItemCollectionEventArgs<RuntimeContentObject> args)
        {
            lock (changeTimes)
            {
                changeTimes.Clear();
            }

            lock (setCounts)
            {
                setCounts.Clear();
            }
        }

        /// <summary>
        /// A Reset empties both tables as cleanup does, a Remove prunes entries that belong to the
        /// removed objects, and every other action is ignored.
        /// </summary>
        private void OnContentChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (args.Action == NotifyCollectionChangedAction.Reset)
            {
                lock (changeTimes)
                {
                    changeTimes.Clear();
                }

                lock (setCounts)
                {
                    setCounts.Clear();
                    return;
                }
            }

            if (args.Action == NotifyCollectionChangedAction.Remove)
            {
                lock (setCounts)
                {
                    // OldItems must hold the removed objects' Guids, because each item is cast and
                    // any other type throws. Matching keys are collected first and removed
                    // afterwards, since a Dictionary cannot be changed while its keys are
                    // enumerated.
                    for (int i = 0; i < args.OldItems.Count; i++)
                    {
                        List<SetCountKey> list = new List<SetCountKey>(args.OldItems.Count);
                        foreach (SetCountKey key in setCounts.Keys)
                        {
                            if (key.ObjectId == (Guid)args.OldItems[i])
                            {
                                list.Add(key);
                            }
                        }

                        for (int j = 0; j < list.Count; j++)
                        {
                            setCounts.Remove(list[j]);
                        }
                    }
                }

                lock (changeTimes)
                {
                    List<RuntimeProperty> list2 = new List<RuntimeProperty>(args.OldItems.Count);
                    for (int k = 0; k < args.OldItems.Count; k++)
                    {
                        // Change times are matched on the owning object's ID, so every property of
                        // a removed object loses its entry.
                        foreach (RuntimeProperty key2 in changeTimes.Keys)
                        {
                            if (key2.OwnerObject.ID == (Guid)args.OldItems[k])
                            {
                                list2.Add(key2);
                            }
                        }
                    }

                    for (int l = 0; l < list2.Count; l++)
                    {
                        changeTimes.Remove(list2[l]);
                    }
                }
            }
        }
    }
}
