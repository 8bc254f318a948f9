using System;
using System.Collections.Generic;
using A;

namespace Sympholight.ContentTab.Thumbnails
{
   /// <summary>
   /// Implements a bucket of <see cref="IEffectRenderer"/>s that are stored by effect ID.
   /// </summary>
   internal sealed class RendererPool
   {
       /// <summary>
       /// Each entry holds the renderer and a validity flag; false marks a stale renderer that
       /// TryGet removes.
       /// </summary>
       private readonly Dictionary<Guid, Tuple<IEffectRenderer, bool>> renderers = new Dictionary<Guid, Tuple<IEffectRenderer, bool>>();

       /// <summary>
       /// Raised whenever a stored <see cref="IEffectRenderer"/> has been removed and disposed.
       /// </summary>
       public event EventHandler<ContentObjectIdEventArgs> RendererRemoved;

       /// <summary>
       /// Adds a new <see cref="IEffectRenderer"/> to the pool.
       /// </summary>
       /// <param name="effectID">The effect ID.</param>
       /// <param name="renderer">The <see cref="IEffectRenderer"/>.</param>
       public void Add(Guid effectID, IEffectRenderer renderer)
       {
           // Throws if the ID is already present; a renderer marked stale must be removed before a
           // new one is added.
           renderers.Add(effectID, Tuple.Create(renderer, true));
       }

       /// <summary>
       /// Tries to retrieve the specified <see cref="IEffectRenderer"/> from this pool and returns whether the value was found.
       /// A stale renderer is removed instead.
       /// </summary>
       /// <param name="effectID">The effect ID.</param>
       /// <param name="renderer">The desired <see cref="IEffectRenderer"/>.</param>
       /// <returns></returns>
       public bool TryGet(Guid effectID, out IEffectRenderer renderer)
       {
           Tuple<IEffectRenderer, bool> result;
           if (renderers.TryGetValue(effectID, out result))
           {
               if (result.Item2)
               {
                   renderer = result.Item1;
                   return true;
               }
               
               // Removing the stale entry disposes its renderer and raises RendererRemoved, so the
               // caller can create a fresh one.
               Remove(effectID);
           }

           renderer = null;
           return false;
       }

       /// <summary>
       /// Removes the specified <see cref="IEffectRenderer"/> from the pool.
       /// </summary>
       /// <param name="effectID">The effect ID.</param>
       /// <returns>A value indicating whether the specified <see cref="IEffectRenderer"/> was found and removed.</returns>
       public bool Remove(Guid effectID)
       {
           Tuple<IEffectRenderer, bool> result;
           if (renderers.TryGetValue(effectID, out result))
           {
               // The entry is removed before Dispose is called, so the ID is already gone if
               // Dispose throws.
               renderers.Remove(effectID);
               result.Item1.Dispose();
               OnRendererRemoved(effectID);
               return true;
           }
           
           return false;
       }

       /// <summary>
       /// Marks the specified <see cref="IEffectRenderer"/> as stale.
       /// </summary>
       /// <param name="effectID">The effect ID.</param>
       public void Invalidate(Guid effectID)
       {
           Tuple<IEffectRenderer, bool> existing;
           if (renderers.TryGetValue(effectID, out existing))
           {
               // The renderer is kept and only flagged, so it is disposed lazily on the next
               // TryGet or Remove.
               renderers[effectID] = Tuple.Create(existing.Item1, false);
           }
       }

       private void OnRendererRemoved(Guid effectID)
       {
           // The handler is copied to a local so it cannot become null between the check and the
           // invoke.
           EventHandler<ContentObjectIdEventArgs> eventHandler = RendererRemoved;
           eventHandler?.Invoke(this, new ContentObjectIdEventArgs(effectID));
       }
   }
}
