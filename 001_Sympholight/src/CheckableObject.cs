/*
 * Wraps any non-null data object with a checked flag and a reference to the collection it belongs
 * to. Any single item can then report a comma-separated list of every checked item in that
 * collection through CheckedItems.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Sympholight
{
    public class CheckableObject
    {
        #region Fields

        private readonly IEnumerable<CheckableObject> parentCollection;
        private readonly object objectData; 

        private bool isChecked;

        #endregion

        #region Construktor

        public CheckableObject(object objectData, IEnumerable<CheckableObject> parentCollection, bool isChecked = false)
        {
            if (objectData == null)
                throw new ArgumentNullException("objectData");

            if (parentCollection == null)
                throw new ArgumentNullException("parentCollection");

            IsChecked = isChecked;

            this.objectData = objectData;
            this.parentCollection = parentCollection;
        }

        #endregion

        #region Properties

        public bool IsChecked
        {
            get { return isChecked; }
            set
            {
                isChecked = value;
            }
        }

        public object ObjectData
        {
            get { return objectData; }
        }

        #endregion

        #region Statthalter


        public string CheckedItems
        {
            get
            {
                StringBuilder checkedItems = new StringBuilder();
                // The walk covers the whole parent collection, including this item itself. It is
                // computed fresh on each read, so it always reflects the current flags.
                foreach (CheckableObject objectData in this.parentCollection)
                {
                    if (objectData.IsChecked)
                    {
                        checkedItems.AppendFormat("{0}, ", objectData.ObjectData);
                    } 
                }                   
                // Example: if "A" and "B" are checked, the builder holds "A, B, ", Trim gives "A,
                // B," and TrimEnd gives "A, B". If nothing is checked, the result is an empty
                // string.
                return checkedItems.ToString().Trim().TrimEnd(',');                
            }

        }

        #endregion


    }
}
