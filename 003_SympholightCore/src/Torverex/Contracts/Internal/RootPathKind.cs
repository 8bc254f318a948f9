namespace Torverex.Contracts.Internal
{
    /// <summary>
    /// The root a path is resolved under (see <see cref="IPathHelper"/>). The callers name the
    /// same roots in several ways; each name belongs to one of the local (per machine user),
    /// roaming (per user profile) or common (all users) roots, the installation or the temp
    /// directory.
    /// </summary>
    public enum RootPathKind
    {
        // local application data
        App,
        Local,
        LocalApplicationData,
        LocalFolder,
        Machine,
        Data,
        Persist,
        Settings,
        Configuration,
        ConfigurationFile,
        ConfigurationRoot,
        ConfigFiles,
        Dynamic,
        // roaming, per user
        User,
        UserProfile,
        UserSettings,
        UserFolder,
        UserAppdata,
        Document,
        ApplicationData,
        AppDataPath,
        Show,
        // common to all users
        Common,
        CommonApplicationData,
        CommonPatchOrUpdate,
        PatchOrUpdateData,
        ProgramData,
        Programdata,
        SharedPluginData,
        UserDataCommon,
        SystemPath,
        SystemFilesRoot,
        Root,
        // the installation directory
        Application,
        // the temp directory
        Temp
    }
}
