using System;
using Torverex.Contracts.Internal.Common;

namespace Torverex.Contracts.Workflow
{
    /// <summary>
    /// A property of a running workflow block.
    /// </summary>
    public interface IRuntimeBlockProperty
    {
        string Identifier { get; }
        string Prefix { get; }
        string Postfix { get; }
        object Value { get; set; }
        event EventHandler<ValueEventArgs<string>> PropertyPrefixChanged;
        event EventHandler<ValueEventArgs<string>> PropertyPostfixChanged;
        event EventHandler<ValueEventArgs<object>> PropertyValueChanged;
    }
}
