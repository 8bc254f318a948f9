/*
 * Base for the real-DALI commands: holds the external DALI manager they call, and rejects null at
 * construction with ArgumentNullException.
 */
using System;
using SympholightCore.DaliSL;

// ReSharper disable once CheckNamespace

namespace Sympholight.Dali.ViewModel
{
    public class RealDaliCommand
    {
        protected readonly ExternalDaliManager _extDaliManger;

        public RealDaliCommand(ExternalDaliManager extDaliManger)
        {
            if (extDaliManger == null)
            {
                throw new ArgumentNullException("extDaliManger");
            }

            _extDaliManger = extDaliManger;
        }
    }
}
