using Torverex.Base.Utils.CustomAttributes;

// The About window shows the authoring tool's service release from here.
[assembly: ApplicationServiceReleaseVersionNumber(0)]
