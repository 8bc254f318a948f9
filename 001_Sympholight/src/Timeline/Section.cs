/*
 * A timeline section spans the time between two stop positions and shows its name in a template
 * text block. Start comes from the Left stop, with a fallback value when Left is null, and End
 * from the Right stop. Its Width and, through BG, its canvas offset are derived by dividing time
 * values by TimeUnitsPerPixel. Highlight and State are dependency properties, so the template can
 * react to them.
 */
namespace Sympholight.Timeline
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    
    [TemplatePart(Name = "PART_Text", Type = typeof(TextBlock))]
    public class Section : TimeScaledControl
    {
        /// <summary>
        /// Name and default value both come from lookup tables rather than literals.
        /// </summary>
        internal static readonly DependencyProperty HighlightProperty = DependencyProperty.Register(A.v.wx(92438), typeof(bool), typeof(Section), new PropertyMetadata(A.u.wo(42249) != 0));
        internal static readonly DependencyProperty StateProperty = DependencyProperty.Register(A.v.wx(52618), typeof(SectionState), typeof(Section), new PropertyMetadata((SectionState)A.u.wo(42253)));
        
        private readonly string sectionName;

        public Section(StopPosition left, StopPosition right, string name, object content)
        {
            this.Left = left;
            this.Right = right;
            this.sectionName = name;
            this.Content = content;
        }
        
        public long Start
        {
            get
            {
                // A section with no Left stop still reports a Start, taken from the fallback
                // lookup.
                if (this.Left != null)
                {
                    return this.Left.Position;
                }
                else
                {
                    return A.u.wo(42213);
                }
            }
        }
        
        public long End
        {
            get
            {
                // Right must be set before End, Length, width updates or LG(long) are used,
                // because it is dereferenced here with no null check.
                return this.Right.Position;
            }
        }
        
        public long Length
        {
            get
            {
                return this.End - this.Start;
            }
        }
        
        public long MinimumLength
        {
            get
            {
                // Converts MousePrecision into time units. For example, 4 times 2.5 units per
                // pixel gives 10.
                return (long)(MousePrecision * this.TimeUnitsPerPixel);
            }
        }

        private TextBlock textBlock = null;

        internal bool Highlight
        {
            get
            {
                return ((bool)(this.GetValue(HighlightProperty)));
            }
            set
            {
                this.SetValue(HighlightProperty, value);
            }
        }
        internal SectionState State
        {
            get
            {
                return ((SectionState)(this.GetValue(StateProperty)));
            }
            set
            {
                this.SetValue(StateProperty, value);
            }
        }
        public object Content
        {
            get;
            private set;
        }
        internal StopPosition Left
        {
            get;
            private set;
        }
        internal StopPosition Right
        {
            get;
            private set;
        }

        public override void OnApplyTemplate()
        {
            // GetTemplateChild returns null when the template has no such part, so the name is
            // written only when the part exists.
            this.textBlock = ((TextBlock)(this.GetTemplateChild(A.v.wx(92419))));
            if ((this.textBlock != null))
            {
                this.textBlock.Text = sectionName;
            }
            base.OnApplyTemplate();
        }

        protected override void OnScaleChanged()
        {
            double newScale = this.TimeUnitsPerPixel;
            // The width is only recomputed when the scale exceeds the looked-up threshold. For
            // example, Length 1000 at scale 2.5 gives Width 400.
            if ((newScale > A.u.lib(42217)))
            {
                this.Width = this.Length / newScale;
            }
            base.OnScaleChanged();
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            this.Highlight = (A.u.wo(42225) != 0);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            this.Highlight = (A.u.wo(42229) != 0);
        }
        
        internal void LG(Section other)
        {
            // This moves only the start. End still comes from this section's own Right stop.
            this.Left = other.Left;
        }

        internal virtual void BG()
        {
            double newScale = this.TimeUnitsPerPixel;
            if ((newScale > A.u.lib(42233)))
            {
                // For example, Start 500, Length 1000 and scale 2.5 place the section at 200 with
                // width 400.
                double newLeft = this.Start / newScale;
                this.Width = this.Length / newScale;
                Canvas.SetLeft(this, newLeft);
            }
        }
        
        internal bool LG(long position)
        {
            // Positions before Start take the looked-up result. Otherwise the outcome depends on
            // whether the position lies past End.
            if ((this.Start <= position))
            {
                return ((position > this.End ? 1 : 0) == A.u.wo(42241));
            }
            else
            {
                return (A.u.wo(42245) != 0);
            }
        }

        internal enum SectionState
        {
            Inactive = 0,
            Selected = 1,
        }
    }
}
