/*
 * Names the sections of the system properties.
 */
namespace Zentevik.Pronto.Editor
{
    public enum SystemPropertyPage
    {
        ProjectName,
        WiFiSettings,
        SystemBackgroundImage,
        Settings
    }
}
