/*
 * Declares a content-model schema: seven typed property descriptors, a content class that bundles
 * them, and an object type built from that class. Each descriptor takes its two strings from
 * A.MF.IQ lookups and its access mode, and for bool and time properties a default, from A.OF.IQ
 * lookups. Each property is tagged with ContentObjectPropertyPublishedAttribute as it enters the
 * class. The type reuses the class's display name and identifier.
 */
using Torverex.Content.Model;
using Torverex.Content.Model.Attributes;

namespace Sympholight.MasterSlave.ContentModel
{
    public static class MasterSlaveState
    {
        /// <summary>
        /// The integer from A.OF.IQ is cast to ContentObjectPropertyAccess, and the second lookup
        /// becomes the bool default by comparing it with zero, so any nonzero value yields true.
        /// </summary>
        public static readonly BoolPropertyDescriptor PropertyIsMaster = new BoolPropertyDescriptor(A.MF.IQ(244308), A.MF.IQ(244325)
        , (ContentObjectPropertyAccess)A.OF.IQ(77839), A.OF.IQ(77843) != 0
        , null, null
        );

        public static readonly StringPropertyDescriptor PropertyMasterIpAddress = new StringPropertyDescriptor(A.MF.IQ(244344), A.MF.IQ(244375)
        , (ContentObjectPropertyAccess)A.OF.IQ(77847), null, null, null
        );

        public static readonly StringPropertyDescriptor PropertySlaveIpAddress = new StringPropertyDescriptor(A.MF.IQ(244410), A.MF.IQ(244439)
        , (ContentObjectPropertyAccess)A.OF.IQ(77851), null, null, null
        );

        public static readonly TimePropertyDescriptor PropertyStartupTime = new TimePropertyDescriptor(A.MF.IQ(244472), A.MF.IQ(244495)
        , (ContentObjectPropertyAccess)A.OF.IQ(77855), A.OF.IQ(77859)
        , null, null
        );

        public static readonly TimePropertyDescriptor PropertySystemOffset = new TimePropertyDescriptor(A.MF.IQ(244520), A.MF.IQ(244520)
        , (ContentObjectPropertyAccess)A.OF.IQ(77863), A.OF.IQ(77867)
        , null, null
        );

        public static readonly BoolPropertyDescriptor PropertyIsMasterOnline = new BoolPropertyDescriptor(A.MF.IQ(244545), A.MF.IQ(244574)
        , (ContentObjectPropertyAccess)A.OF.IQ(77871), A.OF.IQ(77875) != 0
        , null, null
        );

        public static readonly BoolPropertyDescriptor PropertyIsSlaveOnline = new BoolPropertyDescriptor(A.MF.IQ(244609), A.MF.IQ(244636)
        , (ContentObjectPropertyAccess)A.OF.IQ(77879), A.OF.IQ(77883) != 0
        , null, null
        );

        /// <summary>
        /// Static fields initialize in textual order, so the descriptors must stay declared above
        /// Class; if they were moved below it, they would still be null here and the AddAttributes
        /// calls would throw.
        /// </summary>
        public static readonly ContentClass Class = new ContentClass(A.MF.IQ(244669), A.MF.IQ(244706)
        , A.MF.IQ(244739)
        , new ContentObjectPropertyDescriptor[]
        {
          PropertyIsMaster.AddAttributes(new ContentObjectPropertyAttribute[] { new ContentObjectPropertyPublishedAttribute() })
        , PropertyMasterIpAddress.AddAttributes(new ContentObjectPropertyAttribute[] { new ContentObjectPropertyPublishedAttribute() })
        , PropertySlaveIpAddress.AddAttributes(new ContentObjectPropertyAttribute[] { new ContentObjectPropertyPublishedAttribute() })
        , PropertyStartupTime.AddAttributes(new ContentObjectPropertyAttribute[] { new ContentObjectPropertyPublishedAttribute() })
        , PropertySystemOffset.AddAttributes(new ContentObjectPropertyAttribute[] { new ContentObjectPropertyPublishedAttribute() }) 
        , PropertyIsMasterOnline.AddAttributes(new ContentObjectPropertyAttribute[] { new ContentObjectPropertyPublishedAttribute() })
        , PropertyIsSlaveOnline.AddAttributes(new ContentObjectPropertyAttribute[] { new ContentObjectPropertyPublishedAttribute() })
        }
        , null
        );

        /// <summary>
        /// This must follow Class for the same ordering reason, since it reads the display name and
        /// identifier from the finished class.
        /// </summary>
        public static readonly ContentObjectType Type = new ContentObjectType(Class.DisplayName, Class.Identifier, Class);
    }
}
