namespace GooglePlayGames
{
    /// <summary>
    /// Simple class consts declaring the version of the plugin.
    /// Use as PluginVersion.VersionInt, PluginVersion.VersionString, etc.
    /// </summary>
    public class PluginVersion
    {
        /// <summary>
        /// The actual version, for displaying to the customer.
        /// Use semantic versioning (http://semver.org/)
        /// </summary>
        public const int VersionInt = 2306;
        /// <summary>
        /// String form of the version for display; keep it in step with VersionInt when the plugin
        /// version changes.
        /// </summary>
        public const string VersionString = "0.9.02";

        // The minimum version of GMS Core this plugin works with.
        public const long MinGmsCoreVersionCode = 4452000L;
    }
}
