namespace Zentevik.Pronto.Editor
{
    public enum ActivityType
    {
        /// <summary>
        /// The values are positional. New activity kinds belong at the end so existing numeric
        /// values keep their meaning.
        /// </summary>
        Normal = 0,
        System,
        Home,
        LutronLighting,      // Select LutronLigthing 
        EscientServer,       // Select Escient Server
        IMergeServer,       // Select IMerge Server
        WindowsMediaCenter,  // Select Windows Media Center
        IPCamera,   // IP Camera
        Macro,       // macro
        SpecialPages,
    }
}
