/*
 * Holds the serializable settings of a color picker control on top of its inherited rectangle
 * data: a default color, a background gradient, a shape, three plain string members, and a pair of
 * strings linking it to an action object. SetMapToRgb writes that pair and IsMappedToContentObject
 * reads it, so the picker counts as mapped only after a call with an object whose Spec is set.
 */
using System;
using System.Runtime.Serialization;
using Torverex.Base.Data.Arrangement;
using Torverex.Scripting.Compatibility;
using Torverex.Content.ActionPad.Controls.ContentModel;

namespace Torverex.Content.ActionPad.Controls.Data
{
    [DataContract]
    public class ApColorPickerData : ApRectData
    {
        ApColor defaultColor;
        /// <summary>
        /// Fills Background and Default so a newly built picker starts with both.
        /// DataContractSerializer skips constructors, so a loaded instance can lack them, which is
        /// why the Set methods check for null again.
        /// </summary>
        public ApColorPickerData()
        {
            this.Background = new ApGradient();
            this.Default = new ApColor();
        }

        /// <summary>
        /// デフォルトカラー
        /// </summary>
        [DataMember]
        public ApColor Default
        {
            get { return defaultColor; }
            set { defaultColor = value; }
        }

        string actionGuidRgb;
        /// <summary>
        /// RGBアクションの GUID
        /// </summary>
        [DataMember]
        public string ActionGuidRgb
        {
            get { return actionGuidRgb; }
            set { actionGuidRgb = value; }
        }

        string actionKeyRgb;
        /// <summary>
        /// RGBアクションの Key
        /// </summary>
        [DataMember]
        public string ActionKeyRgb
        {
            get { return actionKeyRgb; }
            set { actionKeyRgb = value; }
        }

        string colorRequest;
        [DataMember]
        public string ColorRequest
        {
            get { return colorRequest; }
            set { colorRequest = value; }
        }

        string hsvColor;
        /// <summary>
        /// The picked color as HSV text, as the ActionPad page sends it.
        /// </summary>
        [DataMember]
        public string HsvColor
        {
            get { return hsvColor; }
            set { hsvColor = value; }
        }

        string hsvRequest;
        [DataMember]
        public string HsvRequest
        {
            get { return hsvRequest; }
            set { hsvRequest = value; }
        }

        /// <summary>
        /// Whether the picker is mapped to a content object (both link fields are set).
        /// </summary>
        public bool IsMappedToContentObject()
        {
            // True only when both strings are non-empty. SetMapToRgb sets both or neither, so
            // after a call with a null object or a null Spec this returns false.
            return !String.IsNullOrEmpty(ActionGuidRgb) && !String.IsNullOrEmpty(ActionKeyRgb);
        }

        ApColorPickerShapeMode shapeMode;
        /// <summary>
        /// シェイプ
        /// </summary>
        public ApColorPickerShapeMode ShapeMode
        {
            get { return shapeMode; }
            set { shapeMode = value; }
        }
        /// <summary>
        /// Serialized in place of ShapeMode. The getter writes the enum member name, or null for an
        /// undefined value. The setter parses case-insensitively, so a stored name in any letter
        /// case restores ShapeMode, while an unknown or null name throws.
        /// </summary>
        [DataMember]
        string Shape
        {
            get { return Enum.GetName(typeof(ApColorPickerShapeMode), ShapeMode); }
            set { ShapeMode = (ApColorPickerShapeMode)Enum.Parse(typeof(ApColorPickerShapeMode), (string)value, true); }
        }

        ApGradient background;
        /// <summary>
        /// 背景
        /// </summary>
        [DataMember]
        public ApGradient Background
        {
            get { return background; }
            set { background = value; }
        }


        /// <summary>
        /// RGBアクションの情報保存
        /// </summary>
        public void SetMapToRgb(ApActionObject actionObject)
        {
            // Both strings are cleared first, so a null object or a missing Spec unmaps the picker
            // instead of keeping an earlier link.
            this.ActionGuidRgb = "";
            this.ActionKeyRgb = "";
            if (actionObject?.Spec != null)
            {
                this.ActionGuidRgb = actionObject.Spec.ID.ToString();
                // For a spec type named T and ID text G, the key becomes T("G"); with the quotes
                // and the trailing semicolon.
                this.ActionKeyRgb = actionObject.Spec.Type.Name + "(\"" + this.ActionGuidRgb + "\");";
            }
        }


        /// <summary>
        /// 背景の設定
        /// </summary>
        /// <param name="gradient">背景のプロフォト Gradient</param>
        public void SetBackground(ProPhotoGradient gradient)
        {
            // Background can be null after loading or after an explicit set, so it is recreated
            // before the gradient is assigned.
            if (this.Background == null)
            {
                this.Background = new ApGradient();
            }
            this.Background.Gradient = gradient;
        }

        /// <summary>
        /// 対象カラーの設定
        /// </summary>
        /// <param name="color">対象のプロフォト Color</param>
        public void SetDefault(ProPhotoColor color)
        {
            if (this.Default == null)
            {
                this.Default = new ApColor();
            }
            this.Default.Color = color;
        }

    }
}
