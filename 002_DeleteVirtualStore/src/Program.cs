/*
 * Deletes the current user's VirtualStore copy of one program folder, chosen by the first
 * command-line argument, under both Program Files and Program Files (x86). It acts only on Windows
 * NT major version 6, and any exception is swallowed so the process exits silently.
 */
using System;
using System.IO;

namespace DeleteVirtualStore
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                OperatingSystem osInfo = Environment.OSVersion;
                // Any other major version skips all deletion.
                if (osInfo.Platform == PlatformID.Win32NT &&
                                        osInfo.Version.Major == 6)
                {
                    string folder = string.Empty;

                    // With no arguments this throws, and the catch ends the run quietly; an
                    // unrecognised argument deletes nothing.
                    if (args[0] == "Zentevik")
                    {
                        // The path uses a fixed C:\Users root plus the user name, so a profile
                        // stored elsewhere is not found.
                        folder += "C:\\Users\\";
                        folder += Environment.UserName;
                        folder += "\\AppData\\Local\\VirtualStore\\Program Files\\Zentevik";

                        if (Directory.Exists(folder))
                        {
                            // Recursive delete; if it throws, the x86 path below is never tried.
                            Directory.Delete(folder, true);
                        }
                        // Plain assignment resets the path instead of appending.
                        folder = "C:\\Users\\";
                        folder += Environment.UserName;
                        folder += "\\AppData\\Local\\VirtualStore\\Program Files (x86)\\Zentevik";

                        if (Directory.Exists(folder))
                        {
                            Directory.Delete(folder, true);
                        }
                    }
                    else if (args[0] == "Selbebex")
                    {
                        folder += "C:\\Users\\";
                        folder += Environment.UserName;
                        folder += "\\AppData\\Local\\VirtualStore\\Program Files\\Selbebex";

                        if (Directory.Exists(folder))
                        {
                            Directory.Delete(folder, true);
                        }
                        folder = "C:\\Users\\";
                        folder += Environment.UserName;
                        folder += "\\AppData\\Local\\VirtualStore\\Program Files (x86)\\Selbebex";

                        if (Directory.Exists(folder))
                        {
                            Directory.Delete(folder, true);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
