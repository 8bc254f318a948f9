namespace Sympholight.Wave3D.Utilities
{
    /// <summary>
    /// This class is used to detect if the progam is running in the wave visual studio designer or not.
    /// </summary>
    public static class IsInDesignModeUtility
    {
        public static bool IsInDesignMode;

        /// <summary>
        /// Evaluated once when the type is first touched, so the flag cannot change for the
        /// lifetime of the process.
        /// </summary>
        static IsInDesignModeUtility()
        {
            IsInDesignMode = A.OF.IQ(21350) != 0;
        }
    }
}
