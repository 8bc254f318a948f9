/*
 * Extends ILinearAnimation with a settable KeyFrames collection that pairs long keys with long
 * values.
 */
using System.Collections.Generic;


namespace Scripting
{
    public  interface ILongLinearAnimation : Scripting.ILinearAnimation
    {
        Torverex.Content.Model.CollectionPropertyValue<KeyValuePair<long, long>> KeyFrames { get; set; }
    }
}
