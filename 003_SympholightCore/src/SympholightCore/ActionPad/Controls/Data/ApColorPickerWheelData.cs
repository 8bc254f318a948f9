/*
 * Extends colour picker data with a ring width, a preview flag and a border colour for the wheel
 * picker.
 */
using System.Runtime.Serialization;
using Torverex.Scripting.Compatibility;


namespace Torverex.Content.ActionPad.Controls.Data
{
    [DataContract]
    public class ApColorPickerWheelData : ApColorPickerData
    {
        public ApColorPickerWheelData()
        {
            Border = new ApColor();
        }

        [DataMember]
        public ApColor Border
        {
            get; set;
        }

        [DataMember]
        public int RingWidth
        {
            get; set;
        }

        [DataMember]
        public bool ShowPreview
        {
            get; set;
        }


        /// <summary>
        /// Recreates Border when it is missing, as it can be after DataContractSerializer builds
        /// the object without running the constructor, and then sets its colour.
        /// </summary>
        public void SetBorder(ProPhotoColor crColor)
        {
            if (Border == null)
                Border = new ApColor();
            Border.Color = crColor;
        }
    }
}
