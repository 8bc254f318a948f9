/*
 * Holds the serializable description of a button: texts, font, colours, per-state background
 * media, state binding and request strings. Enum-typed settings are not data members themselves.
 * Each is serialized through a private string property that writes the enum name and parses it
 * back ignoring case. Text padding likewise travels as the ApThickness Padding member, which the
 * TextPadding setter keeps in step and which is turned back into the Thickness2D field after
 * deserialization. The Set methods wrap media items, colours and state objects into the stored
 * form.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Torverex.Base.Data.Arrangement;
using Torverex.Scripting.Compatibility;
using Torverex.Content.MediaLibrary;
using Torverex.Content.ActionPad.Controls.ContentModel;


namespace Torverex.Content.ActionPad.Controls.Data
{
    [DataContract]
    public class ApButtonData : ApRectData
    {

        #region Properties
        /// <summary>
        /// Backing field for TextPadding; it is not serialized, so OnDeserialized must rebuild it
        /// from Padding.
        /// </summary>
        private Thickness2D _textPadding;
        
        [DataMember]
        public string Text
        {
            get; set;
        }

        [DataMember]
        public string HoverText
        {
            get; set;
        }

        [DataMember]
        public string ActiveText
        {
            get; set;
        }

        [DataMember]
        public string FontFamily
        {
            get; set;
        }

        /// <summary>
        /// Not a data member; its value is serialized through the private TextHAlign string
        /// property further down, and every enum-typed property in this class is paired the same
        /// way.
        /// </summary>
        public ApHorizontalAlignmentMode TextHAlignMode
        {
            get; set;
        }

        public ApVerticalAlignmentMode TextVAlignMode
        {
            get; set;
        }

        [DataMember]
        public bool BoldText
        {
            get; set;
        }

        [DataMember]
        public bool Italic
        {
            get; set;
        }

        [DataMember]
        public ApColor Border
        {
            get; set;
        }

        [DataMember]
        public ApGradientGroup Background
        {
            get; set;
        }

        [DataMember]
        public ApColorGroup TextColor
        {
            get; set;
        }

        [DataMember]
        public bool IsEnabled
        {
            get; set;
        }

        [DataMember]
        public bool IsPressed
        {
            get; set;
        }
        
        /// <summary>
        /// Each of the three background states (inactive, active, hover) has its own media and its
        /// own style and alignment settings; the media is set through the matching
        /// Set...BackgroundImage method below.
        /// </summary>
        [DataMember]
        public ApMedia InactiveBackgroundMedia
        {
            get; set;
        }

        public ApArrangementMode InactiveBackgroundImageStyleMode
        {
            get; set;
        }

        public ApHorizontalAlignmentMode InactiveBackgroundImageHAlignMode
        {
            get; set;
        }

        public ApVerticalAlignmentMode InactiveBackgroundImageVAlignMode
        {
            get; set;
        }

        [DataMember]
        public ApMedia ActiveBackgroundMedia
        {
            get; set;
        }

        public ApArrangementMode ActiveBackgroundImageStyleMode
        {
            get; set;
        }

        public ApHorizontalAlignmentMode ActiveBackgroundImageHAlignMode
        {
            get; set;
        }

        public ApVerticalAlignmentMode ActiveBackgroundImageVAlignMode
        {
            get; set;
        }

        [DataMember]
        public ApMedia HoverBackgroundMedia
        {
            get; set;
        }

        public ApArrangementMode HoverBackgroundImageStyleMode
        {
            get; set;
        }

        public ApHorizontalAlignmentMode HoverBackgroundImageHAlignMode
        {
            get; set;
        }

        public ApVerticalAlignmentMode HoverBackgroundImageVAlignMode
        {
            get; set;
        }

        public ApShapeMode ShapeMode
        {
            get; set;
        }
        
        /// <summary>
        /// Setting a different value copies each edge into Padding so the serialized form matches,
        /// while setting an equal value changes nothing. Reading returns the field only, so a
        /// change made directly to Padding is not seen here until deserialization rebuilds the
        /// field.
        /// </summary>
        public Thickness2D TextPadding
        {
            get { return _textPadding; }
            set { 
                if(_textPadding != value)
                {
                    _textPadding = value;
                    // Edges are copied one by one into the existing Padding object rather than
                    // replacing it, so Padding must already exist; the constructor creates it.
                    Padding.Left = _textPadding.Left;
                    Padding.Top = _textPadding.Top;
                    Padding.Right = _textPadding.Right;
                    Padding.Bottom = _textPadding.Bottom;
                }
            }
        }
        /// <summary>
        /// This is the serialized form of TextPadding. After deserialization _textPadding is
        /// rebuilt from it, because DataContractSerializer does not run the constructor.
        /// </summary>
        [DataMember]
        private ApThickness Padding
        {
            get; set;
        }

        /// <summary>
        /// Runs after DataContractSerializer has filled the data members; without it TextPadding
        /// would read as the field's default after a round trip even though Padding holds the
        /// stored edges. When Padding is absent the field keeps its default.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // A new Thickness2D is built from the four edges, so later changes to Padding do not
            // reach TextPadding.
            if (Padding != null)
                _textPadding = new Thickness2D { Left = Padding.Left, Top = Padding.Top, Right = Padding.Right, Bottom = Padding.Bottom };
        }

        [DataMember]
        public bool IsEllipsis
        {
            get; set;
        }

        public ApLineFormatMode TextLineFormatMode
        {
            get; set;
        }

        public ApPreviewMode PreviewMode
        {
            get; set;
        }

        [DataMember]
        public string ToolTip
        {
            get; set;
        }

        /// <summary>
        /// The five State fields are written together by SetState, which sets them as one group.
        /// </summary>
        [DataMember]
        public string StateTarget
        {
            get; set;
        }

        [DataMember]
        public string StateOp
        {
            get; set;
        }

        [DataMember]
        public string StateVal
        {
            get; set;
        }

        [DataMember]
        public string StateInfo
        {
            get; set;
        }

        [DataMember]
        public string StateValType
        {
            get; set;
        }
        
        [DataMember]
        public string PressOrReleaseRequest
        {
            get; set;
        }

        [DataMember]
        public string GotoSpecialPageRequest
        {
            get; set;
        }

        [DataMember]
        public string GotoPageRequest
        {
            get; set;
        }

        [DataMember]
        public int FontSize
        {
            get; set;
        }
        #endregion

        /// <summary>
        /// Gives a new button non-null padding, colour and background objects so that TextPadding
        /// and SetBorder can write into them; none of these assignments run when
        /// DataContractSerializer creates the instance.
        /// </summary>
        public ApButtonData()
        {
            _textPadding = new Thickness2D();                
            Padding = new ApThickness();
            TextColor = new ApColorGroup();
            Border = new ApColor();
            Background = new ApGradientGroup();
        }

        /// <summary>
        /// Serialized form of TextHAlignMode: the getter writes the enum member's name, and the
        /// setter parses it back ignoring letter case, so a name stored in any casing maps to the
        /// same member. Enum.GetName yields null for a value with no named member, and Enum.Parse
        /// throws for a null or unknown name, so such a payload fails to deserialize.
        /// </summary>
        [DataMember]
        private string TextHAlign
        {
            get { return System.Enum.GetName(typeof(ApHorizontalAlignmentMode), TextHAlignMode); }
            set { TextHAlignMode = (ApHorizontalAlignmentMode)System.Enum.Parse(typeof(ApHorizontalAlignmentMode), value, true); }
        }
        [DataMember]
        private string TextVAlign
        {
            get { return System.Enum.GetName(typeof(ApVerticalAlignmentMode), TextVAlignMode); }
            set { TextVAlignMode = (ApVerticalAlignmentMode)System.Enum.Parse(typeof(ApVerticalAlignmentMode), value, true); }
        }


        /// <summary>
        /// Same pattern for the inactive background image; the Active and Hover groups below repeat
        /// it for their own mode properties.
        /// </summary>
        [DataMember]
        private string InactiveBackgroundImageStyle
        {
            get { return System.Enum.GetName(typeof(ApArrangementMode), InactiveBackgroundImageStyleMode); }
            set { InactiveBackgroundImageStyleMode = (ApArrangementMode)System.Enum.Parse(typeof(ApArrangementMode), value, true); }
        }

        [DataMember]
        private string InactiveBackgroundImageHAlign
        {
            get { return System.Enum.GetName(typeof(ApHorizontalAlignmentMode), InactiveBackgroundImageHAlignMode); }
            set { InactiveBackgroundImageHAlignMode = (ApHorizontalAlignmentMode)System.Enum.Parse(typeof(ApHorizontalAlignmentMode), value, true); }
        }

        [DataMember]
        private string InactiveBackgroundImageVAlign
        {
            get { return System.Enum.GetName(typeof(ApVerticalAlignmentMode), InactiveBackgroundImageVAlignMode); }
            set { InactiveBackgroundImageVAlignMode = (ApVerticalAlignmentMode)System.Enum.Parse(typeof(ApVerticalAlignmentMode), value, true); }
        }

        [DataMember]
        private string ActiveBackgroundImageStyle
        {
            get { return System.Enum.GetName(typeof(ApArrangementMode), ActiveBackgroundImageStyleMode); }
            set { ActiveBackgroundImageStyleMode = (ApArrangementMode)System.Enum.Parse(typeof(ApArrangementMode), value, true); }
        }

        [DataMember]
        private string ActiveBackgroundImageHAlign
        {
            get { return System.Enum.GetName(typeof(ApHorizontalAlignmentMode), ActiveBackgroundImageHAlignMode); }
            set { ActiveBackgroundImageHAlignMode = (ApHorizontalAlignmentMode)System.Enum.Parse(typeof(ApHorizontalAlignmentMode), value, true); }
        }

        [DataMember]
        private string ActiveBackgroundImageVAlign
        {
            get { return System.Enum.GetName(typeof(ApVerticalAlignmentMode), ActiveBackgroundImageVAlignMode); }
            set { ActiveBackgroundImageVAlignMode = (ApVerticalAlignmentMode)System.Enum.Parse(typeof(ApVerticalAlignmentMode), value, true); }
        }

        [DataMember]
        private string HoverBackgroundImageStyle
        {
            get { return System.Enum.GetName(typeof(ApArrangementMode), HoverBackgroundImageStyleMode); }
            set { HoverBackgroundImageStyleMode = (ApArrangementMode)System.Enum.Parse(typeof(ApArrangementMode), value, true); }
        }

        [DataMember]
        private string HoverBackgroundImageHAlign
        {
            get { return System.Enum.GetName(typeof(ApHorizontalAlignmentMode), HoverBackgroundImageHAlignMode); }
            set { HoverBackgroundImageHAlignMode = (ApHorizontalAlignmentMode)System.Enum.Parse(typeof(ApHorizontalAlignmentMode), value, true); }
        }

        [DataMember]
        private string HoverBackgroundImageVAlign
        {
            get { return System.Enum.GetName(typeof(ApVerticalAlignmentMode), HoverBackgroundImageVAlignMode); }
            set { HoverBackgroundImageVAlignMode = (ApVerticalAlignmentMode)System.Enum.Parse(typeof(ApVerticalAlignmentMode), value, true); }
        }

        /// <summary>
        /// Shape, TextLineFormat and Preview follow the same name round trip for ShapeMode,
        /// TextLineFormatMode and PreviewMode.
        /// </summary>
        [DataMember]
        private string Shape
        {
            get { return System.Enum.GetName(typeof(ApShapeMode), ShapeMode); }
            set { ShapeMode = (ApShapeMode)System.Enum.Parse(typeof(ApShapeMode), value, true); }
        }

        [DataMember]
        private string TextLineFormat
        {
            get { return System.Enum.GetName(typeof(ApLineFormatMode), TextLineFormatMode); }
            set { TextLineFormatMode = (ApLineFormatMode)System.Enum.Parse(typeof(ApLineFormatMode), value, true); }
        }

        [DataMember]
        private string Preview
        {
            get { return System.Enum.GetName(typeof(ApPreviewMode), PreviewMode); }
            set { PreviewMode = (ApPreviewMode)System.Enum.Parse(typeof(ApPreviewMode), value, true); }
        }


        /// <summary>
        /// Each Set...BackgroundImage method replaces that state's media with a new ApMedia built
        /// from the library item, leaving the state's style and alignment unchanged.
        /// </summary>
        public void SetInactiveBackgroundImage(Torverex.Contracts.Internal.Content.IMediaLibraryImageItemInternal item)
        {
            InactiveBackgroundMedia = new ApMedia(item);
        }

        public void SetActiveBackgroundImage(Torverex.Contracts.Internal.Content.IMediaLibraryImageItemInternal item)
        {
            ActiveBackgroundMedia = new ApMedia(item);
        }

        public void SetHoverBackgroundImage(Torverex.Contracts.Internal.Content.IMediaLibraryImageItemInternal item)
        {
            HoverBackgroundMedia = new ApMedia(item);
        }

        /// <summary>
        /// Creates Border first when it is null, which can happen after deserialization because the
        /// constructor is not run, then sets only its colour.
        /// </summary>
        public void SetBorder(ProPhotoColor color)
        {
            if(Border == null)
                Border = new ApColor();
            Border.Color = color;
        }
        /// <summary>
        /// A null state object clears all five state fields to empty strings rather than null;
        /// otherwise each field is copied over, with the operation stored as the text of Op.
        /// </summary>
        public void SetState(StateActionObject stateActionObject)
        {
            if(stateActionObject==null)
            {
                this.StateTarget = "";
                    this.StateOp = "";
                    this.StateVal = "";
                    this.StateValType = "";
                    this.StateInfo = "";
            }
            else
            {
                this.StateOp = stateActionObject.Op.ToString();
                this.StateVal = stateActionObject.Value;
                this.StateTarget =  stateActionObject.Target;
                this.StateInfo =  stateActionObject.Info;
                this.StateValType = stateActionObject.ValueType;
            }
        }
    }
}
