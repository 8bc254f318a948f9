/*
 * Adds to ResumableBoolPortDescriptors an active bool output K whose resume-after-pause behavior
 * is set to PushPortValue. Also defines ItemEventArgs, an immutable event payload that carries an
 * item's Guid and name.
 */
using System;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace A
{
    static partial class ResumableBoolPortDescriptors
    {
        static ResumableBoolPortDescriptors()
        {
            K = new BoolPortDescriptor(OPS.K(65201), OPS.K(65236), PortDirection.Out, AllowedPortModes.Active, null, 1, 1);
            K.AddAttributes(new ResumeAfterPauseBehaviorPortAttribute(ResumeAfterPauseBehavior.PushPortValue));
        }
    }

    sealed class ItemEventArgs : EventArgs
    {
        private readonly Guid id;
        private readonly string name;
        public ItemEventArgs(Guid id, string name)
        {
            this.id = id;
            this.name = name;
        }
        public Guid Id { get { return id; } }
        public string Name { get { return name; } }
    }
}
