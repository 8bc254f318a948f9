/*
 * A filter choice for RDM entries: show the patched ones or the unpatched ones.
 */
using System;

namespace Sympholight.Rdm.Enum
{
    public enum RdmFilterPatchStatusType
    {
        ShowPatched,

        ShowUnpatched,
    }
}
