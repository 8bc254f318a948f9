using System.Collections.Generic;
using System.Linq;
using Torverex.Content.Model;
using Torverex.Contracts.Content;
using Torverex.Contracts.Providers;
using Torverex.OldRenderEngine.Engine.Core;
using Torverex.OldRenderEngine.Sequencer.Engine;

namespace SympholightCore.Content
{
    /// <summary>
    /// The running content of the engine as clients (the web API) control it: its sequences,
    /// mutex groups and the grand master, which is the opacity of the show information.
    /// </summary>
    public sealed class RuntimeContentProvider : IRuntimeContentProvider
    {
        private readonly EngineCore _engine;

        public RuntimeContentProvider(EngineCore engine)
        {
            _engine = engine;
        }

        public float GrandMaster
        {
            get
            {
                var showInformation = ShowInformationObject;
                return showInformation == null ? 100f : showInformation.GetPropertyValue(ShowInformation.PropertyOpacity);
            }
            set
            {
                ShowInformationObject?.SetPropertyValue(ShowInformation.PropertyOpacity, value);
            }
        }

        public IEnumerable<ISequence> Sequences
        {
            get { return _engine.Sequencer.GetSequences(); }
        }

        public IEnumerable<IMutexGroup> MutexGroups
        {
            get { return _engine.RuntimeContent.GetAllInstances(MutexGroup.Class).OfType<MutexGroupImpl>(); }
        }

        public ISequence GetSequence(string sequenceIdentifier)
        {
            var sequences = _engine.Sequencer.GetSequences();
            return sequences.FirstOrDefault(s => s.Identifier == sequenceIdentifier)
                ?? sequences.FirstOrDefault(s => s.DisplayName == sequenceIdentifier);
        }

        public IMutexGroup GetMutexGroup(int mutexGroupId)
        {
            return _engine.RuntimeContent.GetAllInstances(MutexGroup.Class).OfType<MutexGroupImpl>().FirstOrDefault(g => g.MutexGroupId == mutexGroupId);
        }

        private RuntimeContentObject ShowInformationObject
        {
            get { return _engine.RuntimeContent.GetAllInstances(ShowInformation.Class).FirstOrDefault(); }
        }
    }
}
