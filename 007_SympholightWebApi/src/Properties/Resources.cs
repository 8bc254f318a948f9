namespace SympholightWebApi.Properties
{
    /// <summary>
    /// The resources that the files name and <c>Resources.Designer.cs</c> does not hold; read from
    /// the same resource, under their own names.
    /// </summary>
    internal sealed partial class Resources
    {
        internal static string NullOrEmptyFileName => ResourceManager.GetString(nameof(NullOrEmptyFileName), resourceCulture);

        internal static string NullOrEmptyFileNameWithExtension => ResourceManager.GetString(nameof(NullOrEmptyFileNameWithExtension), resourceCulture);

        internal static string StaticFileHostErrorMessageTemplate => ResourceManager.GetString(nameof(StaticFileHostErrorMessageTemplate), resourceCulture);

        internal static string IsAnotherInstanceRunning => ResourceManager.GetString(nameof(IsAnotherInstanceRunning), resourceCulture);

        internal static string StaticFileWebserverErrorWithPort => ResourceManager.GetString(nameof(StaticFileWebserverErrorWithPort), resourceCulture);

        internal static string UsingCustomSslCertificateStart => ResourceManager.GetString(nameof(UsingCustomSslCertificateStart), resourceCulture);

        internal static string UsingCustomSslCertificateMiddle => ResourceManager.GetString(nameof(UsingCustomSslCertificateMiddle), resourceCulture);

        internal static string LoadingCustomSslCertificateError => ResourceManager.GetString(nameof(LoadingCustomSslCertificateError), resourceCulture);

        internal static string UsingLocalSslCertificate => ResourceManager.GetString(nameof(UsingLocalSslCertificate), resourceCulture);

        internal static string SslPassword => ResourceManager.GetString(nameof(SslPassword), resourceCulture);

        /// <summary>
        /// The strings of the sequences controller, which names them as a group.
        /// </summary>
        internal static class GenericStrings
        {
            internal static string SequenceNotFound => Resources.SequenceNotFound;

            internal static string CueNotFound => Resources.CueNotFound;

            internal static string CueNotRunning => Resources.CueNotRunning;
        }
    }
}
