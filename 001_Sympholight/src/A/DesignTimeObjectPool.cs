/*
 * Lends runtime objects built from deep clones of design-time objects, and tracks those clones so
 * they can be released again. Claim clones an object into a private local content and records, for
 * each clone, its original and its owner, the object passed to Claim. It also counts references
 * per original and subscribes once per source content to its element and property changes. Release
 * unregisters every clone owned by the claimed object and drops the content subscription when its
 * claim count reaches zero. When a source object changes or is removed, the pool raises
 * ObjectChanged or OwnerChanged with the owner ID; objectBeingRemoved blocks claim and release of
 * that object while its removal is processed.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;

using Torverex.Content.Model;

using Torverex.Utils;

namespace A
{
    /// <summary>
    /// Ermöglicht die gebündelte Zuweisung eines Design-Time-Objekts und seiner Eigenschaften an ein Runtime-Objekt und 
    /// deren Freigabe für nachfolgende Nutzungen, in der Art eines kontextspezifischen Objektpools.
    /// </summary>
    internal sealed class DesignTimeObjectPool
    {
        /// <remarks>Value = Gesicherter ID (Original, nicht der lokale Clon), Key = Claimed ID (lokaler Clon).</remarks>
        private readonly Dictionary<Guid, Guid> cloneToOriginal = new Dictionary<Guid, Guid>();

        /// <remarks>Value = Clon eines Design-Time-Objekts, Key = Claimed ID (lokaler Clon).</remarks>
        private readonly Dictionary<Guid, DesignTimeContentObject> clones = new Dictionary<Guid, DesignTimeContentObject>();

        /// <summary>
        /// Key = clone ID, Value = ID of the object passed to Claim. All clones made by one Claim
        /// share this owner, which is how GetReferencedClones finds them again for release.
        /// </summary>
        private readonly Dictionary<Guid, Guid> cloneToOwner = new Dictionary<Guid, Guid>();

        /// <summary>
        /// Claims per source content. The first claim attaches the event handlers and a count
        /// dropping to zero detaches them, so each content is subscribed only once.
        /// </summary>
        private readonly Dictionary<DesignTimeContent, int> contentClaimCounts = new Dictionary<DesignTimeContent, int>();

        /// <summary>
        /// Per original ID, the number of registered clones pointing to it; claiming the same
        /// object twice gives a count of 2. Its keys decide whether change and remove notifications
        /// concern the pool at all.
        /// </summary>
        private readonly Dictionary<Guid, int> originalReferenceCounts = new Dictionary<Guid, int>();

        /// <summary>
        /// Holds all clones, keeping them apart from the source contents whose events the pool
        /// listens to.
        /// </summary>
        private readonly DesignTimeContent localContent;
        /// <summary>
        /// Set only while OnContentObjectRemoved runs. Claim and Release(Guid) return early for
        /// this object, so calls made during its removal, for instance from handlers of the raised
        /// events, cannot claim or release it midway.
        /// </summary>
        private DesignTimeContentObject objectBeingRemoved;

        public DesignTimeObjectPool()
        {
            this.localContent = new DesignTimeContent("DesignTimeObjectPool");
        }

        private EventHandler<ContentObjectIdEventArgs> ownerChangedHandlers;
        private EventHandler<ContentObjectIdEventArgs> objectChangedHandlers;

        /// <summary>
        /// Both accessors swap the delegate in a compare-exchange loop: if another thread replaced
        /// the field between read and swap, CompareExchange returns the newer value and the loop
        /// retries with it, so no subscription is lost.
        /// </summary>
        public event EventHandler<ContentObjectIdEventArgs> OwnerChanged
        {
            add
            {
                EventHandler<ContentObjectIdEventArgs> currentHandler = this.ownerChangedHandlers;
                EventHandler<ContentObjectIdEventArgs> expectedHandler;
                do
                {
                    expectedHandler = currentHandler;
                    EventHandler<ContentObjectIdEventArgs> newHandler = (EventHandler<ContentObjectIdEventArgs>)Delegate.Combine(expectedHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref this.ownerChangedHandlers, newHandler, expectedHandler);
                } while (!ReferenceEquals(currentHandler, expectedHandler));
            }
            remove
            {
                EventHandler<ContentObjectIdEventArgs> currentHandler = this.ownerChangedHandlers;
                EventHandler<ContentObjectIdEventArgs> expectedHandler;
                do
                {
                    expectedHandler = currentHandler;
                    EventHandler<ContentObjectIdEventArgs> newHandler = (EventHandler<ContentObjectIdEventArgs>)Delegate.Remove(expectedHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref this.ownerChangedHandlers, newHandler, expectedHandler);
                } while (!ReferenceEquals(currentHandler, expectedHandler));
            }
        }

        /// <summary>
        /// Same lock-free add and remove pattern as OwnerChanged, on its own field.
        /// </summary>
        public event EventHandler<ContentObjectIdEventArgs> ObjectChanged
        {
            add
            {
                EventHandler<ContentObjectIdEventArgs> currentHandler = this.objectChangedHandlers;
                EventHandler<ContentObjectIdEventArgs> expectedHandler;
                do
                {
                    expectedHandler = currentHandler;
                    EventHandler<ContentObjectIdEventArgs> newHandler = (EventHandler<ContentObjectIdEventArgs>)Delegate.Combine(expectedHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref this.objectChangedHandlers, newHandler, expectedHandler);
                } while (!ReferenceEquals(currentHandler, expectedHandler));
            }
            remove
            {
                EventHandler<ContentObjectIdEventArgs> currentHandler = this.objectChangedHandlers;
                EventHandler<ContentObjectIdEventArgs> expectedHandler;
                do
                {
                    expectedHandler = currentHandler;
                    EventHandler<ContentObjectIdEventArgs> newHandler = (EventHandler<ContentObjectIdEventArgs>)Delegate.Remove(expectedHandler, value);
                    currentHandler = Interlocked.CompareExchange(ref this.objectChangedHandlers, newHandler, expectedHandler);
                } while (!ReferenceEquals(currentHandler, expectedHandler));
            }
        }

        /// <summary>
        /// Returns null if the object is currently being removed. Otherwise the clone and all
        /// nested clones are registered before the runtime instance is looked up.
        /// </summary>
        public RuntimeContentObject Claim(DesignTimeContentObject toRuntimeContent, RuntimeContent runtimeContent)
        {
            RuntimeContentObject runtimeObject;

            if (this.objectBeingRemoved == toRuntimeContent)
            {
                return null;
            }

            Dictionary<DesignTimeContentObject, DesignTimeContentObject> deepCloneMapping; // Key == Original, Value == Clone
            // deepCloneMapping maps each cloned original, nested ones included, to its clone;
            // RegisterClone gives all of them the top-level object as owner.
            DesignTimeContentObject localClone = this.localContent.CreateDeepClone(toRuntimeContent, out deepCloneMapping);

            this.RegisterClone(toRuntimeContent, deepCloneMapping);
            this.RegisterContent(toRuntimeContent);

            // An existing runtime instance for the clone ID is reused; only if none exists does
            // EnforceInstance create one from the clone.
            runtimeObject = runtimeContent.GetInstance(localClone.ID);

            if (runtimeObject == null)
            {
                runtimeObject = runtimeContent.EnforceInstance(localClone);
            }
            // Drops the local handle only; the clone stays registered through the clones
            // dictionary and the AddReference taken in RegisterClone.
            localClone.Release();
            return runtimeObject;
        }

        /// <summary>
        /// Looks the ID up in every subscribed source content and releases the first object found
        /// through the other overload. Nothing happens if the ID has no reference-count entry, no
        /// content finds it, or it belongs to the object being removed.
        /// </summary>
        public void Release(Guid claimedID)
        {
            if (this.objectBeingRemoved != null && this.objectBeingRemoved.ID == claimedID)
            {
                return;
            }

            if (this.originalReferenceCounts.ContainsKey(claimedID))
            {
                // Returning right after the first match keeps this loop from continuing over
                // contentClaimCounts after Release may have removed a key from it, which would
                // throw during enumeration.
                foreach (var content in this.contentClaimCounts.Keys)
                {
                    DesignTimeContentObject internalClone = content.Find(claimedID);

                    if (internalClone != null)
                    {
                        this.Release(internalClone);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// The object's Owner content decides whose claim count is decremented.
        /// </summary>
        public void Release(DesignTimeContentObject internalClone)
        {
            this.ReleaseClone(internalClone);
            this.UnregisterContent(internalClone);
        }

        /// <summary>
        /// For each original/clone pair the clone gets a reference and entries in the three
        /// dictionaries, and the original's count rises by one. Dictionary.Add throws on a
        /// duplicate clone ID, so a clone can be registered only once.
        /// </summary>
        private void RegisterClone(DesignTimeContentObject original, Dictionary<DesignTimeContentObject, DesignTimeContentObject> map)
        {
            foreach (KeyValuePair<DesignTimeContentObject, DesignTimeContentObject> kvp in map) // Key ist das Original, Value ist der lokal erzeugte Clone
            {
                kvp.Value.AddReference();
                this.clones.Add(kvp.Value.ID, kvp.Value);
                this.cloneToOriginal.Add(kvp.Value.ID, kvp.Key.ID);
                this.cloneToOwner.Add(kvp.Value.ID, original.ID);
                this.AddReference(kvp.Key.ID);
            }
        }

        /// <summary>
        /// Finds all clones whose owner is the given object's ID; Release is called on a clone only
        /// when UnregisterClone removed all its entries.
        /// </summary>
        private void ReleaseClone(DesignTimeContentObject original)
        {
            foreach (Guid referencedClone in GetReferencedClones(original))
            {
                DesignTimeContentObject referencedContent;

                if (this.UnregisterClone(referencedClone, out referencedContent))
                {
                    referencedContent.Release();
                }
            }
        }

        /// <summary>
        /// The handlers are attached only on the first claim of a content; later claims just raise
        /// the count.
        /// </summary>
        private void RegisterContent(DesignTimeContentObject contentObject)
        {
            DesignTimeContent content = contentObject.Owner;
            if (contentClaimCounts.ContainsKey(content))
            {
                contentClaimCounts[content]++;
            }
            else
            {
                content.ElementsChanged += this.OnContentElementsChanged;
                content.PropertyChanged += this.OnContentPropertyChanged;
                contentClaimCounts.Add(content, 1);
            }
        }

        private void UnregisterContent(DesignTimeContentObject contentObject)
        {
            DesignTimeContent content = contentObject.Owner;
            if (contentClaimCounts.ContainsKey(content))
            {
                // The prefix decrement stores the new count before comparing; with one claim it
                // goes from 1 to 0, the handlers are detached and the entry removed.
                if (--contentClaimCounts[content] <= 0)
                {
                    content.PropertyChanged -= this.OnContentPropertyChanged;
                    content.ElementsChanged -= this.OnContentElementsChanged;
                    contentClaimCounts.Remove(content);
                }
            }
        }

        /// <summary>
        /// Add is ignored, since new objects have no clones yet. Remove is forwarded per removed
        /// item; any other action, such as Replace, Move or Reset, throws NotImplementedException.
        /// </summary>
        private void OnContentElementsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (DesignTimeContentObject removedObject in e.OldItems)
                    {
                        OnContentObjectRemoved(removedObject);
                    }
                    break;
                default:
                    throw new NotImplementedException("Der Action-Type " + e.Action.ToString());
            }
        }

        private void OnContentPropertyChanged(object sender, DesignTimePropertyEventArgs e)
        {
            OnContentObjectChanged(e.Property.OwnerObject);
        }

        /// <summary>
        /// Acts only when the removed object is an original with registered clones. If a clone is
        /// owned by the removed object itself, the whole claim is torn down and OwnerChanged is
        /// raised once; otherwise each clone of it is unregistered and ObjectChanged is raised for
        /// its owner.
        /// </summary>
        private void OnContentObjectRemoved(DesignTimeContentObject removedObject)
        {
            if (this.originalReferenceCounts.ContainsKey(removedObject.ID) && this.objectBeingRemoved != removedObject)
            {
                this.objectBeingRemoved = removedObject;

                // GetClones works on a ToArray snapshot, so UnregisterClone can remove entries
                // while this loop runs.
                foreach (Guid claimedObject in GetClones(removedObject.ID))
                {
                    Guid ownerID;

                    if (this.cloneToOwner.TryGetValue(claimedObject, out ownerID))
                    {
                        if (ownerID == removedObject.ID) // Das Owner Object wurde entfernt. Alle Instanzen sind nicht mehr gültig
                        {
                            this.ReleaseClone(removedObject);
                            this.OnOwnerChanged(ownerID);
                            // Cleared before the early return so later claims of this object are
                            // not blocked.
                            this.objectBeingRemoved = null;
                            return;
                        }
                    }

                    DesignTimeContentObject removedClone;

                    if (this.UnregisterClone(claimedObject, out removedClone))
                    {
                        removedClone.Release();
                        this.OnObjectChanged(ownerID);
                    }
                }
                this.objectBeingRemoved = null;
            }
        }

        /// <summary>
        /// ObjectChanged is raised once per clone of the changed original, with that clone's owner
        /// ID; an object claimed twice yields two events.
        /// </summary>
        private void OnContentObjectChanged(DesignTimeContentObject changedObject)
        {
            if (this.originalReferenceCounts.ContainsKey(changedObject.ID))
            {
                foreach (Guid claimedObject in GetClones(changedObject.ID))
                {
                    Guid ownerID;

                    if (this.cloneToOwner.TryGetValue(claimedObject, out ownerID))
                    {
                        this.OnObjectChanged(ownerID);
                    }
                }
            }
        }

        private void OnOwnerChanged(Guid owner)
        {
            // The null-conditional reads the field once, so a concurrent remove cannot null it
            // between check and invoke.
            this.ownerChangedHandlers?.Invoke(this, new ContentObjectIdEventArgs(owner));
        }

        private void OnObjectChanged(Guid changedObject)
        {
            this.objectChangedHandlers?.Invoke(this, new ContentObjectIdEventArgs(changedObject));
        }

        private IEnumerable<Guid> GetReferencedClones(DesignTimeContentObject original)
        {
            // ToArray copies the pairs before filtering, because the lazy result is consumed while
            // UnregisterClone removes from cloneToOwner.
            return cloneToOwner.ToArray().
                Where(kvp => kvp.Value == original.ID).
                Select(kvp => kvp.Key);
        }

        private IEnumerable<Guid> GetClones(Guid originalID)
        {
            return cloneToOriginal.ToArray().
                Where(kvp => kvp.Value == originalID).
                Select(kvp => kvp.Key);
        }

        /// <summary>
        /// Removes the clone from all three dictionaries and drops one reference on its original;
        /// returns the clone only if every step succeeded. Example: an original with count 2 ends
        /// at 1 and the call returns true.
        /// </summary>
        private bool UnregisterClone(Guid claimedID, out DesignTimeContentObject internalObject)
        {
            if (this.cloneToOwner.Remove(claimedID))
            {
                DesignTimeContentObject result = this.clones[claimedID];
                if (this.clones.Remove(claimedID))
                {
                    Guid originalID = this.cloneToOriginal[claimedID];
                    // The short-circuit means the original's count is only reduced when the
                    // clone-to-original entry was really removed.
                    if (this.cloneToOriginal.Remove(claimedID) && this.ReleaseReference(originalID))
                    {
                        internalObject = result;
                        return true;
                    }
                }
            }
            internalObject = null;
            return false;
        }

        private void AddReference(Guid referenceID)
        {
            if (this.originalReferenceCounts.ContainsKey(referenceID))
            {
                this.originalReferenceCounts[referenceID]++;
            }
            else
            {
                this.originalReferenceCounts.Add(referenceID, 1);
            }
        }

        /// <summary>
        /// Returns true whenever an entry existed. A count of 1 removes the entry instead of
        /// storing 0, so the dictionary holds only originals that still have clones.
        /// </summary>
        private bool ReleaseReference(Guid referenceID)
        {
            int refCount;
            if (this.originalReferenceCounts.TryGetValue(referenceID, out refCount))
            {
                refCount--;
                if (refCount > 0)
                {
                    this.originalReferenceCounts[referenceID] = refCount;
                    return true;
                }
                else if (this.originalReferenceCounts.Remove(referenceID))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
