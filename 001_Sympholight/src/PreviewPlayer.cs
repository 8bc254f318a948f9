using System;
using System.Diagnostics;
using System.Windows;
using SympholightCore.Arrangement;
using Torverex.Content.Model;
using Torverex.Base.Data.Arrangement;
using Torverex.Devices.Arrangement;
using Torverex.Devices.Contracts.Internal.Configuration;
using Torverex.Scripting.Compatibility;
using Torverex.OldRenderEngine.Rendering.Faders;
using Torverex.OldRenderEngine.Sequencer.Engine;
using Torverex.OldRenderEngine.Sequencer.LiveModel;
using Torverex.Content.Model.Scenes;
using Renbevel.Timeline.Control;

namespace Sympholight
{
    public class PreviewPlayer
    {
        /// <summary>
        /// Builds runtime objects from design-time sequences; activated before each preview and
        /// deactivated when it is torn down.
        /// </summary>
        readonly LiveModelSequencer _liveModelSequencer;
        /// <summary>
        /// Holds the adapter state set up for effect layers; cleared in DisposeEffect.
        /// </summary>
        readonly PreviewAdapterInserter _adapterInserter;

        /// <summary>
        /// Raised on Stop, at effect completion, and when a toggle leaves the player stopped; it is
        /// read into a local before the null check and call.
        /// </summary>
        public Action PlayerStopped;

        /// <summary>
        /// Playing and Paused both require `_currentSequence` to be set. DisposePreviewSequence
        /// returns to Stopped.
        /// </summary>
        enum State
        {
            Stopped,
            Playing,
            Paused,
        };
        State _state;
        /// <summary>
        /// Chooses how Stop tears down and how PlayEffect and TogglePlayPause react. CrossFade is
        /// only ever named here, in PlayEffect and in the display string.
        /// </summary>
        enum PlayMode
        {
            Sequence,
            Effect,
            CrossFade,
            Scene
        }
        PlayMode _mode;
        SequenceImpl _currentSequence;
        /// <summary>
        /// In effect mode, holds the last effect passed to SequenceEffect, so the same effect is
        /// not restarted. In scene mode, holds a clone of the scene.
        /// </summary>
        DesignTimeContentObject _activeEffect;
        /// <summary>
        /// Start position for the next CreatePreviewSequence. GoToPosition and SequenceEffect set
        /// it before creating; DisposeSequence and Stop reset it to 0.
        /// </summary>
        long _currentPosition;

        readonly DesignTimeContent _previewin;

        public DesignTimeContent PreviewDesignTimeContent
        {
            get
            {
                return _previewin;
            }
        }

        /// <summary>
        /// Returns true in every mode except Effect, whatever `_state` is. In Effect mode it is
        /// true only while paused.
        /// </summary>
        public bool IsPaused
        {
            get
            {
                return _mode != PlayMode.Effect || _state == State.Paused;
            }
        }

        /// <summary>
        /// Divides the runtime position by 10000, and gives 0 when nothing is loaded.
        /// </summary>
        public long Positon
        {
            get
            {
                if (_currentSequence == null)
                    return 0;

                return _currentSequence.Position / 10000;
            }
        }

        bool _effectPlaying;
        public bool IsEffectPlaying
        {
            get { return _effectPlaying; }
            private set { _effectPlaying = value; }
        }

        bool _sequencePlaying;
        public bool IsSequencePlaying
        {
            get { return _sequencePlaying; }
            private set { _sequencePlaying = value; }
        }

        bool _canMoveToCues;
        public bool CanMoveToCues
        {
            get { return _canMoveToCues; }
            private set { _canMoveToCues = value; }
        }

        bool _scenePlaying;
        public bool IsScenePlaying
        {
            get { return _scenePlaying; }
            private set { _scenePlaying = value; }
        }

        /// <summary>
        /// Subscribes to the sequencer's completion event so an effect preview can tear itself down
        /// when its runtime sequence finishes.
        /// </summary>
        internal PreviewPlayer(Sequencer s, DesignTimeContent dt, RuntimeContent rt)
        {
            _liveModelSequencer = new LiveModelSequencer(s, dt, rt, true);
            _adapterInserter = new PreviewAdapterInserter(dt);
            _previewin = dt;
            s.SequenceCompleted += SequenceCompleted;
        }

        /// <summary>
        /// Prefixes the mode name to the state and position. Scene mode gets an empty prefix, which
        /// gives " Playing : ..."; a paused effect gives, for example, "Effect Paused :
        /// 0日00時間00分05秒2".
        /// </summary>
        public string GetPlayerDisplayString()
        {
            string dir;
            switch (_mode)
            {
                case PlayMode.Sequence:
                    dir = "Sequence";
                    break;
                case PlayMode.CrossFade:
                    dir = "CrossFade";
                    break;
                case PlayMode.Effect:
                    dir = "Effect";
                    break;
                default:
                    dir = "";
                    break;
            }

            switch (_state)
            {
                case State.Playing:
                    return dir + " Playing : " + GetSequencePosString();
                case State.Paused:
                    return dir + " Paused : " + GetSequencePosString();
                case State.Stopped:
                    return "Preview Stopped";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Treats Position as milliseconds, since 10000 TimeSpan ticks make one millisecond.
        /// Position 3723450 becomes 1 h 2 min 3 s 450 ms. With 0 days this goes to the final
        /// branch, "0日01時間02分03秒4". The last digit is milliseconds / 100, so tenths of a second.
        /// Only the 1–9 day range adds a leading "0".
        /// </summary>
        string GetSequencePosString()
        {
            if (_currentSequence != null)
            {
                TimeSpan ms = new TimeSpan(_currentSequence.Position * 10000);

                if (1 <= ms.Days && 10 > ms.Days)
                {
                    return 	"0" + ms.Days + "日" + 
                        	ms.Hours.ToString("00")+"時間" +
                            	ms.Minutes.ToString("00")+"分" +
                                ms.Seconds.ToString("00")+"秒" +
                                    (ms.Milliseconds / 100) ;
                }
                else if (10 <= ms.Days && 100 >ms.Days)
                {
                    return ms.Days + "日" +
                        	ms.Hours.ToString("00")+"時間" +
                            	ms.Minutes.ToString("00")+"分" +
                                ms.Seconds.ToString("00")+"秒" +
                                    (ms.Milliseconds / 100) ;
                }
                else if (100 <= ms.Days && 1000 > ms.Days)
                {
                    return ms.Days + "日" +
                        	ms.Hours.ToString("00")+"時間" +
                            	ms.Minutes.ToString("00")+"分" +
                                ms.Seconds.ToString("00")+"秒" +
                                    (ms.Milliseconds / 100) ;
                }
                else
                {
                    return ms.Days + "日" +
                        	ms.Hours.ToString("00")+"時間" +
                            	ms.Minutes.ToString("00")+"分" +
                                ms.Seconds.ToString("00")+"秒" +
                                    (ms.Milliseconds / 100) ;
                }

            }
            // Fixed text used when no runtime sequence is loaded.
            return "00時間00分00秒000";
        }


        /// <summary>
        /// These three Dispose* methods act only when `_mode` matches, so Stop runs only the
        /// teardown for the current mode. Each one releases the runtime sequence through
        /// DisposePreviewSequence before deactivating the live sequencer.
        /// </summary>
        void DisposeScene()
        {
            if (_mode == PlayMode.Scene)
            {
                _mode = PlayMode.Sequence;

                DisposePreviewSequence();

                _liveModelSequencer.Deactivate();
                IsScenePlaying = false;
            }
        }

        void DisposeEffect()
        {
            if (_mode == PlayMode.Effect)
            {
                DisposePreviewSequence();

                _liveModelSequencer.Deactivate();
                // Clears the adapter state that SequenceEffect's Insert set up for effect layers.
                _adapterInserter.Reset();

                _activeEffect = null;
                _mode = PlayMode.Sequence;

                IsEffectPlaying = false;
            }
        }

        void DisposeSequence()
        {
            if (_mode == PlayMode.Sequence)
            {
                _mode = PlayMode.Sequence;

                DisposePreviewSequence();

                _liveModelSequencer.Deactivate();

                IsSequencePlaying = false;
                // Makes the next sequence start from the beginning, because CreatePreviewSequence
                // reads `_currentPosition`.
                _currentPosition = 0;
            }
        }

        void SequenceSequence(DesignTimeContentObject sequence)
        {
            // Stop runs before the null check, so passing null just stops the current preview.
            Stop();

            if (sequence == null)
                return;

            if (CreatePreviewSequence(sequence))
            {
                _mode = PlayMode.Sequence;
                IsSequencePlaying = true;
            }
        }

        /// <summary>
        /// Wraps one effect in a temporary sequence that loops from start to start + length, then
        /// plays it. An effect whose class is already a sequence item is used directly. Any other
        /// effect has its nested render effect converted to a transform effect that fits the
        /// sequence item's effect property. That effect is set on a shallow clone of the sequence
        /// item, with the new start and length. If any lookup or conversion gives null, the method
        /// returns with the player stopped.
        /// </summary>
        void SequenceEffect(DesignTimeContentObject effect, DesignTimeContentObject sequenceItem, long start, long length)
        {
            Trace.WriteLine("SequenceEffect:" + DateTime.Now.Millisecond);
            // Asking for the effect that is already active leaves the running preview untouched.
            // Without this check, each repeated call would restart it.
            if (effect == _activeEffect)
                return;

            Stop();

            if (effect == null)
                return;

            DesignTimeContentObject itemClone = null;

            if (effect.Type.ContentClass.IsKindOf(SequenceItem.Class))
            {
                itemClone = effect;
                // Takes an extra reference so that the Release after the item is added to the
                // sequence balances for this branch too.
                itemClone.AddReference();
            }
            else
            {
                // A non-item effect needs the sequence item as a template for its clone, so
                // without one nothing is played.
                if (sequenceItem == null)
                    return;

                DesignTimeContentObject renderEffect = AdapterInserter.GetNestedRenderEffect(effect);
                if (renderEffect == null)
                    return;

                // The content class declared for the item's effect property is the type the render
                // effect must be converted to.
                ContentClass targetClass = ((ObjectRefPropertyType)sequenceItem.FindPropertyByIdentifier(ChannelGroupEffectSequenceItem.PropertyEffect).Description.Type).ContentClass;
                // The conversion takes over the reference to the nested render effect.
                DesignTimeContentObject transformEffect = AdapterInserter.ConvertToTransformEffect(renderEffect, targetClass);

                if (transformEffect == null)
                    return;

                itemClone = sequenceItem.ShallowClone();
                itemClone.FindPropertyByIdentifier(ChannelGroupEffectSequenceItem.PropertyEffect).Value = transformEffect;
                itemClone.SetPropertyValue(SequenceItem.PropertyStart, start);
                itemClone.SetPropertyValue(SequenceItem.PropertyLength, length);

                if (effect.Type.ContentClass.IsKindOf(EffectLayer.Class))
                {
                    // The gap from the layer's own start to the requested start. For example, a
                    // layer start of 2000 and a start of 2500 give a header length of 500, which
                    // is passed to the adapter inserter.
                    long headerLength = start - effect.GetPropertyValue(EffectLayer.PropertyStart);
                    _adapterInserter.Insert(sequenceItem, itemClone, effect, headerLength);
                }

                // Drops this method's reference now that the transform effect is stored on the
                // cloned item.
                transformEffect.Release();
            }

            // The loop segment covers exactly the item's span, so the effect repeats until it is
            // stopped.
            if (itemClone != null)
            {
                DesignTimeContentObject seq = PreviewDesignTimeContent.CreateObject(Sequence.Type);
                seq.SetPropertyValue(Sequence.PropertyStart, start);
                seq.SetPropertyValue(Sequence.PropertyLoopSegmentBegin, start);
                seq.SetPropertyValue(Sequence.PropertyLoopSegmentEnd, start + length);
                seq.SetPropertyValue(Sequence.PropertyLoopSegmentEnable, true);
                ((ObjectRefCollectionDesignTimeProperty)seq.GetProperty(Sequence.PropertyItems)).AddCollectionValue(itemClone);
                itemClone.Release();

                // CreatePreviewSequence starts playback from `_currentPosition`, so the preview
                // starts at the effect's own start and not at 0.
                _currentPosition = start;
                if (CreatePreviewSequence(seq))
                {
                    seq.Release();
                    _mode = PlayMode.Effect;
                    _activeEffect = effect;
                    IsEffectPlaying = true;
                }
            }
            // Paired with the trace at entry, to time how long the setup takes.
            Trace.WriteLine("SequenceEffectEnd:" + DateTime.Now.Millisecond);
        }

        /// <summary>
        /// Builds a one-item looping sequence around a scene effect aimed at the scene's target
        /// group, and loads it paused at position 0. If the group has no matching item type,
        /// `_mode` goes back to Sequence and nothing is loaded. PlayScene reads that to clear
        /// IsScenePlaying.
        /// </summary>
        void SequenceScene(Scene scene)
        {
            Stop();

            ContentObjectType contentObjectType = GetSequenceItemContentObjectType(scene.TargetGroup);
            if (contentObjectType == null)
            {
                _mode = PlayMode.Sequence;
                return;
            }

            DesignTimeContentObject seqItem = PreviewDesignTimeContent.CreateObject(contentObjectType);
            DesignTimeContentObject sceneEffect = PreviewDesignTimeContent.CreateObject(scene.SceneEffectType);
            // The scene effect gets its own clone of the scene, made in the preview content.
            sceneEffect.FindPropertyByIdentifier(SceneEffect.PropertyNameScene).Value = scene.GetCloneForEdit(PreviewDesignTimeContent);
            ContentClass targetClass = ((ObjectRefPropertyType)seqItem.FindPropertyByIdentifier(ChannelGroupEffectSequenceItem.PropertyEffect).Description.Type).ContentClass;

            // If this conversion gives null, the item is still added to the sequence, but without
            // an effect, target or timing.
            DesignTimeContentObject transformEffect = AdapterInserter.ConvertToTransformEffect(sceneEffect, targetClass);

            if (transformEffect != null)
            {
                seqItem.FindPropertyByIdentifier(ChannelGroupEffectSequenceItem.PropertyEffect).Value = transformEffect;
                seqItem.SetPropertyValue(ChannelGroupEffectSequenceItem.PropertyTarget, scene.TargetGroup.ID.ToString());
                seqItem.SetPropertyValue(SequenceItem.PropertyStart, 0);
                // The item length and the loop end below use the same value, so the loop covers
                // the whole item.
                seqItem.SetPropertyValue(SequenceItem.PropertyLength, 120000000);

                SetTopologyParameter(seqItem, scene.TargetGroup);
                transformEffect.Release();
            }

            DesignTimeContentObject _sequence = PreviewDesignTimeContent.CreateObject(Sequence.Type);
            _sequence.SetPropertyValue(Sequence.PropertyStart, 0);
            _sequence.SetPropertyValue(Sequence.PropertyLoopSegmentBegin, 0);
            _sequence.SetPropertyValue(Sequence.PropertyLoopSegmentEnd, 120000000);
            _sequence.SetPropertyValue(Sequence.PropertyLoopSegmentEnable, true);
            ((ObjectRefCollectionDesignTimeProperty)_sequence.GetProperty(Sequence.PropertyItems)).AddCollectionValue(seqItem);
            seqItem.Release();

            // Create Live part

            _liveModelSequencer.Activate();
            // Uses the live sequencer directly instead of CreatePreviewSequence, so that playback
            // can be left paused instead of running.
            _currentSequence = (SequenceImpl)_liveModelSequencer.GetRuntimeObject(_sequence);
            if (_currentSequence != null)
            {
                // Play, then seek to 0, then Pause, leaves the scene loaded and still at its
                // start. PlayEffect and TogglePlayPause can then resume it.
                _currentSequence.Play();
                _currentSequence.Position = 0;
                _currentSequence.Pause();
                _state = State.Paused;
            }

            _sequence.Release();

            _mode = PlayMode.Scene;
            _activeEffect = scene.GetCloneForEdit(PreviewDesignTimeContent);
        }

        /// <summary>
        /// Centres the effect on the group's bounding box. With Left 1, Bottom 2, width 4 and
        /// height 6, size is (4,6) and position is (1,2) + (2,3) = (3,5). Boxes with any side of
        /// 0.1 or less are skipped, and the item keeps its existing values. 3D items also get pan,
        /// tilt and roll reset to 0.
        /// </summary>
        static void SetTopologyParameter(DesignTimeContentObject effect, LayoutGroup layoutGroup)
        {
            if (effect.Type.ContentClass.IsKindOf(ChannelGroupEffect2DSequenceItem.Class))
            {
                Rect2D bb = layoutGroup.Layout.GetFullBoundingBox2D(layoutGroup.Items);

                if (bb.Width > 0.1 && bb.Height > 0.1)
                {
                    Vector2D s = new Vector2D(bb.Width, bb.Height);
                    Vector2D p = new Vector2D(bb.Left, bb.Bottom);

                    effect.SetPropertyValue(ChannelGroupEffect2DSequenceItem.PropertyPosition, p + s / 2.0);
                    effect.SetPropertyValue(ChannelGroupEffect2DSequenceItem.PropertySize, s);
                }
            }
            else if (effect.Type.ContentClass.IsKindOf(ChannelGroupEffect3DSequenceItem.Class))
            {
                Cube3D bb = layoutGroup.Layout.GetFullBoundingBox3D(layoutGroup.Items);

                if (bb.SizeX > 0.1 && bb.SizeY > 0.1 && bb.SizeZ > 0.1)
                {
                    Vector3D s = new Vector3D(bb.SizeX, bb.SizeY, bb.SizeZ);
                    Vector3D p = new Vector3D(bb.Left, bb.Bottom, bb.Back);

                    effect.SetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyPosition, p + s / 2.0);
                    effect.SetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertySize, s);
                    effect.SetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyPan, 0.0);
                    effect.SetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyTilt, 0.0);
                    effect.SetPropertyValue(ChannelGroupEffect3DSequenceItem.PropertyRoll, 0.0);
                }
            }
        }

        /// <summary>
        /// Maps layout dimensions (2 or 3) and the group's function class (RGB or intensity fader)
        /// to one of four sequence item types. Any other mix gives null.
        /// </summary>
        static ContentObjectType GetSequenceItemContentObjectType(LayoutGroup layoutGroup)
        {
            if (layoutGroup.Layout.Dimensions == 2)
            {
                IDeviceFunctionClass funcClass = layoutGroup.FunctionClass;

                if (funcClass == RgbFaderFuncSpec.Class) return ColorEffect2DSequenceItem.Type;
                if (funcClass == IntensityFaderFuncSpec.Class) return IntensityEffect2DSequenceItem.Type;
            }
            if (layoutGroup.Layout.Dimensions == 3)
            {
                IDeviceFunctionClass funcClass = layoutGroup.FunctionClass;

                if (funcClass == RgbFaderFuncSpec.Class) return ColorEffect3DSequenceItem.Type;
                if (funcClass == IntensityFaderFuncSpec.Class) return IntensityEffect3DSequenceItem.Type;
            }

            return null;
        }

        /// <summary>
        /// Gets the runtime sequence for a design-time sequence, starts it at `_currentPosition`
        /// and marks the state Playing. If no runtime sequence is found, the live sequencer is
        /// deactivated again and false is returned. A null argument tears down the current preview
        /// instead.
        /// </summary>
        bool CreatePreviewSequence(DesignTimeContentObject sequence)
        {
            if (sequence != null)
            {
                _liveModelSequencer.Activate();

                _currentSequence = (SequenceImpl)_liveModelSequencer.GetRuntimeObject(sequence);
                if (_currentSequence != null)
                {
                    long start = _currentPosition;
                    _currentSequence.Play();
                    _currentSequence.Position = start;
                    _state = State.Playing;
                    return true;
                }
                else
                {
                    _liveModelSequencer.Deactivate();
                }
            }
            else
            {
                DisposePreviewSequence();
            }
            return false;
        }

        /// <summary>
        /// Guarded by `_state`, not by `_currentSequence`, so it relies on a non-Stopped state
        /// always having a loaded sequence. Cleanup runs on the preview content after every
        /// teardown.
        /// </summary>
        void DisposePreviewSequence()
        {
            if (_state != State.Stopped)
            {
                _currentSequence.Release();
                _currentSequence = null;

                _state = State.Stopped;
                _liveModelSequencer.Deactivate();

                PreviewDesignTimeContent.Cleanup();
            }
        }

        /// <summary>
        /// Acts only in effect mode, and only when the completed sequence is the current one and is
        /// no longer active. DisposeEffect is queued on the UI dispatcher with BeginInvoke, so
        /// PlayerStopped is raised here, before that disposal has run.
        /// </summary>
        void SequenceCompleted(object sender, SequenceEventArgs e)
        {
            if (_mode == PlayMode.Effect)
            {
                SequenceImpl s = e.Sequence;

                if (s == _currentSequence && !s.IsActive)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(DisposeEffect));

                    var stopped = PlayerStopped;
                    if (stopped != null)
                        stopped();
                }
            }
        }

        /// <summary>
        /// In scene mode this toggles between pause and resume of the loaded scene, with `effect`
        /// ignored. In every other mode it previews the given effect.
        /// </summary>
        public void PlayEffect(DesignTimeContentObject effect, DesignTimeContentObject sequenceItem, long start, long length)
        {
            switch (_mode)
            {
                case PlayMode.Sequence:
                case PlayMode.Effect:
                case PlayMode.CrossFade:
                    SequenceEffect(effect, sequenceItem, start, length);
                    break;
                case PlayMode.Scene:
                    switch (_state)
                    {
                        case State.Playing:
                            Pause();
                            IsEffectPlaying = false;
                            break;
                        case State.Paused:
                            Continue();
                            IsEffectPlaying = true;
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// SequenceScene may turn `_mode` back to Sequence when the target group has no usable item
        /// type. IsScenePlaying then becomes false.
        /// </summary>
        public void PlayScene(Scene scene)
        {
            Stop();

            if (scene != null)
            {
                _mode = PlayMode.Scene;

                SequenceScene(scene);

                IsScenePlaying = _mode == PlayMode.Scene;
            }
        }

        /// <summary>
        /// Does nothing, and raises no event, when no runtime sequence is loaded. Otherwise it runs
        /// the teardown for the current mode, clears all playing flags and the stored position, and
        /// raises PlayerStopped.
        /// </summary>
        public void Stop()
        {
            if (_currentSequence == null)
                return;

            switch (_mode)
            {
                case PlayMode.Sequence:
                    DisposeSequence();
                    break;
                case PlayMode.Effect:
                    DisposeEffect();
                    break;
                case PlayMode.Scene:
                    DisposeScene();
                    break;
            }

            CanMoveToCues = false;
            _currentPosition = 0;

            IsEffectPlaying = false;
            IsSequencePlaying = false;
            IsScenePlaying = false;

            var stopped = PlayerStopped;
            if (stopped != null)
                stopped();
        }

        /// <summary>
        /// Pause and Continue change nothing unless the state is the matching one and a sequence is
        /// loaded.
        /// </summary>
        public void Pause()
        {
            if (_state == State.Playing && _currentSequence != null)
            {
                _currentSequence.Pause();
                _state = State.Paused;
            }
        }

        public void Continue()
        {
            if (_state == State.Paused && _currentSequence != null)
            {
                _currentSequence.Resume();
                _state = State.Playing;
            }
        }

        /// <summary>
        /// With a null sequence nothing happens. An active scene is disposed first. In sequence
        /// mode a stopped player loads and plays `sequence`, and otherwise it switches between
        /// pause and resume. In effect mode it only switches between pause and resume. Cue moves
        /// are allowed whenever the result is not Stopped; otherwise PlayerStopped is raised.
        /// </summary>
        public void TogglePlayPause(DesignTimeContentObject sequence)
        {
            if (sequence != null)
            {
                if (IsScenePlaying)
                    DisposeScene();

                if (_mode == PlayMode.Sequence)
                {
                    switch (_state)
                    {
                        case State.Playing:
                            Pause();
                            IsSequencePlaying = false;
                            break;
                        case State.Paused:
                            Continue();
                            IsSequencePlaying = true;
                            break;
                        case State.Stopped:
                            SequenceSequence(sequence);
                            break;
                    }
                }
                else if (_mode == PlayMode.Effect)
                {
                    switch (_state)
                    {
                        case State.Playing:
                            Pause();
                            IsEffectPlaying = false;
                            break;
                        case State.Paused:
                            Continue();
                            IsEffectPlaying = true;
                            break;
                    }
                }
                if (_state != State.Stopped)
                {
                    CanMoveToCues = true;
                }
                else
                {
                    var stopped = PlayerStopped;
                    if (stopped != null)
                        stopped();
                }
            }
        }

        /// <summary>
        /// Cue moves need a loaded sequence that is playing or paused.
        /// </summary>
        public void NextCue()
        {
            if (_currentSequence == null)
                return;

            switch (_state)
            {
                case State.Stopped:
                    break;
                case State.Playing:
                case State.Paused:
                    _currentSequence.GoToNextCue();
                    break;
            }
        }

        public void PrevCue()
        {
            if (_currentSequence == null)
                return;

            switch (_state)
            {
                case State.Stopped:
                    break;
                case State.Playing:
                case State.Paused:
                    _currentSequence.PreviousCue(100);
                    break;
            }
        }

        /// <summary>
        /// Stores the position first, so a sequence created here starts there. If nothing is
        /// loaded, the given sequence is loaded in sequence mode and paused.
        /// </summary>
        public void GoToPosition(long position, DesignTimeContentObject sequence)
        {
            _currentPosition = position;
            if (_currentSequence == null)
            {
                if (sequence != null)
                {
                    if (CreatePreviewSequence(sequence))
                    {
                        _mode = PlayMode.Sequence;
                        Pause();
                    }
                }
            }

            // move to position with trivial clip operation.
            switch (_mode)
            {
                case PlayMode.Sequence:
                    {
                        // Keeps the seek 100 short of the sequence's end. With Length 5000, a
                        // request for 6000 becomes 4900.
                        long end = _currentSequence.Length - 100;

                        if (position > end)
                            position = end;
                    }
                    break;
                case PlayMode.Effect:
                    {
                        if (_currentSequence != null)
                        {
                            long loopbegin = _currentSequence.GetPropertyValue(Sequence.PropertyLoopSegmentBegin);
                            long loopend = _currentSequence.GetPropertyValue(Sequence.PropertyLoopSegmentEnd);

                            // Keeps the seek inside the effect loop. With a loop of 1000–3000, a
                            // request for 500 becomes 1000 and one for 3000 becomes 2900.
                            if (position < loopbegin) position = loopbegin;
                            if (position >= loopend) position = loopend - 100;
                        }
                    }
                    break;
            }

            if (_currentSequence != null)
                _currentSequence.Position = position;
            else
                throw new NullReferenceException("Preview sequence not found.");
        }
    }
}
