/*
 * Adds a typed payload to ApImpl: each instance builds its own T when constructed and exposes it
 * through Data, whose field is never reassigned.
 */
using Torverex.Content.ActionPad;
using Torverex.Content.ActionPad.Controls.ContentModel;
using Torverex.Content.Model;
using System;

namespace SympholightCore.ActionPad
{
    public class ApBaseImpl<T> : ApImpl
    {
        private readonly T data;

        public ApBaseImpl(RuntimeContent owner, ContentObjectType type, Guid id, IActionPadHandler actionPadHandler, object designTimeObjectIdentificator) : base(owner, type, id, actionPadHandler, designTimeObjectIdentificator)
        {
            // If T is a class with no public parameterless constructor, this throws at runtime.
            data = Activator.CreateInstance<T>();
        }

        public T Data => data;
    }
}
