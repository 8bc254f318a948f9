/*
 * Wraps a design-time trigger point as a timeline item, keeping its millisecond position, its name
 * and a marker in step. Position converts to and from PositionInMs, and setting PositionInMs moves
 * the marker and raises two change notifications. The constructor and Refresh load both values
 * from the trigger point without raising notifications.
 */
using Torverex.Content.Model;
using Torverex.Contracts;
using System;
using System.ComponentModel;
using Sympholight.Timeline.View;
using A;

namespace Sympholight.Timeline.Control.TimelineVM
{
    internal sealed class TimelineTriggerItem : INotifyPropertyChanged
    {
        [Category("Timeline Trigger")]
        public string Name
        {
            get;
            private set;
        }

        [Category("Timeline Trigger")]
        public TimeSpan Position
        {
            // Multiplies the stored value by the factor from OF.IQ and uses the product as the
            // TimeSpan's ticks.
            get => new TimeSpan(PositionInMs * OF.IQ(50806));
            set
            {
                // Integer division drops any remainder, so precision finer than the divisor is
                // lost before the value reaches PositionInMs.
                long ms = value.Ticks / OF.IQ(50810);

                PositionInMs = ms;
            }
        }

        private long positionInMs;

        internal long PositionInMs
        {
            get => positionInMs;
            set
            {
                // An equal value returns early, so the marker is left alone and no events are
                // raised.
                if (positionInMs != value)
                {
                    positionInMs = value;

                    // The marker's position is a further integer division of the stored value.
                    marker.Position = positionInMs / OF.IQ(50814);

                    RaisePropertyChanged(MF.IQ(81348));
                    RaisePropertyChanged(MF.IQ(69879));
                }
            }
        }

        private ExclusiveStopPosition marker;
        internal ExclusiveStopPosition Marker
        {
            set
            {
                if (!Object.Equals(marker, value))
                { 
                    marker = value;

                    if (marker != null)
                    {
                        // Links the marker back to this item; a null marker is stored without
                        // linking.
                        marker.Content = this;
                    }
                }
            }
        }

        private readonly DesignTimeContentObject triggerPoint;
        internal DesignTimeContentObject TriggerPoint => triggerPoint;

        public TimelineTriggerItem(DesignTimeContentObject tp, ExclusiveStopPosition marker)
        {
            triggerPoint = tp;
            // Goes through the setter so the marker gets its back link; the position is then
            // written to the field directly, so the marker is not moved here.
            Marker = marker;

            positionInMs = tp.GetPropertyValue(SequenceTriggerPoint.PropertyPosition);
            Name = tp.GetPropertyValue(BaseContentClass.PropertyIdentifier);
        }

        private PropertyChangedEventHandler propertyChangedHandler;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {

                PropertyChangedEventHandler propertyChanged = propertyChangedHandler;
                PropertyChangedEventHandler comparand;

                // Retries Combine and CompareExchange until no other thread has replaced the
                // handler in between, so concurrent subscriptions are not lost.
                do
                {
                    comparand = propertyChanged;
                    PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Combine(comparand, value);
                    propertyChanged = System.Threading.Interlocked.CompareExchange(ref propertyChangedHandler, value2, comparand);
                }
                while ((object)propertyChanged != comparand);
            }
            remove
            {
                PropertyChangedEventHandler propertyChanged = propertyChangedHandler;
                PropertyChangedEventHandler comparand;

                do
                {
                    comparand = propertyChanged;
                    PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Remove(comparand, value);
                    propertyChanged = System.Threading.Interlocked.CompareExchange(ref propertyChangedHandler, value2, comparand);
                }
                while ((object)propertyChanged != comparand);
            }
        }

        private void RaisePropertyChanged(string propertyName)
        {
            propertyChangedHandler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void Refresh()
        {
            // Writes the field directly, so unlike the PositionInMs setter it neither moves the
            // marker nor raises PropertyChanged.
            positionInMs = TriggerPoint.GetPropertyValue(SequenceTriggerPoint.PropertyPosition);
            Name = TriggerPoint.GetPropertyValue(BaseContentClass.PropertyIdentifier);
        }
    }
}
