/*
 * Represents one client subscription: a fresh GUID handle and a set of runtime properties keyed by
 * the requested key name. OnValueChanged sets a manual-reset event when the changed property is
 * one of its own, which wakes a caller blocked in WaitForValueChanges. The event stays set until
 * ResetEvent is called, so callers must reset it themselves between waits.
 */
using Torverex.Content.Model;
using SympholightCore.Http.Soap;
using System;
using System.Collections.Generic;
using System.Threading;

namespace SympholightCore.AppHandler
{
    internal class SubscriptionManagerSubscription
    {
        private readonly ManualResetEvent _waitHandle = new ManualResetEvent(false);
        private bool _isMonitored = true;
        private readonly Guid _handle = Guid.NewGuid();
        private readonly Dictionary<string, RuntimeProperty> _subscribedProperties = new Dictionary<string, RuntimeProperty>();

        private SubscriptionManagerSubscription()
        {
        }

        public bool IsMonitored
        {
            get => _isMonitored;
            set
            {
                // This can only change to false.
                if (!value)
                    _isMonitored = false;
            }
        }

        public Guid Handle => _handle;

        public Dictionary<string, RuntimeProperty> SubscribedProperties => _subscribedProperties;

        public void OnValueChanged(RuntimeProperty runtimeProperty)
        {
            foreach (var property in SubscribedProperties.Values)
            {
                // Matching is by reference, so only the exact property instance stored at
                // subscribe time triggers the signal.
                if (ReferenceEquals(property, runtimeProperty))
                {
                    _waitHandle.Set();
                    break;
                }
            }
        }

        public bool WaitForValueChanges()
        {
            // Waits up to 2000 ms and returns false on timeout. It returns true if the event is
            // already set or becomes set, including a signal left over from before the wait.
            return _waitHandle.WaitOne(2000);
        }

        public void ResetEvent()
        {
            _waitHandle.Reset();
        }

        /// <summary>
        /// Any invalid key makes the whole request return null, discarding keys already added. A
        /// request with no keys yields an empty subscription.
        /// </summary>
        public static SubscriptionManagerSubscription TryCreateFromRequest(SoapSubscribeRequest request, RuntimeContent runtimeContent)
        {
            var subscription = new SubscriptionManagerSubscription();
            if (request.Keys?.KeySet?.Keys != null)
            {
                foreach (var key in request.Keys.KeySet.Keys)
                {
                    if (string.IsNullOrEmpty(key.Name))
                        return null;

                    // A key must have exactly three slash-separated parts. The second is parsed as
                    // the container GUID, the third is the property identifier, and the first is
                    // not checked. For example, "x/<guid>/Level" looks up Level on that container.
                    var tokens = key.Name.Split('/');
                    if (tokens.Length != 3)
                        return null;

                    if (!Guid.TryParse(tokens[1], out var containerHandle))
                        return null;

                    var containerObject = runtimeContent.GetInstance(containerHandle, true);
                    var property = containerObject?.FindPropertyByIdentifier(tokens[2]);
                    if (property == null)
                        return null;

                    // A repeated key name makes Dictionary.Add throw.
                    subscription.SubscribedProperties.Add(key.Name, property);
                }
            }

            return subscription;
        }
    }
}
