/*
 * Extends ILinearAnimation with a settable KeyFrames collection that pairs long keys with float
 * values.
 */
using System.Collections.Generic;


namespace Scripting
{
    public  interface ISingleLinearAnimation : Scripting.ILinearAnimation
    {
        Torverex.Content.Model.CollectionPropertyValue<KeyValuePair<long, float>> KeyFrames { get; set; }
    }
}
