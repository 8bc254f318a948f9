/*
 * Orders effect views by name, comparing the raw characters ordinally, so case matters.
 */
using System.Collections.Generic;
namespace Sympholight.EffectTemplateLibrary.ViewModel
{
    internal sealed class EffectViewNameComparer : IComparer<EffectViewBase>
    {
        public int Compare(EffectViewBase x, EffectViewBase y)
        {
            return string.CompareOrdinal(x.Name, y.Name);
        }
    }
}
