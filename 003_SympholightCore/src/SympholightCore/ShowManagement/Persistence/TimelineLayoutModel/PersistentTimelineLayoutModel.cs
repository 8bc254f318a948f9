using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.TimelineLayoutModel
{
    [Serializable()]
    public sealed class PersistentTimelineLayoutModel : PersistentModel
    {
        /// <summary>
        /// The format of the timeline layouts written now; the layout reader takes this one only.
        /// </summary>
        public new const int Version = 1608;

        public override string ModelDescription => "Timeline Layout Model";

        /// <summary>
        /// Each entry is written as a "Layout" element. Changing that name breaks reading existing
        /// files.
        /// </summary>
        [XmlArray, XmlArrayItem("Layout")]
        public List<PersistentTimelineLayoutItem> Layouts;
    }
}
