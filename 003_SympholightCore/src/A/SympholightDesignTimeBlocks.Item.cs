/*
 * Holds a current reference to the content object with a given ID and follows the content model's
 * collection changes, so the reference tracks additions, removals and resets of that ID. The value
 * is resolved once at construction and then replaced under a lock, and each replacement releases
 * the previously held object. ValueChanged is raised outside the lock with the old and new values.
 * Release must be called to drop the held object and unsubscribe; until then, the content model's
 * event keeps this instance reachable.
 */
using System;
using System.Collections.Specialized;
using Torverex.Content.Model;
using Torverex.Contracts.Internal.EventArgs;

namespace A
{
   internal sealed class RuntimeContentObjectReference<T> where T : RuntimeContentObject
   {
      private readonly Guid contentId;
      private readonly object syncRoot;
      private T content;
      private readonly RuntimeContent runtimeContent;

      public RuntimeContentObjectReference(
         RuntimeContent runtimeContent,
         Guid contentId)
      {
         this.syncRoot = new object();
         // This check comes after the lock object is created. A null model throws
         // ArgumentException before any subscription is made.
         if (runtimeContent == null)
         {
            throw new ArgumentException(OPS.K(142147));
         }
         this.contentId = contentId;
         this.runtimeContent = runtimeContent;
         // The cast to T throws InvalidCastException if GetInstance returns a non-null object of
         // another type.
         this.Value = this.Resolve(contentId);
         RuntimeContentModel.ContentChanged += this.OnContentChanged;
      }

      public RuntimeContent RuntimeContentModel => this.runtimeContent;

      public T Value
      {
         get => this.content;
         private set
         {
            // Every assignment releases the previous object, so the reference holds at most one
            // object at a time.
            lock (this.syncRoot)
            {
               (this.content as RuntimeContentObject)?.Release();
               this.content = value;
            }
         }
      }

      public event EventHandler<ValueChangedEventArgs<T>> ValueChanged;

      /// <summary>
      /// Clears the value, which releases the held object, and then unsubscribes so no later change
      /// can set it again.
      /// </summary>
      public void Release()
      {
         this.Value = default;
         RuntimeContentModel.ContentChanged -= this.OnContentChanged;
      }

      private T Resolve(Guid id)
      {
         return (T)RuntimeContentModel.GetInstance(id, true);
      }

      private void OnContentChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
      {
         NotifyCollectionChangedAction action = eventArgs.Action;
         switch (action)
         {
            case NotifyCollectionChangedAction.Add:
               // Added items are content objects. The first one whose ID matches replaces the
               // value, and handling stops there.
               for (int i = 0; i < eventArgs.NewItems.Count; i++)
               {
                  var newItem = (RuntimeContentObject)eventArgs.NewItems[i];
                  if (newItem.ID == this.contentId)
                  {
                     T value1;
                     T value2;
                     // The old and new values are captured under the same lock as the assignment.
                     // The setter takes this same lock again, which is allowed because lock is
                     // re-entrant. The old value given to handlers has already been released by
                     // the setter.
                     lock (this.syncRoot)
                     {
                        value1 = this.content;
                        this.Value = (T)newItem;
                        value2 = this.content;
                     }
                     this.ValueChanged?.Invoke(this, new ValueChangedEventArgs<T>(value1, value2));
                     return;
                  }
               }
               break;
            case NotifyCollectionChangedAction.Remove:
               for (int i = 0; i < eventArgs.OldItems.Count; i++)
               {
                  // Removed items are plain Guid IDs, not objects as in the Add case.
                  var removedId = (Guid)eventArgs.OldItems[i];
                  if (removedId == this.contentId)
                  {
                     T value;
                     lock (this.syncRoot)
                     {
                        value = this.content;
                        this.Value = default;
                     }
                     this.ValueChanged?.Invoke(this, new ValueChangedEventArgs<T>(value, default));
                     return;
                  }
               }
               break;
            // A reset clears the value regardless of ID and raises ValueChanged even if nothing
            // was held.
            case NotifyCollectionChangedAction.Reset:
               {
                  T value;
                  lock (this.syncRoot)
                  {
                     value = this.content;
                     this.Value = default;
                  }
                  this.ValueChanged?.Invoke(this, new ValueChangedEventArgs<T>(value, default));
                  break;
               }
            // Replace, Move and any other action throw ArgumentOutOfRangeException.
            default:
               throw new ArgumentOutOfRangeException();
         }
      }
   }
}
