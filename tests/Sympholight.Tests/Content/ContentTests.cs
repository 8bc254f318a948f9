using System;
using System.Collections.Generic;
using System.Linq;
using SympholightCore.Content;
using SympholightCore.ShowManagement.Persistence.ContentModel;
using Torverex.Content.Model;
using Torverex.OldRenderEngine.Engine.Core;
using Torverex.OldRenderEngine.Sequencer.Engine;
using Torverex.Scripting.Compatibility;
using Xunit;

namespace Sympholight.Tests.Content
{
    /// <summary>
    /// The content model as the program joins it: the engine's runtime content over the show's
    /// design-time content, with the sequencer factories registered, reached by scripts through
    /// the Scripting wrappers.
    /// </summary>
    public class ContentTests
    {
        private readonly DesignTimeContent _design = new DesignTimeContent("Show");
        private readonly EngineCore _engine;

        public ContentTests()
        {
            _engine = new EngineCore(_design);
            _engine.RuntimeContent.Register(new SequenceFactory());
            _engine.RuntimeContent.Register(new SequenceCueFactory());
            _engine.RuntimeContent.Register(new MutexGroupFactory());
            Scripting.ContentObjectAccessor.RuntimeContent = _engine.RuntimeContent;
            Scripting.ContentObjectAccessor.DesignTimeContent = _design;
        }

        private DesignTimeContentObject NewSequence(params long[] cueLengths)
        {
            var sequence = _design.CreateObject(Sequence.Type);
            var cues = new List<DesignTimeContentObject>();
            foreach (var length in cueLengths)
            {
                var cue = _design.CreateObject(SequenceCue.Type);
                cue.SetPropertyValue(SequenceCue.PropertyLength, length);
                cues.Add(cue);
            }
            ((ObjectRefCollectionDesignTimeProperty)sequence.GetProperty(Sequence.PropertyCues)).ReplaceCollection(cues);
            return sequence;
        }

        private SequenceImpl Runtime(DesignTimeContentObject sequence)
        {
            return (SequenceImpl)_engine.RuntimeContent.GetInstance(sequence.ID, true);
        }

        [Fact]
        public void ScriptingWrapperReadsAndWritesAPropertyOfTheRuntimeObject()
        {
            var sequence = NewSequence(1000000);
            sequence.SetPropertyValue(Sequence.PropertyPriority, 7);

            var wrapper = Assert.IsType<Scripting.Sequence>(Scripting.ContentObjectAccessor.GetObject(sequence.GetPropertyValue(BaseContentClass.PropertyIdentifier)));
            Assert.Equal(7, wrapper.Priority);

            wrapper.Opacity = 40f;
            Assert.Equal(40f, Runtime(sequence).Opacity);
            // A runtime value stays at runtime; the show keeps its design.
            Assert.Equal(100f, sequence.GetPropertyValue(Sequence.PropertyOpacity));
        }

        [Fact]
        public void SequencePlaysThroughItsCuesAndStops()
        {
            var sequence = NewSequence(1000000, 1000000);
            var wrapper = (Scripting.Sequence)Scripting.ContentObjectAccessor.GetObject(sequence.GetPropertyValue(BaseContentClass.PropertyIdentifier));
            var runtime = Runtime(sequence);

            wrapper.Start();
            Assert.Equal(PlaybackState.Playing, wrapper.PlaybackState);
            _engine.Sequencer.Update(400000);
            Assert.Equal(400000L, runtime.Position);

            wrapper.Pause();
            _engine.Sequencer.Update(400000);
            Assert.Equal(400000L, runtime.Position);

            wrapper.Continue();
            wrapper.Stop();
            Assert.Equal(PlaybackState.Stopped, wrapper.PlaybackState);
            Assert.Equal(0L, runtime.Position);
        }

        [Fact]
        public void RunningEngineMovesAPlayingSequenceOn()
        {
            var runtime = Runtime(NewSequence(60000000));
            runtime.Play();

            _engine.Start();
            try
            {
                var waited = System.Diagnostics.Stopwatch.StartNew();
                while (runtime.Position == 0 && waited.ElapsedMilliseconds < 5000)
                {
                    System.Threading.Thread.Sleep(10);
                }
            }
            finally
            {
                _engine.Stop();
            }

            Assert.True(runtime.Position > 0);
            Assert.True(runtime.IsPlaying);
        }

        [Fact]
        public void MutexGroupStepsToTheNextSequenceAndStopsThePrevious()
        {
            var first = NewSequence(1000000);
            var second = NewSequence(1000000);
            var group = _design.CreateObject(MutexGroup.Type);
            ((ObjectRefCollectionDesignTimeProperty)group.GetProperty(MutexGroup.PropertySequences)).ReplaceCollection(new[] { first, second });

            var wrapper = (Scripting.MutexGroup)Scripting.ContentObjectAccessor.GetObject(group.GetPropertyValue(BaseContentClass.PropertyIdentifier));
            Assert.Equal(new object[] { Runtime(first), Runtime(second) }, wrapper.Sequences.Select(s => s.GetRuntimeContentObject()));
            wrapper.Start();
            Assert.True(Runtime(first).IsPlaying);

            wrapper.NextSequence();
            Assert.False(Runtime(first).IsActive);
            Assert.True(Runtime(second).IsPlaying);

            // Without looping the group stays at its last sequence.
            wrapper.NextSequence();
            Assert.True(Runtime(second).IsPlaying);
        }

        [Fact]
        public void SequenceWrapperReadsACueSetToNullAsANullSlot()
        {
            var sequence = NewSequence(1000000);
            var wrapper = (Scripting.Sequence)Scripting.ContentObjectAccessor.GetObject(sequence.GetPropertyValue(BaseContentClass.PropertyIdentifier));

            wrapper.Cues = new[] { wrapper.Cues[0], null };

            var cues = wrapper.Cues;
            Assert.IsType<Scripting.Cue>(cues[0]);
            Assert.Null(cues[1]);
        }

        [Fact]
        public void MutexGroupMethodIsCalledByItsNameAndAnUnknownNameIsRefused()
        {
            var first = NewSequence(1000000);
            var group = _design.CreateObject(MutexGroup.Type);
            ((ObjectRefCollectionDesignTimeProperty)group.GetProperty(MutexGroup.PropertySequences)).ReplaceCollection(new[] { first });
            var runtime = _engine.RuntimeContent.EnforceInstance(group);

            // As the admin pages call content methods by name.
            runtime.CallContentMethodInOut("Start", new object[0]);
            Assert.True(Runtime(first).IsPlaying);

            Assert.Throws<ArgumentException>(() => runtime.CallContentMethodInOut("Explode", new object[0]));
            Assert.True(Runtime(first).IsPlaying);
        }

        [Fact]
        public void LoadedShowGetsShowInformationAndOneInitialSequenceOnlyOnce()
        {
            // As the show file manager calls the program's content observer around a load.
            var observer = new SympholightCore.ContentModel.ContentModelObserver(_design, _engine,
                new SympholightCore.AppConfiguration.DateTimeProvider(new SympholightCore.AppConfiguration.SympholightConfiguration()), true);

            observer.PrepareModelChange();
            Assert.True(observer.Resynchronize());

            var info = Assert.Single(_design.GetElementsByClass(ShowInformation.Class));
            Assert.Equal("ShowInformation", info.GetPropertyValue(BaseContentClass.PropertyIdentifier));
            Assert.Equal(100f, info.GetPropertyValue(ShowInformation.PropertyOpacity));
            Assert.Equal(3, info.GetPropertyValue(ShowInformation.PropertyPostRenderSteps).Count());
            Assert.Single(_design.GetElementsByClass(Sequence.Class));

            observer.PrepareModelChange();
            Assert.True(observer.Resynchronize());
            Assert.Same(info, Assert.Single(_design.GetElementsByClass(ShowInformation.Class)));
            Assert.Single(_design.GetElementsByClass(Sequence.Class));
        }

        [Fact]
        public void ShowInformationWithAWrongNumberOfPostRenderStepsGetsTheThreeDefaultSteps()
        {
            var info = _design.CreateObject(ShowInformation.Type);
            var stray = _design.CreateObject(Torverex.Content.Model.Sequencer.PostRenderColorEffect.Type);
            ((ObjectRefCollectionDesignTimeProperty)info.GetProperty(ShowInformation.PropertyPostRenderSteps)).ReplaceCollection(new[] { stray, stray });
            var observer = new SympholightCore.ContentModel.ContentModelObserver(_design, _engine,
                new SympholightCore.AppConfiguration.DateTimeProvider(new SympholightCore.AppConfiguration.SympholightConfiguration()), false);

            Assert.True(observer.Resynchronize());

            var steps = info.GetPropertyValue(ShowInformation.PropertyPostRenderSteps).ToList();
            Assert.Equal(3, steps.Count);
            Assert.DoesNotContain(stray, steps);
            Assert.Empty(_design.GetElementsByClass(Sequence.Class));
        }

        [Fact]
        public void AStoredObjectWithoutPropertiesLoads()
        {
            var sequence = NewSequence(1000000, 2000000);
            var stored = (PersistentContentModel)new SympholightCore.ContentModel.PersistentModelWriter(_design).SaveToPersistentModel();
            stored.ContentObjects.Find(o => o.ID == sequence.ID).Properties = null;

            var loaded = new DesignTimeContent("Loaded");
            var engine = new EngineCore(loaded);
            engine.RuntimeContent.Register(new SequenceFactory());
            engine.RuntimeContent.Register(new SequenceCueFactory());
            Assert.True(new SympholightCore.ContentModel.PersistentModelReader(loaded, engine.RuntimeContent.RegisteredTypes).LoadFromPersistentModel(stored));

            Assert.NotNull(loaded.Find(sequence.ID));
        }

        [Fact]
        public void SavedShowContentLoadsBackAndItsSequencePlays()
        {
            var sequence = NewSequence(1000000, 2000000);
            sequence.SetPropertyValue(BaseContentClass.PropertyDisplayName, "Intro");
            // As the show file manager writes and reads the content model.
            var stored = (PersistentContentModel)new SympholightCore.ContentModel.PersistentModelWriter(_design).SaveToPersistentModel();

            var loaded = new DesignTimeContent("Loaded");
            var engine = new EngineCore(loaded);
            engine.RuntimeContent.Register(new SequenceFactory());
            engine.RuntimeContent.Register(new SequenceCueFactory());
            Assert.True(new SympholightCore.ContentModel.PersistentModelReader(loaded, engine.RuntimeContent.RegisteredTypes).LoadFromPersistentModel(stored));

            var loadedSequence = loaded.Find(sequence.ID);
            Assert.Equal("Intro", loadedSequence.GetPropertyValue(BaseContentClass.PropertyDisplayName));
            var runtime = (SequenceImpl)engine.RuntimeContent.EnforceInstance(loadedSequence);
            Assert.Equal(2, runtime.CueList.Count);
            runtime.Play();
            engine.Sequencer.Update(500000);
            Assert.Equal(500000L, runtime.Position);
            runtime.Stop();
            Assert.False(runtime.IsActive);
        }

        [Fact]
        public void ContentOfAnotherModelVersionIsRefusedAndUnknownTypesAreSkipped()
        {
            // As the program does at its start: the read errors go to the show file manager's log.
            Torverex.Base.SympholightInitialization.Initialize();
            var sequence = NewSequence(1000000);
            var stored = (PersistentContentModel)new SympholightCore.ContentModel.PersistentModelWriter(_design).SaveToPersistentModel();

            var loaded = new DesignTimeContent("Loaded");
            // Only cues are known to this reader.
            var reader = new SympholightCore.ContentModel.PersistentModelReader(loaded, new[] { SequenceCue.Type });
            stored.Version = 6;
            Assert.False(reader.LoadFromPersistentModel(stored));
            Assert.Empty(loaded.Elements);

            stored.Version = 7;
            Assert.True(reader.LoadFromPersistentModel(stored));
            Assert.Null(loaded.Find(sequence.ID));
            Assert.Single(loaded.GetElementsByClass(SequenceCue.Class));
        }

        [Fact]
        public void WebApiProviderDimsThroughTheGrandMasterAndFindsSequencesAndGroups()
        {
            _engine.RuntimeContent.Register(new ShowInformationFactory(new FixedClock()));
            var showInformation = _design.CreateObject(ShowInformation.Type);
            var sequence = NewSequence(1000000);
            sequence.SetPropertyValue(BaseContentClass.PropertyDisplayName, "Intro");
            var group = _design.CreateObject(MutexGroup.Type);
            group.SetPropertyValue(MutexGroup.PropertyDescriptorMutexId, 4);
            var provider = new RuntimeContentProvider(_engine);

            provider.GrandMaster = 30f;

            Assert.Equal(30f, _engine.RuntimeContent.GetInstance(showInformation.ID).GetPropertyValue(ShowInformation.PropertyOpacity));
            Assert.Same(Runtime(sequence), provider.GetSequence("Intro"));
            Assert.Same(_engine.RuntimeContent.GetInstance(group.ID), provider.GetMutexGroup(4));
            Assert.Null(provider.GetMutexGroup(5));
        }

        private sealed class FixedClock : Torverex.Base.Utils.IDateTimeProvider
        {
            public DateTime Now => new DateTime(2026, 1, 1);

            public System.Collections.ObjectModel.ReadOnlyCollection<TimeZoneInfo> Timezones => null;

            public bool DefaultToUtc => true;

            public IReadOnlyDictionary<TimeZoneInfo, string> IanaIds => null;

            public TimeZoneInfo GetTimeZoneInfo(int index) => TimeZoneInfo.Utc;
        }

        [Fact]
        public void EffectParameterChangesLiveThroughItsScriptingWrapper()
        {
            // As the program registers them: the effect factory and the default blend method.
            _engine.RuntimeContent.Register(new Torverex.OldRenderEngine.Effects.Engine.IntensityEffects.Effects.BlendedIntensityEffectFactory<double>(
                Torverex.Content.Model.IntensityEffects.Effects.BlendedIntensityEffect.Type1D, new Torverex.Base.Utils.ValueBufferManager<HdrIntensity>(16)));
            _engine.RuntimeContent.Register(Torverex.OldRenderEngine.Effects.Engine.IntensityEffects.BlendMethods.NormalIntensityBlendMethodImpl.Factory);
            var initializer = new ClassBasedDesignTimeContentObjectInitializer(Torverex.Content.Model.IntensityEffects.Effects.BlendedIntensityEffect.Class);
            initializer.AddPropertyInitializer(BlendedEffect.PropertyNameBlendmode, new DesignTimeContentObjectPropertyInitializer(Torverex.Content.Model.IntensityEffects.BlendMethods.NormalIntensityBlendMethod.Type));
            _design.RegisterInitializer(initializer);
            var changed = new List<RuntimeProperty>();
            _engine.RuntimeContent.PropertyChanged += (s, e) => changed.Add(e.Value);

            var effect = _design.CreateObject(Torverex.Content.Model.IntensityEffects.Effects.BlendedIntensityEffect.Type1D);
            var wrapper = Assert.IsType<Scripting.Blended1DIntensityEffect>(Scripting.ContentObjectAccessor.GetObject(effect.GetPropertyValue(BaseContentClass.PropertyIdentifier)));
            wrapper.Opacity = 0.5f;

            Assert.Equal("NormalIntensityBlending", wrapper.BlendMode.Type.Identifier);
            Assert.Equal(0.5f, _engine.RuntimeContent.GetInstance(effect.ID).GetPropertyValue(BlendedEffect.PropertyOpacity));
            Assert.Contains(changed, p => p.Description == BlendedEffect.PropertyOpacity && p.OwnerObject.ID == effect.ID);
        }

        [Fact]
        public void CueWithStopPositionHoldsUntilTheNextCueAndFinishingStopsAtItsEnd()
        {
            var sequence = NewSequence(1000000, 1000000);
            var runtime = Runtime(sequence);
            var completed = 0;
            runtime.CueCompleted += (s, e) => completed++;

            runtime.Play();
            _engine.Sequencer.Update(1500000);
            Assert.Equal(1000000L, runtime.Position);
            Assert.Equal(0, runtime.CurrentCueIndex);
            Assert.Equal(1, completed);

            runtime.GoToNextCue();
            Assert.Equal(1, runtime.CurrentCueIndex);
            runtime.SetFinish(true);
            _engine.Sequencer.Update(1500000);
            Assert.False(runtime.IsActive);
        }

        [Fact]
        public void StartingASequenceStopsTheOthersOfItsMutexGroupOnly()
        {
            var first = NewSequence(1000000);
            var second = NewSequence(1000000);
            var other = NewSequence(1000000);
            first.SetPropertyValue(Sequence.PropertyExcludeCollection, 3);
            second.SetPropertyValue(Sequence.PropertyExcludeCollection, 3);

            Runtime(first).Play();
            Runtime(other).Play();
            Runtime(second).Play();

            Assert.False(Runtime(first).IsActive);
            Assert.True(Runtime(second).IsPlaying);
            Assert.True(Runtime(other).IsPlaying);
        }

        [Fact]
        public void DesignTimeChangesReachTheRuntimeObjectButRuntimeOnlyValuesStay()
        {
            var sequence = NewSequence(1000000);
            var runtime = Runtime(sequence);
            var changed = new List<string>();
            _engine.RuntimeContent.PropertyChanged += (s, e) => changed.Add(e.Value.Description.Identifier);

            runtime.Play();
            sequence.SetPropertyValue(Sequence.PropertyPriority, 5);

            Assert.Equal(5, runtime.GetPropertyValue(Sequence.PropertyPriority));
            Assert.Equal(PlaybackState.Playing, runtime.PlaybackState);
            Assert.Contains("Priority", changed);
        }

        [Fact]
        public void CleanupRemovesReleasedObjectsWithTheirChildrenAndTheirRuntimeObjects()
        {
            var kept = NewSequence(1000000);
            var removed = NewSequence(1000000, 2000000);
            var cues = removed.GetPropertyValue(Sequence.PropertyCues).ToList();
            Runtime(removed);
            removed.AddReference();

            removed.Release();
            _design.Cleanup();
            _engine.RuntimeContent.Cleanup();

            Assert.Null(_design.Find(removed.ID));
            Assert.All(cues, cue => Assert.Null(_design.Find(cue.ID)));
            Assert.Null(_engine.RuntimeContent.GetInstance(removed.ID));
            Assert.NotNull(_design.Find(kept.ID));
        }

        [Fact]
        public void StoredPropertiesReadBackAndReferencesResolveOnceAllObjectsExist()
        {
            var sequence = NewSequence(3000000);
            sequence.SetPropertyValue(Sequence.PropertyOpacity, 12.5f);
            var cue = sequence.GetPropertyValue(Sequence.PropertyCues).Single();
            cue.SetPropertyValue(SequenceCue.PropertyLength, 3000000L);

            var copy = new DesignTimeContent("Copy");
            var copiedSequence = copy.CreateObject(Sequence.Type, sequence.ID);
            var pending = new List<DesignTimeProperty>();
            foreach (var property in sequence.Properties)
            {
                var stored = new PersistentContentObjectProperty { Name = property.Description.Identifier };
                Assert.True(property.SavePersistentValue(stored));
                bool isPending;
                Assert.True(copiedSequence.FindPropertyByIdentifier(stored.Name).LoadPersistentValue(stored, out isPending));
                if (isPending)
                {
                    pending.Add(copiedSequence.FindPropertyByIdentifier(stored.Name));
                }
            }
            var copiedCue = copy.CreateObject(SequenceCue.Type, cue.ID);
            copiedCue.SetPropertyValue(SequenceCue.PropertyLength, 3000000L);
            Assert.All(pending, p => Assert.True(p.ResolveValueString()));

            Assert.Equal(12.5f, copiedSequence.GetPropertyValue(Sequence.PropertyOpacity));
            Assert.Same(copiedCue, copiedSequence.GetPropertyValue(Sequence.PropertyCues).Single());
            Assert.Equal(1, copiedCue.ReferenceCount);
        }

        [Fact]
        public void ValueTypesAreStoredAsTextAndReadBack()
        {
            var stored = new PersistentContentObjectProperty();
            var color = new ProPhotoColor(0.25f, 0.5f, 1f, 0.75f);
            ProPhotoColorProperty.Type.SaveValue(color, stored);
            ProPhotoColor readColor;
            bool pending;
            Assert.True(ProPhotoColorProperty.Type.LoadValue(stored, out readColor, out pending));
            Assert.Equal(color, readColor);

            ProPhotoGradientProperty.Type.SaveValue(ProPhotoGradient.GrayGradient, stored);
            ProPhotoGradient readGradient;
            Assert.True(ProPhotoGradientProperty.Type.LoadValue(stored, out readGradient, out pending));
            Assert.Equal(ProPhotoGradient.GrayGradient, readGradient);

            stored.Value = "1;2";
            Vector3D vector;
            Assert.False(Vector3DProperty.Type.LoadValue(stored, out vector, out pending));
        }
    }
}
