/*
 * Shared string constants: the name of a restart environment variable and the labels for the three
 * mail body formats.
 */
namespace SafeGuard.OutlookPlugin.DataTypes
{
    public class Constants
    {
        public const string RestartEnvironmentVariableName = "LANVANIA_OUTLOOK_RESTART";
        public const string BodyFormatHTML = "HTML";
        public const string BodyFormatRTF = "RTF";
        public const string BodyFormatPlain = "PLAIN";
    }
}
