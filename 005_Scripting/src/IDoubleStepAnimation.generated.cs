/*
 * Extends IStepAnimation with a settable KeyFrames collection that pairs long keys with double
 * values.
 */
using System.Collections.Generic;


namespace Scripting
{
    public  interface IDoubleStepAnimation : Scripting.IStepAnimation
    {
        Torverex.Content.Model.CollectionPropertyValue<KeyValuePair<long, double>> KeyFrames { get; set; }
    }
}
