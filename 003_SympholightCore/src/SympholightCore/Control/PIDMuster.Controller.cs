using System;
using SympholightCore.Workflow.Engine;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Control
{
    /// <summary>
    /// The half of the PID block that was in no file: the controller is built anew from the gain
    /// and limit properties, starting from the current set point (port or property).
    /// </summary>
    partial class PIDMuster
    {
        private void CreateController()
        {
            lock (countLock)
            {
                var controller = new PIDControl(ReadProperty(PidDescriptors.GainProportional), ReadProperty(PidDescriptors.GainIntegral), ReadProperty(PidDescriptors.GainDerivative),
                    ReadProperty(PidDescriptors.AntiWindUpMin), ReadProperty(PidDescriptors.AntiWindUpMax));
                controller.SetPoint = GetProperty(PidDescriptors.SetPoint.PropertyDescriptor) != null || GetPort(PidDescriptors.SetPoint.PortDescriptor) != null ? ReadValue() : 0.0;
                _pidControl = controller;
            }
        }

        /// <summary>
        /// A gain, limit or set point changed while running builds the controller anew as well.
        /// </summary>
        protected override void OnPropertyChanged(RuntimeBlockProperty property)
        {
            base.OnPropertyChanged(property);
            CreateController();
        }

        private double ReadProperty(BlockPropertyDescriptor descriptor)
        {
            var property = GetProperty(descriptor);
            return property != null ? Convert.ToDouble(property.GetValue()) : Convert.ToDouble(descriptor.GetInitialValue());
        }
    }
}
