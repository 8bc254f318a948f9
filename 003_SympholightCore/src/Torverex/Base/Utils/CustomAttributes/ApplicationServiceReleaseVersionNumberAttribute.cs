using System;

namespace Torverex.Base.Utils.CustomAttributes
{
    /// <summary>
    /// The service release of an application assembly, shown after its version.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ApplicationServiceReleaseVersionNumberAttribute : Attribute
    {
        public ApplicationServiceReleaseVersionNumberAttribute(ushort serviceReleaseNumber)
        {
            this.ServiceReleaseNumber = serviceReleaseNumber;
        }

        public ushort ServiceReleaseNumber { get; }
    }
}
