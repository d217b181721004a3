/*
 * Holds a fixed version string in a static field.
 */
namespace Solbetec
{
    class VersionInfo
    {
        public static string version = "1.2.3.4";
    }
}
