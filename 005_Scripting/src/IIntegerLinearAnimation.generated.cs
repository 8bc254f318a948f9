/*
 * Extends ILinearAnimation with a settable KeyFrames collection that pairs long keys with int
 * values.
 */
using System.Collections.Generic;


namespace Scripting
{
    public  interface IIntegerLinearAnimation : Scripting.ILinearAnimation
    {
        Torverex.Content.Model.CollectionPropertyValue<KeyValuePair<long, int>> KeyFrames { get; set; }
    }
}
