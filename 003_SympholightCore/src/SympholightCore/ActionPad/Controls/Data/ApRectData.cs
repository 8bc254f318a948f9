/*
 * Holds the position, size, stacking order and visibility shared by the rectangular control data
 * classes. Left, Top, Width and Height are private serialized integers, reachable only through the
 * two Size2D properties, which pair them up and convert them on the way in.
 */
using System;
using System.Runtime.Serialization;
using Torverex.Base.Data.Arrangement;
using Torverex.Scripting.Compatibility;


namespace Torverex.Content.ActionPad.Controls.Data
{
    [DataContract]
    public class ApRectData : ApBaseData
    {
        public ApRectData()
        {
        }


        public Size2D LeftTopPosition
        {
            get { return new Size2D(Left, Top); }
            set
            {
                // Width maps to Left and Height maps to Top. Convert.ToInt32 rounds fractions to
                // the nearest integer with halves going to even, so 10.5 gives 10 and 11.5 gives
                // 12. It throws OverflowException beyond the int range.
                Left = Convert.ToInt32(value.Width);
                Top = Convert.ToInt32(value.Height);
            }
        }
        public Size2D WidthHeightSize
        {
            // Both getters build a new Size2D on each call, so changing the returned value does
            // not move or resize the control.
            get { return new Size2D(Width, Height); }
            set
            {
                Width = Convert.ToInt32(value.Width);
                Height = Convert.ToInt32(value.Height);
            }
        }

        int zIndex;
        /// <summary>
        /// Z インデックス
        /// </summary>
        [DataMember]
        public int ZIndex
        {
            get { return zIndex; }
            set { zIndex = value; }
        }

        int left;
        /// <summary>
        /// 左位置
        /// </summary>
        [DataMember]
        int Left
        {
            get { return left; }
            set { left = value; }
        }

        int top;
        /// <summary>
        /// 上位置
        /// </summary>
        [DataMember]
        int Top
        {
            get { return top; }
            set { top = value; }
        }

        int width;
        /// <summary>
        /// 幅
        /// </summary>
        [DataMember]
        int Width
        {
            get { return width; }
            set { width = value; }
        }

        int height;
        /// <summary>
        /// 高さ
        /// </summary>
        [DataMember]
        int Height
        {
            get { return height; }
            set { height = value; }
        }

        bool isVisible;
        /// <summary>
        /// 表示フラグ
        /// </summary>
        [DataMember]
        public bool IsVisible
        {
            get { return isVisible; }
            set { isVisible = value; }
        }
    }
}
