/*
 * Represents a device as a Guid plus a mutable name, compared, hashed and equated by the Guid
 * alone, with a "guid:name" text form that the string constructor parses back.
 */
using System;

using Torverex.Base.Utils;

namespace SympholightCore.Workflow.Blocks.Dali.Model
{
    public class DaliDevice : IComparable, ISerializableData
    {
        /// <summary>
        /// Shared instance with Guid.Empty and an empty name; by the ID-only equality it equals any
        /// device whose ID is Guid.Empty.
        /// </summary>
        public static readonly DaliDevice Empty = new DaliDevice();
        private readonly Guid _id;

        private string _name;

        private DaliDevice()
        {
            _id = Guid.Empty;
            Name = string.Empty;
        }

        public DaliDevice(string serializedData)
        {
            // Needs exactly one ':'. A name such as "a:b" splits into three parts and throws, so
            // such a device does not round-trip through Serialize, and Guid.Parse throws
            // FormatException on a malformed first part.
            string[] componentData = serializedData.Split(':');
            if (componentData.Length != 2)
            {
                throw new ArgumentException("serializedData not in correct format - [Guid]:[Device Id]");
            }
            _id = Guid.Parse(componentData[0]);
            Name = componentData[1];    
        }

        public DaliDevice(Guid id, string name)
        {
            _id = id;
            Name = name;
        }

        public Guid ID
        {
            get { return _id; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        #region IComparable Members

        /// <summary>
        /// Null and non-device objects return -1, so they never count as equal; Name takes no part
        /// in the comparison.
        /// </summary>
        public int CompareTo(object obj)
        {
            DaliDevice dd = obj as DaliDevice;
            if (dd == null)
                return -1;

            return (ID.CompareTo(dd.ID));
        }

        #endregion

        public override bool Equals(object obj)
        {
            return (CompareTo(obj) == 0);
        }

        /// <summary>
        /// Uses only ID, consistent with Equals, so renaming a device leaves its hash unchanged.
        /// </summary>
        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }

        public override string ToString()
        {
            return Name;
        }
        #region ISerializableData Members

        public string Serialize()
        {
            // Guid's default ToString produces the hyphenated form that Guid.Parse accepts in the
            // string constructor.
            return ID + ":" + Name;
        }

        #endregion
    }
}
