/*
 * Factory overloads that build the generic ChangeDesignTimePropertyCommand from a typed
 * descriptor, a property identifier string or a list of descriptor/value pairs, passing content,
 * object GUID and focus straight through.
 */
using System;
using System.Collections.Generic;
using Torverex.Content.Model;

namespace Sympholight.Commands.Content
{
    public static class ChangeDesignTimePropertyCommand
    {
        /// <summary>
        /// Both type arguments can be inferred from the typed descriptor and the value.
        /// </summary>
        public static ChangeDesignTimePropertyCommand<TDesignTimeValueType, TRuntimeValueType> Create<TDesignTimeValueType, TRuntimeValueType>(DesignTimeContent content, Guid guid, ContentObjectPropertyDescriptor<TDesignTimeValueType, TRuntimeValueType> descriptor, TDesignTimeValueType value, CommandManager.FocusDelegate focus)
        {
            return new ChangeDesignTimePropertyCommand<TDesignTimeValueType, TRuntimeValueType>(content, guid, descriptor, value, focus);
        }

        /// <summary>
        /// TRuntimeValueType appears only in the return type here, so callers of this overload must
        /// name both type arguments explicitly.
        /// </summary>
        public static ChangeDesignTimePropertyCommand<TDesignTimeValueType, TRuntimeValueType> Create<TDesignTimeValueType, TRuntimeValueType>(DesignTimeContent content, Guid guid, string propertyIdentifier, TDesignTimeValueType value, CommandManager.FocusDelegate focus)
        {
            return new ChangeDesignTimePropertyCommand<TDesignTimeValueType, TRuntimeValueType>(content, guid, propertyIdentifier, value, focus);
        }

        /// <summary>
        /// Applies several descriptor/value pairs of the same value types to one object in a single
        /// command.
        /// </summary>
        public static ChangeDesignTimePropertyCommand<TDesignTimeValueType, TRuntimeValueType> Create<TDesignTimeValueType, TRuntimeValueType>(DesignTimeContent content, Guid guid, IList<Tuple<ContentObjectPropertyDescriptor<TDesignTimeValueType, TRuntimeValueType>, TDesignTimeValueType>> propertyValues, CommandManager.FocusDelegate focus)
        {
            return new ChangeDesignTimePropertyCommand<TDesignTimeValueType, TRuntimeValueType>(content, guid, propertyValues, focus);
        }
    }
}
