namespace A
{
    using Torverex.Content.Model;

    internal interface DUJ
    {

        ContentObjectType EffectType { get; }

        /// <summary>
        /// The values and flags arrays are passed together for one content object.
        /// </summary>
        void E(DesignTimeContentObject contentObject, int[] values, bool[] flags);

        bool M(DesignTimeContentObject contentObject, int index);
    }
}
