/*
 * Computes the sun's daily figures for a configured location and date. These are declination, day
 * length, sunrise, sunset, solar noon, noon altitude and the three twilight windows, plus flags
 * for whether each event happens at all. Every result getter runs the private Calculate lazily and
 * caches the results until a change of location, temperature or calendar day clears isCalculated.
 * Calculate derives solar coordinates from whole days since 2000 and turns latitude, declination
 * and fixed zenith angles into hour angles through tanrise. It then shifts UTC times into the
 * location's zone, looked up from the injected provider, as fractional hours relative to the set
 * date. Static helpers convert degree formats and render fractional hours as text.
 */
using System;
using Torverex.Base.Utils;
using Torverex.Contracts.Internal.Astronomy;
using SympholightCore.AppConfiguration.Locations;
namespace SympholightCore.Workflow.Blocks.Misc.Engine
{
    using Math = System.Math;

    /// <summary>
    /// A location must be set before any result is read, because Calculate dereferences it without
    /// a null check.
    /// </summary>
    public sealed class SunriseCalculator
    {
      /// <summary>
      /// Multiplying by this turns degrees into radians; dividing by it turns radians back into
      /// degrees, as tanrise does with its result.
      /// </summary>
      private static readonly double DegToRad=Math.PI/180;
      private readonly IDateTimeProvider dateTimeProvider;
      private double astronomicalTwilightBegin;
      private double astronomicalTwilightEnd;
      private double civilTwilightBegin;
      private double civilTwilightEnd;
      private DateTime date;
      private double dayLength;
      private double declination;
      private bool hasAstronomicalTwilightLimit;
      private bool hasCivilTwilightLimit;
      private bool hasNauticalTwilightLimit;
      private bool hasSunLimit;
      /// <summary>
      /// True only after Calculate has finished. Setters clear it, and every result getter
      /// recomputes while it is false.
      /// </summary>
      private bool isCalculated;
      private Location location;
      private double nauticalTwilightBegin,nauticalTwilightEnd,noonAltitude,noonTime,sunrise,sunset,temperature;
      /// <summary>
      /// Starts uncalculated, so nothing is computed until the first result is read.
      /// </summary>
      public SunriseCalculator(Location location,DateTime date,double temperature,IDateTimeProvider dateTimeProvider)
      {
        this.location=location; isCalculated=false;this.dateTimeProvider=dateTimeProvider;
        this.date=date;this.temperature=temperature;
      }

      public Location CurrentLocation
      {
        get
        {
          return location;
        }

        set
        {
          isCalculated=false; location=value; 
        }
      }

      public DateTime Date
      {
        get
        {
          return date;
        }

        set
        {
          // Only a change of calendar day invalidates the cache, because Calculate reads only the
          // date part. Moving the time of day within the same day keeps the cached results.
          if(!date.Date.Equals(value.Date))
          {
            isCalculated=false;
          }
           
          date=value;
        }
      }

      public double Temperature
      {
        get
        {
          return temperature;
        }

        set
        {
          isCalculated=false; temperature=value; 
        }
      }

      public double DayLength
      {
        get
        {
          // Every result getter below follows this pattern: compute once, then return the cached
          // field.
          if(!isCalculated)
            Calculate();
           
          return dayLength;
        }
      }

      public double Sunrise
      {
        get
        {
          if(!isCalculated)
            Calculate();
           
          return sunrise;
        }
      }

      public double Sunset
      {
        get
        {
          if(!isCalculated)
            Calculate();
           
          return sunset;
        }
      }

      public bool HasSunLimit
      {
        get
        {
          if(!isCalculated)
            Calculate();
           
          return hasSunLimit;
        }
      }

      public double AstronomicalTwilightBegin
      {
        get
        {
          if(!isCalculated)
            Calculate();
           
          return astronomicalTwilightBegin;
        }
      }

      public double AstronomicalTwilightEnd
      {
        get
        {
          if(!isCalculated)
            Calculate();
           
          return astronomicalTwilightEnd;
        }
      }

      public bool HasAstronomicalTwilightLimit
      {
        get
        {
          if(!isCalculated)
            Calculate();
           
          return hasAstronomicalTwilightLimit;
        }
      }

      public double NauticalTwilightBegin
      {
        get
        {
          if(!isCalculated)
            Calculate();
           
          return nauticalTwilightBegin;
        }
      }

      public double NauticalTwilightEnd
      {
        get
        {
          if(!isCalculated)
            Calculate();
           
          return nauticalTwilightEnd;
        }
      }

      public bool HasNauticalTwilightLimit
      {
        get
        {
          if(!isCalculated)
            Calculate();
           
          return hasNauticalTwilightLimit;
        }
      }

      public double CivilTwilightBegin
      {
        get
        {
          if(!isCalculated)
            Calculate();
           
          return civilTwilightBegin;
        }
      }

      public double CivilTwilightEnd
      {
        get
        {
          if(!isCalculated)
            Calculate();
           
          return civilTwilightEnd;
        }
      }

      public bool HasCivilTwilightLimit
      {
        get
        {
          if(!isCalculated)
            Calculate();
           
          return hasCivilTwilightLimit;
        }
      }

      public double NoonAltitude
      {
        get
        {
          if(!isCalculated)
            Calculate();
           
          return noonAltitude;
        }
      }

      public double NoonTime
      {
        get
        {
          if(!isCalculated)
            Calculate();
           
          return noonTime;
        }
      }

      public double Declination
      {
        get
        {
          if(!isCalculated)
            Calculate();
           
          return declination;
        }
      }

      public static double GetDaysSince2000(DateTime date)
      {
        // Measures from midnight at the start of 2000 to noon of the given day, so the span always
        // ends in half a day and .Days truncates it to the whole count. The day after the start
        // gives 1.5 days, returned as 1.
        DateTime start=new DateTime(2000,1,1,0,0,0);
        DateTime noon=new DateTime(date.Year,date.Month,date.Day,12,0,0);
        return (noon-start).Days;
      }

      public static void ConvertDecimalDegreeToMinutes(double decimalDegrees,out int degree,out int minutes)
      {
        // Drops the sign and then truncates both parts. For example, -12.75 gives degree 12 and
        // minutes 45, and 12.999 gives 12 and 59.
        decimalDegrees=Math.Abs(decimalDegrees); degree=(int)decimalDegrees; double fraction=decimalDegrees-degree;
        minutes=(int)(60*fraction);
      }

      public static double ConvertDecimalDegreeFractionToMinutes(double x)
      {
        // Keeps only the minutes of the fractional part, rounded half up through round. For
        // example, 12.508 gives 30.48, returned as 30.
        x=Math.Abs(x); double whole=Math.Floor(x); double fraction=x-whole; double minutes=60*fraction; minutes=round(minutes);
        return minutes;
      }

      public static double ConvertDegreesToDecimal(uint degree,uint minutes)
      {
        // Adds whole degrees and minutes over 60 with no sign, so callers apply the hemisphere
        // afterwards. For example, 41 and 30 give 41.5.
        return degree+minutes/60.0;
      }

      public bool IsMidnightSun()
      {
        if(!isCalculated)
          Calculate();
         
        // These thresholds differ from the 0.05 to 23.95 hour window that sets HasSunLimit. A day
        // length of 23.92 therefore counts as midnight sun while HasSunLimit stays true.
        return dayLength>23.90;
      }

      public bool IsPolarNight()
      {
        if(!isCalculated)
          Calculate();
         
        return dayLength<0.01;
      }

      public static bool IsLeapYear(int year)
      {
        // Divisible by 4 counts as leap, except centuries, except every 400th year. So 1900 gives
        // false and 2000 gives true.
        bool isLeap=year%4==0; if(year%100==0) isLeap=false; if(year%400==0) isLeap=true;
        return isLeap;
      }

      public static string DecodeTime(double dhr)
      {
        int hour,minute; bool isYesterday,isTomorrow;
        // Formats hour:minute without zero padding, so 7.0833 renders as 7:5. Out-of-range input
        // renders as Error, and the flags append a suffix.
        string result=DecodeTime(dhr,out hour,out minute,out isYesterday,out isTomorrow)?string.Format("{0}:{1}",hour,minute):"Error";
        if(isYesterday)
        {
          result+=" (Dün)";
        }

        if(isTomorrow) result+=" (Yarın)";
        return result;
      }

      public static bool DecodeTime(double dhr,out int hour,out int minute,out bool isYesterday,out bool isTomorrow)
      {
        isYesterday=false; isTomorrow=false;
        // Accepts -24 to 48 hours, then folds one day back into the 0 to 24 range before splitting
        // into whole hours and rounded minutes.
        if(dhr<-24||dhr>48)
        {
          hour=minute=0;
          return false;
        }

        if(dhr<0) dhr+=24;
        else if(dhr>24) dhr-=24;
        hour=(int)dhr;
        double fraction=dhr-hour; 
        fraction=fraction*60.0;
        minute=(int)Math.Round(fraction);            // rounded minutes
        // Rounding can reach 60 minutes. For example, 6.9999 gives 59.994, which rounds to 60, so
        // the result carries over to hour 7, minute 0.
        if(minute>=60)
        {
          minute=0; hour+=1;
        }

        // Hour reaches 24 when dhr is exactly 24 or rounds up from just below it, and that marks
        // the time as tomorrow.
        if(hour<0) isYesterday=true;
        else if(hour>=24) isTomorrow=true;
        return true;
      }

      public static DateTime DecodeUtcTime(double dhr,DateTime date)
      {
        // Splits fractional hours into whole days, hours and truncated minutes, then adds them to
        // the date's own time of day. For example, 30.5 gives one day, 6 hours and 30 minutes. The
        // int cast truncates toward zero, so -1.5 gives zero days, -1 hour and -30 minutes.
        int days=(int)dhr/24;
        int hours=(int)(dhr)-days*24;
        int minutes=(int)((dhr-(hours+days*24))*60);
        // Rebuilding the date with this constructor gives Kind Unspecified, which
        // TimeZoneInfo.ConvertTimeFromUtc treats as UTC.
        DateTime start=new DateTime(date.Year,date.Month,date.Day,date.Hour,date.Minute,date.Second);
        DateTime result=start.AddDays(days); result=result.AddHours(hours);
        return result.AddMinutes(minutes);
      }

      private static double round(double d)
      {
        // Adds 0.5 and truncates to an integer. For example, 2.5 gives 3 and 2.4 gives 2.
        int a=(int)(d+0.5);
        return a;
      }

      private static double dmod(double angle)
      {
        // Reduces an angle in radians to the range 0 to 2π. For example, 10 gives a ≈ 1.59, which
        // rounds to 2, so the result is 2π × -0.41 ≈ -2.57, shifted up to about 3.72.
        double a=angle/Math.PI/2.0; 
        double result=Math.PI*2*(a-round(a));
        if(result<0) result=Math.PI*2+result;
        return result;
      }

      private static double tanrise(double zenith,double lat,double decl)
      {
        double a;
        // Returns the hour angle in degrees at which the sun reaches the given zenith (in
        // radians), for a latitude and declination in degrees. The cosine is clamped to [-1, 1],
        // so a zenith never reached gives 0 and one never left gives 180.
        a=Math.Cos(zenith)/Math.Cos(DegToRad*lat)/Math.Cos(DegToRad*decl)-Math.Tan(DegToRad*lat)*Math.Tan(DegToRad*decl);
        if(a<-1) a=-1;
        if(a>1) a=1;
        double result=Math.Acos(a);
        result/=DegToRad; 
        return result;
      }

      private void Calculate()
      {
        const double meanLongitudeRate=.017202792393721557; const double meanAnomalyRate=.017201970343643867;
        // isCalculated is set again only at the end of this method. An exception part way through,
        // such as a null location, leaves the cache invalid so the next read retries.
        isCalculated=false;
        // days since 2000
        double days=GetDaysSince2000(date.Date);
        // The angles below are reduced into one turn by dmod before any trigonometry.
        double meanLongitude=dmod(4.894967873435816+meanLongitudeRate*days);
        double L=dmod(6.240040768070287+meanAnomalyRate*days);
        double R=dmod(meanLongitude+.03342305517569141*Math.Sin(L)+.00034906585039886593*Math.Sin(2*L));
        double e=.4090877233749509-6.981317007977318e-09*days;

        double alpha=Math.Atan2(Math.Cos(e)*Math.Sin(R),Math.Cos(R));
        double decl=Math.Asin(Math.Sin(e)*Math.Sin(R));
        // etime is in minutes, since it is later divided by 60 and compared with 1440. It is
        // folded back once when it exceeds that.
        double etime=1440-720*(meanLongitude-alpha)/Math.PI;
        if(etime>1440)
        {
          etime-=1440;
        }

        // Declination is stored in degrees, because every later step, tanrise included, expects
        // degrees.
        declination=(180*decl)/Math.PI;

        // Latitude is positive for north and negated for the southern hemisphere.
        double lat=ConvertDegreesToDecimal(location.LatitudeDegrees,location.LatitudeMinutes);
        if(location.LocationLatitudeSign==LatitudeSign.South)
        {
          lat*=-1;
        }

        double lon=ConvertDegreesToDecimal(location.LongitudeDegrees,location.LongitudeMinutes);
        // Longitude other than east is negated so that the later -lon/15 term shifts UTC earlier
        // for places east of Greenwich.
        if(location.LocationLongitudeSign!=LongitudeSign.East)
        {
          lon*=-1;
        }

        // Depends only on temperature offset by 273. At 15 this is 159.4 / 288 ≈ 0.55.
        double refraction=159.4/(273+1*temperature);
        // The noon altitude folds at the zenith. Latitude 41 with declination 23 gives 72.
        // Latitude 10 with declination 20 would give 100 from the first formula, so the branch
        // gives 80.
        noonAltitude=90-lat+declination;
        if(declination>lat)
        {
          noonAltitude=90+lat-declination;
        }

        // Below an altitude of 15 degrees, a temperature-dependent correction is added.
        if(noonAltitude<15)
        {
          double tmpA=1000*(.1594+.0196*noonAltitude+noonAltitude*noonAltitude*.00002)/(1+.505*noonAltitude+.0845*noonAltitude*noonAltitude)/(273+1*temperature); 
          noonAltitude+=tmpA;
        }

        // The horizon zenith is 90 + FA degrees; at 15 degrees FA ≈ 0.82. Dividing the hour angle
        // by 7.5 (twice the angle over 15 degrees per hour) gives day length in hours, so Hz of 90
        // gives 12.
        double FA=0.265+refraction;
        double Hz=tanrise(DegToRad*(90+FA),lat,declination);
        dayLength=Hz/7.5; 

        // Each twilight uses a larger fixed zenith. Its duration is the extra hour angle beyond
        // the horizon crossing, in degrees, which is divided by 15 later to get hours.
        double z_sun2=tanrise(1.6755160819145565,lat,declination);
        double t_c_dur2=z_sun2-Hz;

        double z_mtwi=tanrise(1.7802358370342162,lat,declination);
        double t_nt_dur=z_mtwi-Hz;

        double z_atwi=tanrise(1.8849555921538759,lat,declination);
        double t_at_dur=z_atwi-Hz;

        TimeZoneInfo tzi=ConvertTimeZoneToSystemTimeZone(location.TimeZoneStandardName);
        // Each event is built in UTC as 12 + etime/60, plus or minus Hz/15, minus lon/15 hours
        // after the date's midnight, and then shifted into the location's zone.
        DateTime utc_sunrise=DecodeUtcTime(12+etime/60-Hz/15-lon/15,Date.Date);
        DateTime converted_sunrise=TimeZoneInfo.ConvertTimeFromUtc(utc_sunrise,tzi);
        DateTime utc_sunset=DecodeUtcTime(12+etime/60+Hz/15-lon/15,Date.Date);
        DateTime converted_sunset=TimeZoneInfo.ConvertTimeFromUtc(utc_sunset,tzi);
        DateTime utc_sunnoon=DecodeUtcTime(12+etime/60-lon/15,Date.Date);
        DateTime converted_sunnoon=TimeZoneInfo.ConvertTimeFromUtc(utc_sunnoon,tzi);
        // convertTime counts each local time in hours from the set date, so a sunset after local
        // midnight comes out above 24.
        sunrise=convertTime(converted_sunrise);//sunrise
        sunset=convertTime(converted_sunset);//sunset
        noonTime=convertTime(converted_sunnoon);//sunnoon
          

        if(dayLength<23.95&&dayLength>.05)
        {
          hasSunLimit=true;
        }
        else
        {
          hasSunLimit=false;
        }

        // A twilight exists only when its hour angle was not clamped to 180.
        hasCivilTwilightLimit=z_sun2<180;
        hasNauticalTwilightLimit=z_mtwi<180;
        hasAstronomicalTwilightLimit=z_atwi<180;

        // Twilight bounds are taken from sunrise and sunset before those two are wrapped below, so
        // all of them share the same day reference.
        civilTwilightBegin=sunrise-t_c_dur2/15;
        civilTwilightEnd=sunset+t_c_dur2/15;
        nauticalTwilightBegin=sunrise-t_nt_dur/15;
        nauticalTwilightEnd=sunset+t_nt_dur/15;
        astronomicalTwilightBegin=sunrise-t_at_dur/15;
        astronomicalTwilightEnd=sunset+t_at_dur/15;
        // Values past the day are pulled back by 24. Sunset and the twilight ends use 26 as their
        // threshold, so times up to two hours into the next day stay above 24.
        if(sunset>26) sunset-=24;
        if(sunrise>24) sunrise-=24;
        if(noonTime>24) noonTime-=24;
        if(civilTwilightBegin>24) civilTwilightBegin-=24;
        if(civilTwilightEnd>26) civilTwilightEnd-=24;
        if(nauticalTwilightBegin>24) nauticalTwilightBegin-=24;
        if(nauticalTwilightEnd>26) nauticalTwilightEnd-=24;
        if(astronomicalTwilightBegin>24) astronomicalTwilightBegin-=24;
        if(astronomicalTwilightEnd>26) astronomicalTwilightEnd-=24;
        isCalculated=true;
      }

      private double convertTime(DateTime utc)
      {
        // Turns a local time into fractional hours relative to the set date and drops seconds. For
        // example, 01:30 on the next day gives 24 + 1 + 0.5 = 25.5.
        int dayDiff=(utc.Date-Date.Date).Days;
        return dayDiff*24.0+utc.Hour+0.016666666666666666*utc.Minute;
      }

      private TimeZoneInfo ConvertTimeZoneToSystemTimeZone(string timeZone)
      {
        TimeZoneInfo result=null;
        // Returns the first provider zone whose Id or StandardName equals the name exactly.
        foreach(TimeZoneInfo t in dateTimeProvider.Timezones)
        {
          if(t.Id.Equals(timeZone)||t.StandardName.Equals(timeZone))
          {
            result=t; break;
          }
        }

        // A zone name this machine does not know (such as the configuration's placeholder) falls
        // back to the machine's own zone.
        return result??TimeZoneInfo.Local;
      }
    }
}
