/*
 * Keeps two sets of granted license options, one for REST and one for scripting, and rebuilds both
 * from the protection service's license level at construction and on each level-change event.
 * CheckMethodLicense finds the license attribute on a method or else its declaring type, and
 * throws AccessViolationException when HasLicense says the caller's API lacks that option. Dispose
 * only detaches the event handler.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using License.Attributes;

using Torverex.Base.Protection;

using JetBrains.Annotations;

namespace License
{
    internal class LicenseManager : Torverex.License.Contracts.Internal.ILicenseManager
    {
        /// <summary>
        /// Guards both sets; held by every read in HasLicense and every rebuild in UpdateLicenses.
        /// </summary>
        private readonly object _lockObject = new object();

        /// <summary>
        /// Options granted to LicenseApi.Script; never empty after construction, since the five
        /// base options are added at every level.
        /// </summary>
        [NotNull]
        private readonly HashSet<LicenseOptions> _scriptingLicenses;
        [NotNull]
        private readonly HashSet<LicenseOptions> _restLicenses;

        private bool _isDisposed;

        private volatile LicenseLevel _lastLicenseLevel;
        private readonly IProtectionService _protectionService;

        public LicenseManager([NotNull] IProtectionService protectionService)
        {
            _protectionService = protectionService;
            _scriptingLicenses = new HashSet<LicenseOptions>();
            _restLicenses = new HashSet<LicenseOptions>();
            _lastLicenseLevel = _protectionService.LicenseLevel;
            // Must follow the set allocations above; the sets reflect the current level before the
            // handler is attached.
            UpdateLicenses(_lastLicenseLevel);
            _protectionService.CurrentLicenseLevelChanged += HandleCurrentLicenseLevelChanged;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated Dispose calls are no-ops, so the handler is detached only once.
            if (!_isDisposed)
            {
                if (disposing)
                {
                    _protectionService.CurrentLicenseLevelChanged -= HandleCurrentLicenseLevelChanged;
                }

                _isDisposed = true;
            }
        }

        public void CheckMethodLicense(LicenseApi api, System.Reflection.MethodBase methodBase)
        {
            if (methodBase == null)
            {
                throw new ArgumentNullException(nameof(methodBase));
            }

            // A method attribute wins: exactly one found decides, while any other count falls back
            // to the declaring type's attribute.
            GenericLicenseAttribute[] genericLicenseAttribute = (GenericLicenseAttribute[])methodBase.GetCustomAttributes(typeof(GenericLicenseAttribute));

            if (genericLicenseAttribute.Length == 1)
            {
                if (!HasLicense(api, genericLicenseAttribute[0].LicenseOptions))
                {
                    throw new AccessViolationException("You have not the required permissions for this function: " + methodBase.Name);
                }
            }
            else
            {
                // DeclaringType may be null; then, as when neither level has an attribute, the
                // call returns without any check.
                genericLicenseAttribute = (GenericLicenseAttribute[])methodBase.DeclaringType?.GetCustomAttributes(typeof(GenericLicenseAttribute));
                if (genericLicenseAttribute != null && genericLicenseAttribute.Length == 1)
                {
                    if (!HasLicense(api, genericLicenseAttribute[0].LicenseOptions))
                    {
                        throw new AccessViolationException("You have not the required permissions for this class: " + methodBase.DeclaringType.Name);
                    }
                }
            }
        }

        public bool HasLicense(LicenseApi api, LicenseOptions option)
        {
            lock (_lockObject)
            {
                // Example: at level Test, (Rest, ContentManagement) gives false while (Script,
                // Basics) gives true.
                switch (api)
                {
                    case LicenseApi.None:
                        return false;
                    case LicenseApi.Rest:
                        return _restLicenses.Contains(option);
                    case LicenseApi.Script:
                        return _scriptingLicenses.Contains(option);
                    default:
                        // Reached by numbers outside LicenseApi, such as those cast in the
                        // overload below.
                        throw new ArgumentOutOfRangeException(nameof(api), api, null);
                }
            }
        }

        /// <summary>
        /// The web API's names stand for values of <see cref="LicenseApi"/> and
        /// <see cref="LicenseOptions"/>, so the same sets decide.
        /// </summary>
        public bool HasLicense(Torverex.License.Contracts.Internal.LicenseApi api, Torverex.License.Contracts.Internal.LicenseOptions option)
        {
            // The cast keeps the number, so a web API value with no LicenseApi member hits the
            // default branch and throws.
            return HasLicense((LicenseApi)api, (LicenseOptions)option);
        }

        private void UpdateLicenses(LicenseLevel level)
        {
            // Clear and refill happen under the lock, so HasLicense sees either the old or the
            // fully rebuilt sets.
            lock (_lockObject)
            {
                _restLicenses.Clear();

                // Level checks use LicenseLevel's numeric order; below Test the REST set stays
                // empty and every REST check fails.
                if (level >= LicenseLevel.Test)
                {
                    _restLicenses.Add(LicenseOptions.Basics);
                    _restLicenses.Add(LicenseOptions.SequenceControl);
                    _restLicenses.Add(LicenseOptions.DeviceManagement);
                    _restLicenses.Add(LicenseOptions.Rdm);
                    _restLicenses.Add(LicenseOptions.Dmx);
                }

                if (level >= LicenseLevel.Basic)
                {
                    _restLicenses.Add(LicenseOptions.ContentManagement);
                }

              
                // Unlike REST, scripting gets the five base options at every level.
                _scriptingLicenses.Clear();

                _scriptingLicenses.Add(LicenseOptions.Basics);
                _scriptingLicenses.Add(LicenseOptions.SequenceControl);
                _scriptingLicenses.Add(LicenseOptions.DeviceManagement);
                _scriptingLicenses.Add(LicenseOptions.Rdm);
                _scriptingLicenses.Add(LicenseOptions.Dmx);

                if (level >= LicenseLevel.Basic)
                {
                    _scriptingLicenses.Add(LicenseOptions.ContentManagement);
                }

                // DevelopersOnly is granted to scripting only, never to REST.
                if (level >= LicenseLevel.Developer)
                {
                    _scriptingLicenses.Add(LicenseOptions.DevelopersOnly);
                }
            }
        }
        #region Event handler

        private void HandleCurrentLicenseLevelChanged(object sender, Torverex.Base.Utils.ValueChangedEventArgs<LicenseLevel> e)
        {
            // Runs on the thread raising the event; the lock inside UpdateLicenses serialises it
            // against HasLicense.
            _lastLicenseLevel = e.NewValue;
            UpdateLicenses(_lastLicenseLevel);
        }
        #endregion
    }
}
