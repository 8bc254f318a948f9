using Torverex.Content.Model;

namespace SympholightCore.Internal
{
    /// <summary>
    /// Maps the fixtures of a layout group onto the elements of a scene effect of one type.
    /// </summary>
    internal interface ISceneEffectAdapter
    {
        ContentObjectType EffectType { get; }

        /// <summary>
        /// Rebuilds the elements of the effect: element i takes the former element
        /// elementIndices[i], or the active or inactive value where there is none.
        /// </summary>
        void RemapElements(DesignTimeContentObject contentObject, int[] elementIndices, bool[] useActiveValue);

        bool HasElementCount(DesignTimeContentObject contentObject, int count);
    }
}
