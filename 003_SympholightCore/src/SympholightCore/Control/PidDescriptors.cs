using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Control
{
    /// <summary>
    /// The PID controller block: set point (a port or a property) and actual value in, the
    /// controller's output out, reset input; the gains, the output limits (anti wind-up), the
    /// sample time and the tolerance are properties. The type, port and property ids are this
    /// tree's own.
    /// </summary>
    static class PidDescriptors
    {
        public static readonly DoublePortDescriptor ActualValue = new DoublePortDescriptor("ActualValue", "Actual value", PortDirection.In);

        public static readonly DoublePortDescriptor Output = new DoublePortDescriptor("Output", "Output", PortDirection.Out, AllowedPortModes.Active);

        public static readonly InterchangeableInputDescriptor SetPoint = new InterchangeableInputDescriptor(
            new DoublePortDescriptor("SetPoint", "Set point", PortDirection.In),
            new DoubleBlockPropertyDescriptor("SetPoint", "Set point", 0d, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "The value the controller steers the actual value to."),
            InterchangeableInputType.Property);

        public static readonly DoubleBlockPropertyDescriptor GainProportional = new DoubleBlockPropertyDescriptor("GainProportional", "Proportional gain", 1d, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Kp");

        public static readonly DoubleBlockPropertyDescriptor GainIntegral = new DoubleBlockPropertyDescriptor("GainIntegral", "Integral gain", 0d, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Ki (per second)");

        public static readonly DoubleBlockPropertyDescriptor GainDerivative = new DoubleBlockPropertyDescriptor("GainDerivative", "Derivative gain", 0d, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Kd (seconds)");

        public static readonly DoubleBlockPropertyDescriptor AntiWindUpMin = new DoubleBlockPropertyDescriptor("AntiWindUpMin", "Output minimum", 0d, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "The lowest output; the integral stays above it too.");

        public static readonly DoubleBlockPropertyDescriptor AntiWindUpMax = new DoubleBlockPropertyDescriptor("AntiWindUpMax", "Output maximum", 100d, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "The highest output; the integral stays below it too.");

        public static readonly DoubleBlockPropertyDescriptor SampleTime = new DoubleBlockPropertyDescriptor("SampleTime", "Sample time (s)", 0.1d, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Sample time (s)");

        public static readonly DoubleBlockPropertyDescriptor Tolerance = new DoubleBlockPropertyDescriptor("Tolerance", "Tolerance", 1d, WorkflowPropertyAccess.DesignTimeRuntimeReadable, "Tolerance");

        public static readonly IBlockType Block = new BlockType("PID", "PID Controller", false,
            new IPortDescriptor[] { CommonPortDescriptors.Reset, ActualValue, Output },
            new BlockPropertyDescriptor[] { GainProportional, GainIntegral, GainDerivative, AntiWindUpMin, AntiWindUpMax, SampleTime, Tolerance },
            new[] { SetPoint });
    }
}
