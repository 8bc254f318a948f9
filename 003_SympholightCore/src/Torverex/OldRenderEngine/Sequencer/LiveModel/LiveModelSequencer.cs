// Stand-in for the product's renderer (Torverex.OldRenderEngine): plays the show's live
// (design-time) content through a sequencer; the runtime objects it hands out are the real ones
// of the runtime content, their rendering is not rebuilt here.
using System.Collections.Generic;
using System.Linq;
using Torverex.Content.Model;
using Torverex.OldRenderEngine.Sequencer.Engine;

namespace Torverex.OldRenderEngine.Sequencer.LiveModel
{
    /// <summary>
    /// A sequencer over the live content model: while active it hands out the runtime objects of
    /// design-time objects; a preview sequencer stops what it started when deactivated.
    /// </summary>
    public class LiveModelSequencer
    {
        private readonly DesignTimeContent _designTimeContent;
        private readonly RuntimeContent _runtimeContent;
        private readonly bool _isPreview;
        private readonly List<RuntimeContentObject> _handedOut = new List<RuntimeContentObject>();

        public LiveModelSequencer(Torverex.OldRenderEngine.Sequencer.Engine.Sequencer sequencer, DesignTimeContent designTimeContent, RuntimeContent runtimeContent, bool isPreview)
        {
            Sequencer = sequencer;
            _designTimeContent = designTimeContent;
            _runtimeContent = runtimeContent;
            _isPreview = isPreview;
        }

        public Torverex.OldRenderEngine.Sequencer.Engine.Sequencer Sequencer { get; }

        public bool IsActive { get; private set; }

        public void Activate()
        {
            IsActive = true;
        }

        /// <summary>
        /// Stops handing out objects; a preview also stops the sequences it handed out.
        /// </summary>
        public void Deactivate()
        {
            IsActive = false;
            RuntimeContentObject[] handedOut;
            lock (_handedOut)
            {
                handedOut = _handedOut.ToArray();
                _handedOut.Clear();
            }
            if (_isPreview)
            {
                foreach (var sequence in handedOut.OfType<SequenceImpl>())
                {
                    sequence.Stop();
                }
            }
        }

        /// <summary>
        /// The runtime object of <paramref name="designTimeObject"/>, created when missing; null
        /// while inactive or when the object is not part of the live content.
        /// </summary>
        public RuntimeContentObject GetRuntimeObject(DesignTimeContentObject designTimeObject)
        {
            if (!IsActive || designTimeObject == null || _designTimeContent.Find(designTimeObject.ID) == null)
            {
                return null;
            }
            var runtimeObject = _runtimeContent.EnforceInstance(designTimeObject);
            lock (_handedOut)
            {
                if (runtimeObject != null && !_handedOut.Contains(runtimeObject))
                {
                    _handedOut.Add(runtimeObject);
                }
            }
            return runtimeObject;
        }
    }
}
