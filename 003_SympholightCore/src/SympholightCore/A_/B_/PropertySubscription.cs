/*
 * Tracks one client's subscription to content properties so that the client can poll for changes.
 * Create resolves each requested key of the form "part/guid/identifier" to a runtime property, and
 * a single bad key rejects the whole subscription. NotifyChanged signals a manual-reset event when
 * a subscribed property changes. WaitForChange waits up to 2000 ms for that signal, and
 * ResetChanged clears it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Torverex.Content.Model;
using SympholightCore.Http.Soap;

namespace SympholightCore.A_.B_
{
    internal class PropertySubscription
    {
        /// <summary>
        /// Manual reset: once the event is set, every wait returns true at once until ResetChanged
        /// is called.
        /// </summary>
        private readonly ManualResetEvent changedEvent = new ManualResetEvent(false);
        private bool isActive = true;
        private readonly Guid handle = Guid.NewGuid();
        private readonly Dictionary<string, RuntimeProperty> subscribedProperties = new Dictionary<string, RuntimeProperty>();

        private PropertySubscription()
        {
        }

        /// <summary>
        /// The setter can only deactivate, and assigning true does nothing, so a subscription can't
        /// be reactivated.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return this.isActive;
            }
            set
            {
                if (!value)
                {
                    this.isActive = false;
                }
            }
        }

        public Guid Handle
        {
            get
            {
                return this.handle;
            }
        }

        public Dictionary<string, RuntimeProperty> SubscribedProperties
        {
            get
            {
                return this.subscribedProperties;
            }
        }

        /// <summary>
        /// One matching property is enough, so the loop stops at the first match.
        /// </summary>
        public void NotifyChanged(RuntimeProperty property)
        {
            foreach (RuntimeProperty runtimeProperty in this.SubscribedProperties.Values)
            {
                if (runtimeProperty == property)
                {
                    this.changedEvent.Set();
                    return;
                }
            }
        }

        public bool WaitForChange()
        {
            // Returns false when 2000 ms pass without a signal.
            return this.changedEvent.WaitOne(2000);
        }

        public void ResetChanged()
        {
            this.changedEvent.Reset();
        }

        /// <summary>
        /// Returns null if any key is empty, doesn't split into exactly three parts on '/', has a
        /// middle part that isn't a GUID, or names a property that can't be found. A request with
        /// no key list gives an empty subscription. For example, "a/&lt;guid&gt;/Level" splits into
        /// three parts.
        /// </summary>
        public static PropertySubscription Create(SoapSubscribeRequest request, RuntimeContent content)
        {
            PropertySubscription subscription = new PropertySubscription();
            if (request.Keys?.KeySet?.Keys != null)
            {
                foreach (KeySetKey keySetKey in request.Keys.KeySet.Keys)
                {
                    if (string.IsNullOrEmpty(keySetKey.Name))
                    {
                        return null;
                    }
                    string[] array = keySetKey.Name.Split(new char[]
                    {
                        '/'
                    });
                    if (array.Length != 3)
                    {
                        return null;
                    }
                    Guid guid;
                    if (!Guid.TryParse(array[1], out guid))
                    {
                        return null;
                    }
                    RuntimeContentObject instance = content.GetInstance(guid, true);
                    RuntimeProperty runtimeProperty = (instance != null) ? instance.FindPropertyByIdentifier(array[2]) : null;
                    if (runtimeProperty == null)
                    {
                        return null;
                    }
                    // A key name repeated in the request makes Dictionary.Add throw
                    // ArgumentException.
                    subscription.SubscribedProperties.Add(keySetKey.Name, runtimeProperty);
                }
            }
            return subscription;
        }
    }
}
