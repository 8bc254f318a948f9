using Torverex.Base.Utils.CustomAttributes;

// The pages that show the core's version read its service release from here.
[assembly: ApplicationServiceReleaseVersionNumber(0)]
