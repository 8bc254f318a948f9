// Stand-in: stands in for SympholightCore.Workflow.Blocks.Dali.Runtime.DaliLightSensorBlockFactory while its real file
// (src/SympholightCore/Workflow/Blocks/Dali/Runtime/OldicV9q_Sympholight_A.cs) is out of the build: the device block base (RuntimeDeviceBlock), the PIR, observer and group runtime blocks it holds and their block definitions exist nowhere in the tree.
// The design-time block is the real one (A.PSS/A.LSS, type A.QSS.K); this factory gives saved DALI
// light sensor blocks of that type a runtime block that does nothing, so shows holding them load.
namespace SympholightCore.Workflow.Blocks.Dali.Runtime
{
    internal sealed class DaliLightSensorBlockFactory : global::SympholightCore.Workflow.Engine.StandInRuntimeBlockFactory
    {
        /// <summary>
        /// Takes what CoreLifetimeManager passes to the block's factory; the stand-in uses none of it.
        /// </summary>
        public DaliLightSensorBlockFactory(params object[] services)
            : base(global::A.QSS.K)
        {
        }
    }
}
