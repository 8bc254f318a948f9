/*
 * Combines IStepAnimation and IVectorAnimation, adding settable KeyFrames that pair long keys with
 * double values alongside the inherited Dimensions.
 */
using System.Collections.Generic;


namespace Scripting
{
    public  interface IVectorStepAnimation : Scripting.IStepAnimation, Scripting.IVectorAnimation
    {
        Torverex.Content.Model.CollectionPropertyValue<KeyValuePair<long, double>> KeyFrames { get; set; }
    }
}
