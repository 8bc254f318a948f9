using System;

namespace Torverex.Content.Model
{
    /// <summary>
    /// Keeps the fade times of every cue in a design-time content valid while it is edited: a
    /// fade-in or fade-out time is never below zero and never longer than the cue. Watches the
    /// content from construction until Cleanup.
    /// </summary>
    public sealed class FadeTimeValidator
    {
        private readonly DesignTimeContent content;
        private bool isCorrecting;

        public FadeTimeValidator(DesignTimeContent content)
        {
            this.content = content ?? throw new ArgumentNullException(nameof(content));
            this.content.PropertyChanged += OnPropertyChanged;
        }

        public void Cleanup()
        {
            this.content.PropertyChanged -= OnPropertyChanged;
        }

        private void OnPropertyChanged(object sender, DesignTimePropertyEventArgs e)
        {
            var cue = e.Property?.OwnerObject;
            if (this.isCorrecting || cue == null || cue.Type.ContentClass != SequenceCue.Class)
            {
                return;
            }

            var descriptor = e.Property.Description;
            if (descriptor != SequenceCue.PropertyLength && descriptor != SequenceCue.PropertyFadeInTime && descriptor != SequenceCue.PropertyFadeOutTime)
            {
                return;
            }

            // A correction changes the property again; that change is not looked at.
            this.isCorrecting = true;
            try
            {
                long length = Math.Max(0L, cue.GetPropertyValue(SequenceCue.PropertyLength));
                Clamp(cue, SequenceCue.PropertyFadeInTime, length);
                Clamp(cue, SequenceCue.PropertyFadeOutTime, length);
            }
            finally
            {
                this.isCorrecting = false;
            }
        }

        private static void Clamp(DesignTimeContentObject cue, TimePropertyDescriptor descriptor, long length)
        {
            long value = cue.GetPropertyValue(descriptor);
            long valid = Math.Min(Math.Max(value, 0L), length);
            if (valid != value)
            {
                cue.SetPropertyValue(descriptor, valid);
            }
        }
    }
}
