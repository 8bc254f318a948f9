/*
 * Keeps two lists of geographic locations: predefined ones read once from an XML resource embedded
 * in the assembly, and user ones read from and written back to an XML file whose path is given to
 * the constructor. The user list is mirrored entry for entry in a PersistentLocations object, so
 * every add, rename or remove changes both at the same index and then rewrites the whole file.
 * Callers get read-only views over the live lists, so they see later changes without holding a way
 * to edit them.
 */
namespace SympholightCore.AppConfiguration.Locations;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using Torverex.Contracts.Internal.Astronomy;
using log4net;

/// <summary>
/// The location library; Provides enumerating available locations and allowing new user locations to be added on demand.
/// </summary>
public sealed class LocationLibrary
{
    private readonly ILog logger = LogManager.GetLogger(nameof(SympholightInstance), "Locations");
    private static string? systemLocationsXmlPath;

    /// <summary>
    /// Path of the user XML file, used both for the initial read and for every later save.
    /// </summary>
    private readonly string userLocationsXmlPath;
    private readonly List<Location> predefinedLocations;
    /// <summary>
    /// Kept index-aligned with persistentLocations.Locations; Rename and Remove use an index found
    /// here to edit the persistent list.
    /// </summary>
    private readonly List<Location> userLocations;

    private readonly PersistentLocations persistentLocations;

    private readonly ReadOnlyCollection<Location> readOnlyPredefinedLocations;
    private readonly ReadOnlyCollection<Location> readOnlyUserLocations;

    public LocationLibrary(string userXmlLocation)
    {
        this.userLocationsXmlPath = userXmlLocation;
        // The read-only wrappers are made over the empty lists before loading, so they show
        // whatever the loaders and later edits put in.
        this.predefinedLocations = [];
        this.readOnlyPredefinedLocations = this.predefinedLocations.AsReadOnly();
        this.userLocations = [];
        this.readOnlyUserLocations = this.userLocations.AsReadOnly();

        this.ReadStaticLocations();

        // Runs after the predefined list is filled; the result is never null, so Add, Rename and
        // Remove can always use its Locations list.
        this.persistentLocations = this.ReadDynamicLocations();
    }

    public ReadOnlyCollection<Location> PredefinedLocations => this.readOnlyPredefinedLocations;

    public ReadOnlyCollection<Location> UserLocations => this.readOnlyUserLocations;

    /// <summary>
    /// Appends to the end of both lists, which keeps them aligned, then saves at once; duplicates
    /// are not checked.
    /// </summary>
    public void Add(Location location)
    {
        this.userLocations.Add(location);
        this.persistentLocations.Locations.Add(
            new PersistentLocation
            {
                Name = location.Name,
                Country = location.Country,
                LatitudeDegrees = location.LatitudeDegrees,
                LatitudeMinutes = location.LatitudeMinutes,
                LocationLatitudeSign = location.LocationLatitudeSign,
                LongitudeDegrees = location.LongitudeDegrees,
                LongitudeMinutes = location.LongitudeMinutes,
                LocationLongitudeSign = location.LocationLongitudeSign,
                StandardName = location.TimeZoneStandardName,
                DisplayName = location.TimeZoneDisplayName,
                DaylightName = location.TimeZoneDaylightName,
            });
        this.SaveUserList();
    }

    /// <summary>
    /// A new Location is built from the old one with only the name and country changed; it returns
    /// null when the location is not in the user list, so predefined entries cannot be renamed.
    /// </summary>
    public Location? Rename(Location location, string newName, string newCountry)
    {
        // The position comes from IndexOf, so it depends on how Location defines equality.
        int index = this.userLocations.IndexOf(location);
        if (index != -1)
        {
            var newLocation = new Location(
                newName,
                newCountry,
                location.LatitudeDegrees,
                location.LatitudeMinutes,
                location.LocationLatitudeSign,
                location.LongitudeDegrees,
                location.LongitudeMinutes,
                location.LocationLongitudeSign,
                location.TimeZoneStandardName,
                location.TimeZoneDisplayName,
                location.TimeZoneDaylightName);

            this.userLocations[index] = newLocation;
            // Removing and inserting at the same index replaces the stored entry without changing
            // the order. For example, renaming the entry at index 1 of three leaves it at index 1.
            this.persistentLocations.Locations.RemoveAt(index);
            this.persistentLocations.Locations.Insert(
                index,
                new PersistentLocation()
                {
                    Name = newLocation.Name,
                    Country = newLocation.Country,
                    LatitudeDegrees = newLocation.LatitudeDegrees,
                    LatitudeMinutes = newLocation.LatitudeMinutes,
                    LocationLatitudeSign = newLocation.LocationLatitudeSign,
                    LongitudeDegrees = newLocation.LongitudeDegrees,
                    LongitudeMinutes = newLocation.LongitudeMinutes,
                    LocationLongitudeSign = newLocation.LocationLongitudeSign,
                    StandardName = newLocation.TimeZoneStandardName,
                    DisplayName = newLocation.TimeZoneDisplayName,
                    DaylightName = newLocation.TimeZoneDaylightName,
                });
            this.SaveUserList();

            return newLocation;
        }

        return null;
    }

    public bool Remove(Location location)
    {
        // Removing at one index from both lists keeps them aligned. For example, removing index 2
        // of five entries moves the former index 3 to index 2 in both lists.
        int index = this.userLocations.IndexOf(location);
        if (index != -1)
        {
            this.userLocations.RemoveAt(index);
            this.persistentLocations.Locations.RemoveAt(index);
            this.SaveUserList();
            return true;
        }

        return false;
    }

    /// <summary>
    /// The file is overwritten with the full list on each change. A failure is only logged, so the
    /// in-memory lists keep the change even when the file does not.
    /// </summary>
    private void SaveUserList()
    {
        try
        {
            using var fs = File.Create(this.userLocationsXmlPath);
            this.persistentLocations.SaveToXml(fs);
        }
        catch (Exception exception)
        {
            this.logger.Error("Failed to write to location library: ", exception);
        }
    }

    private PersistentLocations ReadDynamicLocations()
    {
        PersistentLocations? persistentLocations = null;
        try
        {
            // A missing or unreadable file throws here and is ignored below, so a first run starts
            // with no user locations.
            using var fs = File.OpenRead(this.userLocationsXmlPath);
            persistentLocations = PersistentLocations.FromXml(fs);
            for (var i = 0; i < persistentLocations.Locations.Count; i++)
            {
                var l = persistentLocations.Locations[i];
                this.userLocations.Add(new Location(l.Name, l.Country, l.LatitudeDegrees, l.LatitudeMinutes, l.LocationLatitudeSign, l.LongitudeDegrees, l.LongitudeMinutes, l.LocationLongitudeSign, l.StandardName, l.DisplayName, l.DaylightName));
            }
        }
        catch (Exception)
        {
            // ignore
        }

        // Covers a failed read and a document with no Locations list; either way the user file
        // starts from an empty list and the next save creates it.
        if (persistentLocations?.Locations is null)
        {
            persistentLocations = new PersistentLocations()
            {
                Locations = [],
            };
        }

        return persistentLocations;
    }

    private void ReadStaticLocations()
    {
        var resourceNames = new List<string>(Assembly.GetExecutingAssembly().GetManifestResourceNames());
        // The name is checked before opening the stream, so a build without the embedded resource
        // just leaves the predefined list empty.
        if (resourceNames.Contains("SympholightCore.AppConfiguration.Locations.SystemLocations.xml"))
        {
            try
            {
                using var fs = Assembly.GetExecutingAssembly().GetManifestResourceStream("SympholightCore.AppConfiguration.Locations.SystemLocations.xml");
                if (fs is not null)
                {
                    var sll = PersistentLocations.FromXml(fs);

                    if (sll?.Locations is not null)
                    {
                        for (var i = 0; i < sll.Locations.Count; i++)
                        {
                            var l = sll.Locations[i];
                            this.predefinedLocations.Add(new Location(l.Name, l.Country, l.LatitudeDegrees, l.LatitudeMinutes, l.LocationLatitudeSign, l.LongitudeDegrees, l.LongitudeMinutes, l.LocationLongitudeSign, l.StandardName, l.DisplayName, l.DaylightName));
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                this.logger.Error("Failed to read from location library: ", exception);
            }
        }
    }
}
