/*
 * Exposes DALI lines and device configuration assignment through an optional external manager, set
 * through the untyped DaliManager property. Each lookup copies the external line's id and display
 * name into a new DaliLine. With no manager set, lookups return null, LinesGetAllLines returns an
 * empty array and LinesCount returns zero.
 */
using Torverex.Contracts.Dali;
using Torverex.Contracts.Providers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SympholightCore.DaliSL
{
    internal class DaliAccessProvider : IDaliAccessProvider
    {
        private SympholightCore.DaliSL.IExternalDaliManager _externalDaliManager;

        public DaliAccessProvider()
        {
            DaliManager = null;
        }

        public object DaliManager
        {
            get { return _externalDaliManager; }
            // The cast throws InvalidCastException for any non-null object that is not an
            // IExternalDaliManager, while null passes and turns every lookup into its empty
            // result.
            set { _externalDaliManager = (SympholightCore.DaliSL.IExternalDaliManager)value; }
        }

        public int LinesCount
        {
            get { return GetLinesCount(); }
        }

        public ILine LinesGetById(Guid id)
        {
            if (HasExternalDaliManager())
            {
                SympholightCore.DaliSL.ExternalDaliLine line = _externalDaliManager.GetDaliLine(id);
                if (line != null)
                {
                    // A new DaliLine is built on every call, so two lookups of the same id give
                    // distinct objects holding the same data.
                    return new DaliLine(line.LineId, line.DisplayName);
                }
            }
            return null;
        }

        public ILine LinesGetByIdentifier(string identifier)
        {
            if (HasExternalDaliManager())
            {
                SympholightCore.DaliSL.ExternalDaliLine line = _externalDaliManager.GetDaliLine(identifier);
                if (line != null)
                {
                    return new DaliLine(line.LineId, line.DisplayName);
                }
            }
            return null;
        }

        public ILine[] LinesGetAllLines()
        {
            if (HasExternalDaliManager())
            {
                List<ILine> ret = new List<ILine>();
                SympholightCore.DaliSL.ExternalDaliLine[] allLines = _externalDaliManager.GetDaliLines();
                foreach (SympholightCore.DaliSL.ExternalDaliLine line in allLines)
                {
                    ret.Add(new DaliLine(line.LineId, line.DisplayName));
                }
                return ret.ToArray();
            }

            return new ILine[0];
        }

        public IDaliInputConfiguration ConfigurationsCreateInputConfiguration(InputInstanceTypes[] instances)
        {
            // Only 1 to 31 instances are accepted: an empty array or one with 32 entries yields
            // null.
            if (instances.Length == 0 || instances.Length >= 32)
            {
                return null;
            }

            return new SympholightCore.DaliSL.DaliInputConfiguration(instances);
        }

        public bool ConfigurationsAssignConfiguration(Guid lineId, byte shortAddress, IDaliDeviceConfiguration configuration)
        {
            if (lineId == Guid.Empty || configuration is null)
                return false;

            // Short addresses run from 0 to 63, so 64 and above are rejected.
            if (shortAddress >= 64)
                return false;

            // With no manager set, this step is skipped and the call returns true once the
            // argument checks pass.
            if (HasExternalDaliManager() && false == _externalDaliManager.AssignLineDeviceConfiguration(lineId, shortAddress, configuration))
                return false; // the requested shortaddress and line did not exist. 

            return true;
        }

        private bool HasExternalDaliManager()
        {
            return _externalDaliManager != null;
        }

        private int GetLinesCount()
        {
            if (!HasExternalDaliManager())
            {
                return 0;
            }
            return _externalDaliManager.GetDaliLinesCount();
        }
    }
}
