/*
 * Creates a shared database folder under the machine-wide application data directory, then adds an
 * allow rule for the built-in Users group to its access control list. Any exception is caught and
 * ignored, so the program ends without reporting errors.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace CreateDBDirectory
{
    class Program
    {
        /// <summary>
        /// Create the common directory for database files and let all users create, change and delete files in it.
        /// </summary>
        static void Main(string[] args)
        {
            try
            {
                string directory =  Environment.GetFolderPath(
                           Environment.SpecialFolder.CommonApplicationData);
                directory = Path.Combine(directory, "Zentevik", "Common Database");
                if (!Directory.Exists(directory))
                {
                    // CreateDirectory also creates any missing parent folders, so both new path
                    // segments are made in one call.
                    Directory.CreateDirectory(directory);
                }
                DirectorySecurity directorySecurity = Directory.GetAccessControl(directory);
                // The Users group is identified by its well-known SID rather than by its name.
                FileSystemAccessRule accessRule = new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null), FileSystemRights.Modify | FileSystemRights.DeleteSubdirectoriesAndFiles, AccessControlType.Allow);
                directorySecurity.AddAccessRule(accessRule);
                // The added rule takes effect only when the modified security object is written
                // back here.
                Directory.SetAccessControl(directory, directorySecurity);
            }
            catch (Exception )
            {
            }
        }
    }
}
