namespace Torverex.Content.Model.IntensityEffects.Effects
{
    /// <summary>
    /// The function of an intensity function effect. The members are the renderer's (not rebuilt here).
    /// </summary>
    public enum MathEffectFunctionKind
    {
    }
}
