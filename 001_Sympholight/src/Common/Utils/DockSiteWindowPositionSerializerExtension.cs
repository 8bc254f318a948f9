/*
 * Saves or restores a DockSite layout through one string passed by ref. With save set, the string
 * receives the current layout. Otherwise a non-empty string is loaded and applied, and a null or
 * empty one leaves the layout untouched.
 */
using System;
using ActiproSoftware.Windows.Controls.Docking;
using ActiproSoftware.Windows.Controls.Docking.Serialization;

namespace Sympholight.Common.Utils
{
    public static class DockSiteWindowPositionSerializerExtension
    {
        public static void SerializeLayout(this DockSite dockSite, bool save, DockSiteSerializationBehavior behavior, ref string serializedDockSettings)
        {
            DockSiteLayoutSerializer dockSiteLayoutSerializer = new DockSiteLayoutSerializer {SerializationBehavior = behavior};

            if (save)
            {
                serializedDockSettings = dockSiteLayoutSerializer.SaveToString(dockSite);
                return;
            }

            if (!String.IsNullOrEmpty(serializedDockSettings))
            { 
                dockSiteLayoutSerializer.LoadFromString(serializedDockSettings);
                dockSiteLayoutSerializer.ApplyTo(dockSite);
            }
        }
    }
}
