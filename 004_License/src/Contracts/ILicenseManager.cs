using System;
using System.Reflection;

namespace License.Contracts
{
    /// <summary>
    /// Represents a service for validating licenses.
    /// </summary>
    public interface ILicenseManager : IDisposable
    {
        /// <summary>
        /// Checks whether the user is allowed to use the given method with the specified license.
        /// </summary>
        /// <param name="api">API to check</param>
        /// <param name="methodBase">Method to check</param>
        /// <exception cref="ArgumentNullException">Thrown when the given methodBase is null</exception>
        /// <exception cref="AccessViolationException">Thrown if the user is not allowed to use the method.</exception>
        void CheckMethodLicense(LicenseApi api, MethodBase methodBase);

        /// <summary>
        /// Determines whether the specified API has the necessary license option.
        /// </summary>
        /// <param name="api">API</param>
        /// <param name="option">Option</param>
        /// <returns>True, iff API has the necessary license; otherwise false.</returns>
        bool HasLicense(LicenseApi api, LicenseOptions option);
    }
}
