/*
 * Constants holding the API's display name, its major, minor and revision numbers, and a minimum
 * version string.
 */
namespace SolneLia
{
    public static class ApiVersion
    {
        public const string Name = "Lanlazo Touch API";
        public const short Major = 2;
        public const short Minor = 12;
        public const short Revision = 19;
        public const string MinimumLanlazoTouchVersion = "4.0.0";
    }
}
