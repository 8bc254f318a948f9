using System;
using Torverex.Contracts.Internal.Astronomy;
using SympholightCore.AppConfiguration.Locations;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model.Descriptors;

namespace SympholightCore.Workflow.Blocks.Misc.Engine
{
   /// <summary>
   /// The half of the astronomic runtime block that reads its settings: the event, the twilight,
   /// the location with its time zone and the offset, from the block's properties.
   /// </summary>
   internal abstract partial class AstronomicRuntimeBlock
   {
      /// <summary>
      /// Loads the block's properties into the three day calculators. The time offset is given in
      /// seconds and added to the event time (hours from midnight); it is shown in seconds.
      /// </summary>
      private void RetrieveDataFromProperties()
      {
         this.astronomicEvent = (AstronomicEvent)this.GetProperty(AstronomicBlock.PropertyAstronomicEvent).GetValue();
         this.twilight = (Twilight)this.GetProperty(AstronomicBlock.PropertyTwilight).GetValue();
         this.timeOffset = this.ReadLong(AstronomicBlock.PropertyTimeOffset);
         this.blockOffset = this.timeOffset / 3600.0;

         var location = new Location(
            (string)this.GetProperty(AstronomicBlock.PropertyLocationName).GetValue(),
            (string)this.GetProperty(AstronomicBlock.PropertyLocationCountry).GetValue(),
            (uint)System.Math.Max(0L, this.ReadLong(AstronomicBlock.PropertyLocationLatitudeDegrees)),
            (uint)System.Math.Max(0L, this.ReadLong(AstronomicBlock.PropertyLocationLatitudeMinutes)),
            (LatitudeSign)this.GetProperty(AstronomicBlock.PropertyLocationLatitudeSign).GetValue(),
            (uint)System.Math.Max(0L, this.ReadLong(AstronomicBlock.PropertyLocationLongitudeDegrees)),
            (uint)System.Math.Max(0L, this.ReadLong(AstronomicBlock.PropertyLocationLongitudeMinutes)),
            (LongitudeSign)this.GetProperty(AstronomicBlock.PropertyLocationLongitudeSign).GetValue(),
            (string)this.GetProperty(AstronomicBlock.PropertyTimeZoneStandardName).GetValue(),
            (string)this.GetProperty(AstronomicBlock.PropertyTimeZoneDisplayName).GetValue(),
            (string)this.GetProperty(AstronomicBlock.PropertyTimeZoneDaylightName).GetValue());

         this.previous.CurrentLocation = location;
         this.current.CurrentLocation = location;
         this.next.CurrentLocation = location;
      }

      private long ReadLong(Int64BlockPropertyDescriptor descriptor)
      {
         return Convert.ToInt64(this.GetProperty(descriptor).GetValue());
      }
   }
}
