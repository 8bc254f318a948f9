/*
 * A filter choice for RDM entries by status: active or inactive.
 */
using System;

namespace Sympholight.Rdm.Enum
{
    public enum RdmFilterActiveStatusType
    {
        Active,

        Inactive,
    }
}
