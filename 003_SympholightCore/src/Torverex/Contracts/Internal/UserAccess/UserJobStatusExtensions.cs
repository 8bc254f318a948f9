using Torverex.Contracts.UserAccess;

namespace Torverex.Contracts.Internal.UserAccess
{
    public static class UserJobStatusExtensions
    {
        /// <summary>
        /// The state as clients see it; both enums name the same states.
        /// </summary>
        public static UserJobStatus ToUserJobStatus(this UserJobStatusInternal status)
        {
            return (UserJobStatus)status;
        }
    }
}
