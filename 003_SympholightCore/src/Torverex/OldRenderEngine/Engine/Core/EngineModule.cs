// Stand-in for the product's renderer (Torverex.OldRenderEngine): the base of the modules that
// take part in each rendered frame (DALI output, timed commands); the stand-in engine runs no
// frames, so nothing calls the stage methods.
namespace Torverex.OldRenderEngine.Engine.Core
{
    /// <summary>
    /// A module of the render engine, known by its name.
    /// </summary>
    public abstract class EngineModule
    {
        protected EngineModule(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public abstract void Initialize();

        public abstract void Deinitialize();

        public abstract void UpdateStage(IStageState state);

        public abstract void RenderOutput(IStageState state);

        public abstract void DispatchOutput(long outputTime, IStageState state);

        public abstract IStageStateDetail CreateStageStateDetail();

        public abstract void BeginStateDetailInit();

        public abstract void InitStageStateDetail(IStageState state);

        public abstract void EndStateDetailInit();
    }
}
