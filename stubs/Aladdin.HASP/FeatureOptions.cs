// Stand-in for the Aladdin HASP library: options of a feature login.
using System;

namespace Aladdin.HASP
{
    [Flags]
    public enum FeatureOptions
    {
        Default = 0,
        NotRemote = 1,
        IgnoreTS = 2
    }
}
