public abstract class RGVersion
{
    // Defines the version of the RGClient package used for development and release, follows semver.
    public const string VERSION = "1.5.10";
}
