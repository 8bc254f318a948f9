/*
 * Disposable node of a named item tree with a settable Parent, relinked by OnDeserialized and
 * copied shallowly under a given parent.
 */
using System;
using System.Runtime.Serialization;

namespace SympholightCore.ShowManagement.Persistence.LayoutImExPort
{
    public interface IIeItem : IDisposable
    {
        string Name { get; }
        IIeItem Parent { get; set; }
        void OnDeserialized(IIeItem parent);
        IIeItem ShallowCopy(IIeItem parent);
    }
}
