/*
 * The two kinds of selection: multi-select or area selection.
 */
using System.Diagnostics.CodeAnalysis;

namespace Sympholight.Wave3D.Tools
{
    public enum SelectionType
    {
        Multi,

        Area
    }
}
