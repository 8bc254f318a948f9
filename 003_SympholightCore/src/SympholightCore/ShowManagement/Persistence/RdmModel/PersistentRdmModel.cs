/*
 * Stores the settings of all RDM devices as a list of Device elements, each carrying its parameter
 * priorities, under the fixed model key RdmModel.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SympholightCore.ShowManagement.Persistence.RdmModel
{
    /// <summary>
    /// A persistent representation of the RDM device settings.
    /// </summary>
    [Serializable]
    public sealed class PersistentRdmModel : PersistentModel
    {

        /// <summary>
        /// All the devices with their particular parameter settings.
        /// </summary>
        [XmlArrayItem("Device")]
        [XmlArray]
        public List<PersistentRdmDeviceElement> Devices;


        /// <summary>
        /// A fixed text that identifies this model kind; it is the same for every instance.
        /// </summary>
        public override string ModelDescription
        {
            get
            {
                return "RdmModel";
            }
        }
    }
}
