// Stand-in: stands in for SympholightCore.Workflow.Blocks.Dali.Runtime.DaliLightSensorBlockFactory while its real file
// (src/SympholightCore/Workflow/Blocks/Dali/Runtime/OldicV9q_Sympholight_A.cs) is out of the build: the device block base (RuntimeDeviceBlock), the light sensor, observer and group block types and design-time blocks it uses exist nowhere in the tree, and its design-time factory is a stand-in.
// This factory gives saved DaliLightSensor blocks a runtime block that does nothing, so the program
// starts and shows holding them load.
namespace SympholightCore.Workflow.Blocks.Dali.Runtime
{
    internal sealed class DaliLightSensorBlockFactory : global::SympholightCore.Workflow.Engine.StandInRuntimeBlockFactory
    {
        /// <summary>
        /// Takes what CoreLifetimeManager passes to the block's factory; the stand-in uses none of it.
        /// </summary>
        public DaliLightSensorBlockFactory(params object[] services)
            : base("DaliLightSensor")
        {
        }
    }
}
