/*
 * Saves and restores the docking layout of the scripting window's dock site through one shared
 * serializer call, varying only the direction flag and the string passed by reference. Each of the
 * three methods restricts serialization to basic elements and documents, and they differ only in
 * where the layout string lives.
 */
using ActiproSoftware.Windows.Controls.Docking.Serialization;
using Sympholight.Common.Utils;

namespace MelleVio
{
    public partial class ScriptingWindow
    {
        #region Public Methods
        /// <summary>
        /// Uses the window's private serializedLayout field as the store, so a call with true keeps
        /// a snapshot that a later call with false can bring back; the constructor takes that
        /// snapshot once the window has loaded.
        /// </summary>
        public void DockSiteLayoutSerialize(bool save)
        {
            DockSiteWindowPositionSerializerExtension.SerializeLayout(ScriptingDockSite, save, DockSiteSerializationBehavior.BasicElementsAndDocumentsOnly, ref this.serializedLayout);
        }

        public string DockSiteLayoutSerializeToString()
        {
            // The serializer fills this local in place because it is passed by reference, and the
            // local is what gets returned.
            var layout = string.Empty;
            DockSiteWindowPositionSerializerExtension.SerializeLayout(ScriptingDockSite, true, DockSiteSerializationBehavior.BasicElementsAndDocumentsOnly, ref layout);

            return layout;
        }

        public void DockSiteLayoutDeserializeFromString(string serializedLayout)
        {
            // Passing false makes the serializer read the given string instead of producing one,
            // and the window's own stored snapshot is left untouched.
            DockSiteWindowPositionSerializerExtension.SerializeLayout(ScriptingDockSite, false, DockSiteSerializationBehavior.BasicElementsAndDocumentsOnly, ref serializedLayout);
        }
        #endregion
    }
}
