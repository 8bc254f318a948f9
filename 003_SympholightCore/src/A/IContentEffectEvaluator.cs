/*
 * Contract for an evaluator bound to one content-object effect type that evaluates objects into
 * value and flag arrays.
 */
namespace A
{
    using Torverex.Content.Model;

    internal interface IContentEffectEvaluator
    {

        ContentObjectType EffectType { get; }

        void Evaluate(DesignTimeContentObject contentObject, int[] values, bool[] flags);

        bool IsActive(DesignTimeContentObject contentObject, int index);
    }
}
