using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.TimelineLayoutModel
{
    [Serializable()]
    public sealed class PersistentTimelineLayoutModel : PersistentModel
    {
        public override string ModelDescription => "Timeline Layout Model";

        /// <summary>
        /// Each entry is written as a "Layout" element. Changing that name breaks reading existing
        /// files.
        /// </summary>
        [XmlArray, XmlArrayItem("Layout")]
        public List<PersistentTimelineLayoutItem> Layouts;
    }
}
