/*
 * Backs an editor for an astronomic condition block. It loads the block's stored properties into
 * bindable fields and, whenever an input changes, rebuilds a four-year table of twilight, sunrise,
 * noon, sunset and day-length times. It writes the fields back as undoable commands and then
 * copies the block's values into the configuration defaults. Most setters go through
 * ChangeProperty, which raises change notification and then calls Recalculate. Methods that assign
 * many fields at once set isUpdating first, so the table is built once at the end rather than
 * after each assignment. The time zone is held as three name strings and resolved against the
 * provider's list each time it is read.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Torverex.Base.Collections;
using Torverex.Base.Utils;
using Torverex.Contracts;
using Torverex.Contracts.Internal;
using Torverex.Contracts.Internal.Astronomy;
using log4net;
using Sympholight.Commands;
using Sympholight.Commands.Workflow;

using SympholightCore.Workflow.Blocks.Misc.Engine;
using SympholightCore.Workflow.Blocks.Misc.Model;
using SympholightCore.Workflow.Model;
using SympholightCore.Workflow.Model.Descriptors;
using Sympholight.Workflow.View;
using SympholightCore.AppConfiguration;
using SympholightCore.AppConfiguration.Locations;

#endregion

namespace Sympholight.Workflow.ViewModel
{
    public class AstronomicConditionViewModel : AbstractModelBase
    {
        #region Constructors

        public AstronomicConditionViewModel(
            CommandManager undoRedoManager,
            CommandManager.FocusDelegate focusDelegate,
            IDesignTimeBlock block,
            DateTimeProvider dateTimeProvider,
            ISympholightConfigurationInternal configuration,
            LocationLibrary locationLibrary)
        {
            this.undoRedoManager = undoRedoManager;
            this.focusDelegate = focusDelegate;
            this.block = block;
            // The provider must be assigned before the LocationLibrary property below: that setter
            // can reach Recalculate, which reads the provider's time zones. With no time zone
            // names stored yet, the lookup finds nothing and no table is built.
            this.dateTimeProvider = dateTimeProvider;
            this.configuration = configuration;
            this.LocationLibrary = locationLibrary;
            // Wraps the mutable timer list so bindings see every ReplaceRange that Recalculate
            // makes, while outside code cannot change the rows.
            this.readOnlyTimers = new ReadOnlyObservableCollection<SunriseTimer>(this.timers);
        }

        #endregion

        #region Fields

        /// <summary>
        /// Static, so it is shared by every instance in the process; each new view model starts
        /// with the offset choice made last in any editor.
        /// </summary>
        private static bool lastUseOffsetInTable = true;

        private readonly log4net.ILog log = LogManager.GetLogger(typeof(AstronomicConditionViewModel));
        private readonly CommandManager undoRedoManager;
        private readonly CommandManager.FocusDelegate focusDelegate;
        private readonly DateTimeProvider dateTimeProvider;
        private readonly ISympholightConfigurationInternal configuration;
        private readonly ObservableRangeCollection<SunriseTimer> timers = new ObservableRangeCollection<SunriseTimer>();
        private readonly ReadOnlyObservableCollection<SunriseTimer> readOnlyTimers;
        private readonly IDesignTimeBlock block;

        private bool useOffsetInTable = lastUseOffsetInTable;
        /// <summary>
        /// While true, Recalculate returns at once. Batch updates use this so intermediate
        /// combinations of fields never produce a table.
        /// </summary>
        private bool isUpdating;

        private AstronomicEvent selectedAstronomicEvent;
        private Twilight selectedTwilightMode;
        private string selectedLocationName;
        private string selectedLocationCountry;
        private int selectedLocationLatitudeDegrees;
        private int selectedLocationLatitudeMinutes;
        private LatitudeSign selectedLocationLatitudeSign;
        private int selectedLocationLongitudeDegrees;
        private int selectedLocationLongitudeMinutes;
        private LongitudeSign selectedLocationLongitudeSign;
        private int selectedTimeOffset;

        /// <summary>
        /// Only the standard name is used to find the zone again. The display and daylight names
        /// are kept so they can be written back to the block unchanged.
        /// </summary>
        private string timeZoneStandardName;
        private string timeZoneDisplayName;
        private string timeZoneDaylightName;
        private LocationViewModel selectedLibraryLocation;
        /// <summary>
        /// Stays 0 until InitializeFromSpec sets it from the provider. Recalculate needs a year
        /// that DateTime accepts, so it relies on that call having run first.
        /// </summary>
        private int currentYear;
        private LocationLibrary locationLibrary;

        #endregion

        #region Properties

        /// <summary>
        /// Enum.GetValues builds a new array on every read, listing all declared values for the
        /// bound selection lists.
        /// </summary>
        public AstronomicEvent[] AstronomicEvents { get { return (AstronomicEvent[])Enum.GetValues(typeof(AstronomicEvent)); } }

        public Twilight[] TwilightModes { get { return (Twilight[])Enum.GetValues(typeof(Twilight)); } }

        public LatitudeSign[] LatitudeSigns { get { return (LatitudeSign[])Enum.GetValues(typeof(LatitudeSign)); } }

        public LongitudeSign[] LongitudeSigns { get { return (LongitudeSign[])Enum.GetValues(typeof(LongitudeSign)); } }

        public ReadOnlyCollection<TimeZoneInfo> TimeZones { get { return this.dateTimeProvider.Timezones; } }

        public ReadOnlyObservableCollection<SunriseTimer> ListOfTimers { get { return this.readOnlyTimers; } }

        public LocationLibrary LocationLibrary
        {
            get { return this.locationLibrary; }
            set { this.ChangeProperty(ref this.locationLibrary, nameof(LocationLibrary), value); }
        }

        public AstronomicEvent SelectedAstronomicEvent
        {
            get { return this.selectedAstronomicEvent; }
            set { this.ChangeProperty(ref this.selectedAstronomicEvent, nameof(SelectedAstronomicEvent), value); }
        }

        public Twilight SelectedTwilightMode
        {
            get { return this.selectedTwilightMode; }
            set { this.ChangeProperty(ref this.selectedTwilightMode, nameof(SelectedTwilightMode), value); }
        }

        public string SelectedLocationName
        {
            get { return this.selectedLocationName; }
            set { this.ChangeProperty(ref this.selectedLocationName, nameof(SelectedLocationName), value); }
        }

        public string SelectedLocationCountry
        {
            get { return this.selectedLocationCountry; }
            set { this.ChangeProperty(ref this.selectedLocationCountry, nameof(SelectedLocationCountry), value); }
        }

        public int SelectedLocationLatitudeDegrees
        {
            get { return this.selectedLocationLatitudeDegrees; }
            set { this.ChangeProperty(ref this.selectedLocationLatitudeDegrees, nameof(SelectedLocationLatitudeDegrees), value); }
        }

        public int SelectedLocationLatitudeMinutes
        {
            get { return this.selectedLocationLatitudeMinutes; }
            set { this.ChangeProperty(ref this.selectedLocationLatitudeMinutes, nameof(SelectedLocationLatitudeMinutes), value); }
        }

        public LatitudeSign SelectedLocationLatitudeSign
        {
            get { return this.selectedLocationLatitudeSign; }
            set { this.ChangeProperty(ref this.selectedLocationLatitudeSign, nameof(SelectedLocationLatitudeSign), value); }
        }

        public int SelectedLocationLongitudeDegrees
        {
            get { return this.selectedLocationLongitudeDegrees; }
            set { this.ChangeProperty(ref this.selectedLocationLongitudeDegrees, nameof(SelectedLocationLongitudeDegrees), value); }
        }

        public int SelectedLocationLongitudeMinutes
        {
            get { return this.selectedLocationLongitudeMinutes; }
            set { this.ChangeProperty(ref this.selectedLocationLongitudeMinutes, nameof(SelectedLocationLongitudeMinutes), value); }
        }

        public LongitudeSign SelectedLocationLongitudeSign
        {
            get { return this.selectedLocationLongitudeSign; }
            set { this.ChangeProperty(ref this.selectedLocationLongitudeSign, nameof(SelectedLocationLongitudeSign), value); }
        }

        public int SelectedTimeOffset
        {
            get { return this.selectedTimeOffset; }
            set { this.ChangeProperty(ref this.selectedTimeOffset, nameof(SelectedTimeOffset), value); }
        }

        /// <summary>
        /// Resolves the stored standard name on every read rather than caching a TimeZoneInfo.
        /// </summary>
        public TimeZoneInfo SelectedTimeZone
        {
            get
            {
                TimeZoneInfo firstOrDefault = null;
                for (int i = 0; i < this.dateTimeProvider.Timezones.Count; ++i)
                {
                    // Matching either the Id or the StandardName lets a stored value resolve
                    // whichever of the two it holds. The first zone that matches wins. A null
                    // stored name matches nothing, so the getter returns null.
                    if (this.dateTimeProvider.Timezones[i].Id.Equals(this.timeZoneStandardName) || this.dateTimeProvider.Timezones[i].StandardName.Equals(this.timeZoneStandardName))
                    {
                        firstOrDefault = this.dateTimeProvider.Timezones[i];
                        break;
                    }
                }

                return firstOrDefault;

            }
            set
            {

                // Unlike the other setters, this one has no equality check: it always notifies and
                // recalculates, even when the same zone is chosen again. A null value clears all
                // three names, which makes the getter return null.
                if (value != null)
                {
                    this.timeZoneStandardName = value.StandardName;
                    this.timeZoneDisplayName = value.DisplayName;
                    this.timeZoneDaylightName = value.DaylightName;

                }
                else
                {
                    this.timeZoneStandardName = null;
                    this.timeZoneDisplayName = null;
                    this.timeZoneDaylightName = null;
                }

                OnPropertyChanged("SelectedTimeZone");
                Recalculate();
            }
        }

        public LocationViewModel SelectedLibraryLocation
        {
            get { return this.selectedLibraryLocation; }
            set
            {
                // A null selection is ignored entirely, so clearing the library selection leaves
                // the current coordinates and table in place.
                if (value != null)
                {
                    // isUpdating is set only after this call. If the selection changed,
                    // ChangeProperty therefore runs Recalculate here once with the previous
                    // coordinates.
                    this.ChangeProperty(ref this.selectedLibraryLocation, nameof(SelectedLibraryLocation), value);
                    this.isUpdating = true;
                    this.SelectedLocationName = value.Name;
                    this.SelectedLocationCountry = value.Country;
                    this.SelectedLocationLatitudeDegrees = (int)value.LatitudeDegrees;
                    this.SelectedLocationLatitudeMinutes = (int)value.LatitudeMinutes;
                    this.SelectedLocationLatitudeSign = value.LocationLatitudeSign;
                    this.SelectedLocationLongitudeDegrees = (int)value.LongitudeDegrees;
                    this.SelectedLocationLongitudeMinutes = (int)value.LongitudeMinutes;
                    this.SelectedLocationLongitudeSign = value.LocationLongitudeSign;

                    // The names are written straight to the fields instead of through
                    // SelectedTimeZone, so that setter's Recalculate does not fire mid-batch. The
                    // notification below refreshes the binding by hand.
                    this.timeZoneStandardName = value.TimeZoneStandardName;
                    this.timeZoneDisplayName = value.TimeZoneDisplayName;
                    this.timeZoneDaylightName = value.TimeZoneDaylightName;
                    OnPropertyChanged("SelectedTimeZone");

                    // The flag must be cleared before Recalculate, or it would return immediately
                    // and the table would keep the previous location's rows.
                    this.isUpdating = false;
                    this.Recalculate();
                }
            }
        }

        public int CurrentYear
        {
            get { return this.currentYear; }
            set { this.ChangeProperty(ref this.currentYear, nameof(CurrentYear), value); }
        }

        public bool UseOffsetInTable
        {
            get { return this.useOffsetInTable; }
            set
            {
                // When the value changed, ChangeProperty has already recalculated, so the call
                // below runs the computation a second time. When it is unchanged, the call below
                // is the only recalculation.
                this.ChangeProperty(ref this.useOffsetInTable, nameof(UseOffsetInTable), value);
                AstronomicConditionViewModel.lastUseOffsetInTable = value;
                Recalculate();
            }
        }

        #endregion

        #region Methods

        #region Public Methods

        /// <summary>
        /// Fills every editor field from the block, or from the descriptors' initial values when
        /// there is no block, then builds the table once.
        /// </summary>
        public void InitializeFromSpec()
        {
            this.isUpdating = true;
            this.SelectedAstronomicEvent = this.GetPropertyValue(AstronomicBlock.PropertyAstronomicEvent);
            this.SelectedTwilightMode = this.GetPropertyValue(AstronomicBlock.PropertyTwilight);
            // Missing name and country come back as empty strings rather than null.
            this.SelectedLocationName = this.GetPropertyValue(AstronomicBlock.PropertyLocationName) ?? string.Empty;
            this.SelectedLocationCountry = this.GetPropertyValue(AstronomicBlock.PropertyLocationCountry) ?? string.Empty;
            // Numeric block properties are read as long, the same type UpdateSpec writes, and
            // narrowed to the int fields here.
            this.SelectedLocationLatitudeDegrees = (int)this.GetPropertyValue(AstronomicBlock.PropertyLocationLatitudeDegrees);
            this.SelectedLocationLatitudeMinutes = (int)this.GetPropertyValue(AstronomicBlock.PropertyLocationLatitudeMinutes);
            this.SelectedLocationLatitudeSign = this.GetPropertyValue(AstronomicBlock.PropertyLocationLatitudeSign);
            this.SelectedLocationLongitudeDegrees = (int)this.GetPropertyValue(AstronomicBlock.PropertyLocationLongitudeDegrees);
            this.SelectedLocationLongitudeMinutes = (int)this.GetPropertyValue(AstronomicBlock.PropertyLocationLongitudeMinutes);
            this.SelectedLocationLongitudeSign = this.GetPropertyValue(AstronomicBlock.PropertyLocationLongitudeSign);
            // Time zone names go straight into the fields, as in SelectedLibraryLocation, and the
            // notification below updates the bound selection.
            this.timeZoneStandardName = this.GetPropertyValue(AstronomicBlock.PropertyTimeZoneStandardName);
            this.timeZoneDisplayName = this.GetPropertyValue(AstronomicBlock.PropertyTimeZoneDisplayName);
            this.timeZoneDaylightName = this.GetPropertyValue(AstronomicBlock.PropertyTimeZoneDaylightName);
            this.OnPropertyChanged("SelectedTimeZone");
            this.SelectedTimeOffset = (int) this.GetPropertyValue(AstronomicBlock.PropertyTimeOffset);
            // The table always starts in the provider's current year, not in a year stored with
            // the block.
            this.CurrentYear = this.dateTimeProvider.Now.Year;
            this.isUpdating = false;
            Recalculate();

        }

        /// <summary>
        /// Writes the editor state to the block and then refreshes the configuration defaults from
        /// the block.
        /// </summary>
        public void UpdateSpec()
        {
            try
            {
                // All fourteen property commands are recorded inside one transaction, so a single
                // undo reverts the whole edit. The two arguments are localized text for that
                // transaction.
                using (this.undoRedoManager.CreateTransaction(Loc.Get("#IL"), Loc.Get("#JL")))
                {
                    this.SetPropertyValue(AstronomicBlock.PropertyAstronomicEvent, this.SelectedAstronomicEvent);
                    this.SetPropertyValue(AstronomicBlock.PropertyTwilight, this.SelectedTwilightMode);
                    this.SetPropertyValue(AstronomicBlock.PropertyLocationName, this.SelectedLocationName);
                    this.SetPropertyValue(AstronomicBlock.PropertyLocationCountry, this.SelectedLocationCountry);
                    // The int fields are widened to long so the generic value type matches the
                    // descriptor, the same type InitializeFromSpec narrows back to int.
                    this.SetPropertyValue(AstronomicBlock.PropertyLocationLatitudeDegrees, (long)this.SelectedLocationLatitudeDegrees);
                    this.SetPropertyValue(AstronomicBlock.PropertyLocationLatitudeMinutes, (long)this.SelectedLocationLatitudeMinutes);
                    this.SetPropertyValue(AstronomicBlock.PropertyLocationLatitudeSign, this.SelectedLocationLatitudeSign);
                    this.SetPropertyValue(AstronomicBlock.PropertyLocationLongitudeDegrees, (long)this.SelectedLocationLongitudeDegrees);
                    this.SetPropertyValue(AstronomicBlock.PropertyLocationLongitudeMinutes, (long)this.SelectedLocationLongitudeMinutes);
                    this.SetPropertyValue(AstronomicBlock.PropertyLocationLongitudeSign, this.SelectedLocationLongitudeSign);
                    this.SetPropertyValue(AstronomicBlock.PropertyTimeZoneStandardName, this.timeZoneStandardName);
                    this.SetPropertyValue(AstronomicBlock.PropertyTimeZoneDisplayName, this.timeZoneDisplayName);
                    this.SetPropertyValue(AstronomicBlock.PropertyTimeZoneDaylightName, this.timeZoneDaylightName);
                    this.SetPropertyValue(AstronomicBlock.PropertyTimeOffset, (long)this.SelectedTimeOffset);
                }
            }
            catch (Exception ex)
            {
                this.log.Error("Could not change block!", ex);
            }

            // Defaults are read back from the block, not from the editor fields. After a failed
            // transaction they therefore hold whatever the block currently has, and with no block
            // they hold the descriptors' initial values.
            this.configuration.DefaultAstronomicEvent = this.GetPropertyValue(AstronomicBlock.PropertyAstronomicEvent);
            this.configuration.DefaultAstronomicTwilight = this.GetPropertyValue(AstronomicBlock.PropertyTwilight);
            this.configuration.DefaultAstronomicLocationName = this.GetPropertyValue(AstronomicBlock.PropertyLocationName);
            this.configuration.DefaultAstronomicLocationCountry = this.GetPropertyValue(AstronomicBlock.PropertyLocationCountry);
            this.configuration.DefaultAstronomicLatitudeDegrees = this.GetPropertyValue(AstronomicBlock.PropertyLocationLatitudeDegrees);
            this.configuration.DefaultAstronomicLatitudeMinutes = this.GetPropertyValue(AstronomicBlock.PropertyLocationLatitudeMinutes);
            this.configuration.DefaultAstronomicLatitudeSign = this.GetPropertyValue(AstronomicBlock.PropertyLocationLatitudeSign);
            this.configuration.DefaultAstronomicLongitudeDegrees = this.GetPropertyValue(AstronomicBlock.PropertyLocationLongitudeDegrees);
            this.configuration.DefaultAstronomicLongitudeMinutes = this.GetPropertyValue(AstronomicBlock.PropertyLocationLongitudeMinutes);
            this.configuration.DefaultAstronomicLongitudeSign = this.GetPropertyValue(AstronomicBlock.PropertyLocationLongitudeSign);
            this.configuration.DefaultAstronomicTimeOffset = GetPropertyValue(AstronomicBlock.PropertyTimeOffset);
            // The latest start offset is copied to the defaults as well, although this editor
            // never edits it.
            this.configuration.DefaultAstronomicLatestStartOffset = GetPropertyValue(AstronomicBlock.PropertyLatestStartOffset);
            this.configuration.DefaultAstronomicTimeZoneStandardName = this.GetPropertyValue(AstronomicBlock.PropertyTimeZoneStandardName);
            this.configuration.DefaultAstronomicTimeZoneDisplayName = this.GetPropertyValue(AstronomicBlock.PropertyTimeZoneDisplayName);
            this.configuration.DefaultAstronomicTimeZoneDayLightName = this.GetPropertyValue(AstronomicBlock.PropertyTimeZoneDaylightName);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Rebuilds the timer table from the current fields. It has no effect while a batch update
        /// is running.
        /// </summary>
        private void Recalculate()
        {
            if (this.isUpdating) return;

            var timeZone = this.SelectedTimeZone;
            // When no zone resolves, nothing is rebuilt and the table keeps its previous rows
            // rather than being cleared.
            if (timeZone != null)
            {
                // The hemisphere is carried by the sign enums, so degrees and minutes are passed
                // as unsigned magnitudes. The fixed names only label this preview location.
                var location = new Location("PreviewLocation", "Design time location", (uint)this.SelectedLocationLatitudeDegrees, (uint)this.SelectedLocationLatitudeMinutes, this.SelectedLocationLatitudeSign, (uint)this.SelectedLocationLongitudeDegrees, (uint)this.SelectedLocationLongitudeMinutes, this.SelectedLocationLongitudeSign, timeZone.StandardName, timeZone.DisplayName, timeZone.DaylightName);
                List<SunriseTimer> values = new List<SunriseTimer>();
                DateTime date = new DateTime(this.CurrentYear, 1, 1);
                var calculator = new SunriseCalculator(location, date, 10, this.dateTimeProvider);
                // The offset is stored in seconds, while the calculator's times are fractions of a
                // day, which is why the offset can be added to them before DecodeTime. For
                // example, 3600 s / 86400.0 ≈ 0.0417 day, one hour. The 86400.0 literal keeps the
                // division in floating point.
                var offset = this.useOffsetInTable ? (double)(this.selectedTimeOffset / 86400.0) : 0;

                // Covers January 1 of CurrentYear through December 31 of CurrentYear + 3, one row
                // per day. That is 1461 rows when the span includes one leap year.
                while (date.Year < this.CurrentYear + 4)
                {
                    // Each value stays 0.0 when the calculator reports no limit for that day, so
                    // such a cell shows only the decoded offset.
                    double begin = 0.0;
                    double end = 0.0;
                    double sunrise = 0.0;
                    double sunset = 0.0;

                    // Only the twilight mode picks the begin and end columns;
                    // SelectedAstronomicEvent plays no part in the table. A mode not listed here
                    // leaves begin and end at 0.0.
                    switch (this.SelectedTwilightMode)
                    {
                        case Twilight.CivilTwilight:
                            if (calculator.HasCivilTwilightLimit)
                            {
                                begin = calculator.CivilTwilightBegin;
                                end = calculator.CivilTwilightEnd;
                            }
                            break;
                        case Twilight.NauticalTwilight:
                            if (calculator.HasNauticalTwilightLimit)
                            {
                                begin = calculator.NauticalTwilightBegin;
                                end = calculator.NauticalTwilightEnd;
                            }

                            break;
                        case Twilight.AstronomicalTwilight:
                            if (calculator.HasAstronomicalTwilightLimit)
                            {
                                begin = calculator.AstronomicalTwilightBegin;
                                end = calculator.AstronomicalTwilightEnd;
                            }

                            break;
                    }

                    if (calculator.HasSunLimit)
                    {
                        sunrise = calculator.Sunrise;
                        sunset = calculator.Sunset;
                    }

                    // The offset shifts every clock time, but not DayLength, which is a duration.
                    values.Add(new SunriseTimer(date.ToShortDateString(), SunriseCalculator.DecodeTime(begin + offset), SunriseCalculator.DecodeTime(sunrise + offset), SunriseCalculator.DecodeTime(calculator.NoonTime + offset), SunriseCalculator.DecodeTime(sunset + offset), SunriseCalculator.DecodeTime(end + offset), SunriseCalculator.DecodeTime(calculator.DayLength)));

                    // One assignment advances both the loop's local date and the calculator's
                    // date. The loop condition reads the local copy, so the two must move
                    // together.
                    calculator.Date = date = date.AddDays(1);
                }

                // Replaces all rows in one operation instead of adding them one at a time.
                this.timers.ReplaceRange(values);
            }
        }

        /// <summary>
        /// Without a block, the descriptor's initial value is returned, so the editor can still be
        /// filled and previewed.
        /// </summary>
        private TValue GetPropertyValue<TValue>(BlockPropertyDescriptor<TValue, TValue> descriptor)
        {
            if (this.block == null)
                return descriptor.InitialValue;

            return this.block.GetPropertyValue(descriptor);
        }

        /// <summary>
        /// Without a block, nothing is recorded, so UpdateSpec leaves no trace in that case. With a
        /// block, the change is recorded as a command addressed by the block's owner and id rather
        /// than set directly, which is what makes it undoable. The focus delegate is passed along
        /// with the command.
        /// </summary>
        private void SetPropertyValue<TValue>(BlockPropertyDescriptor<TValue, TValue> descriptor, TValue value)
        {
            if (this.block != null)
            {
                // A command is recorded even when the new value equals the stored one.
                this.undoRedoManager.RecordCommand(new ChangeBlockPropertyCommand(this.block.Owner, this.block.Id, descriptor.Identifier, value, this.focusDelegate));
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Uses the type's default equality comparer. An unchanged value returns before
        /// notification or recalculation, so assigning the same value repeatedly costs nothing.
        /// </summary>
        private void ChangeProperty<TField>(ref TField field, string propertyName, TField newValue)
        {
            if (EqualityComparer<TField>.Default.Equals(newValue, field)) return;

            field = newValue;
            OnPropertyChanged(propertyName);

            // Every real change to a bound input rebuilds the table, unless isUpdating suppresses
            // it.
            Recalculate();
        }

        #endregion

        #endregion

    }
}
