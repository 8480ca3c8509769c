using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.Win32;

namespace CopyDatabase
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Pronto\CommonDB");

                if (key != null) // move the database if registry key is found
                {
                    string pronto1Path = key.GetValue("Database Path") as string;
                    string dbVersion = key.GetValue("DBVersion") as string;

                    if(!File.Exists(Path.Combine(pronto1Path, "ComponentDatabase.DB")))  // move if Pronto 1 data file exists
                        return;

                    if (pronto1Path.Contains("Pronto2"))  // database already moved to Pronto2 path
                        return;

                    string pronto2Path = pronto1Path.Replace("Pronto", "Pronto2");  // Pronto2 database path

                    if (!Directory.Exists(pronto2Path))  // validate if folder exists and create if not
                        Directory.CreateDirectory(pronto2Path);

                    try
                    {
                        // Get directory sercutity access rules 
                        DirectorySecurity accessRules = Directory.GetAccessControl(pronto2Path);
                        // Add a rule with Modify and delete-child rights for all users on the folder, at an Allow entry
                        accessRules.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null), FileSystemRights.Modify | FileSystemRights.DeleteSubdirectoriesAndFiles, AccessControlType.Allow));
                        // Set directory sercutity access rules to newly created directory
                        Directory.SetAccessControl(pronto2Path, accessRules);
                    }
                    catch (Exception) // not supported everywhere (Mono): the copy goes on without it
                    {
                    }

                    File.Copy(Path.Combine(pronto1Path, "ComponentDatabase.DB"), Path.Combine(pronto2Path, "ComponentDatabase.db"), false); // copy database to new directory

                    Registry.LocalMachine.DeleteSubKey(@"SOFTWARE\Pronto\CommonDB");  // delete registry key as moving is complete

                    RegistryKey createKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Pronto\CommonDB");  // create registry key to avoid moving again

                    if (createKey != null)
                    {
                        createKey.SetValue("Database Path", pronto2Path, RegistryValueKind.String);
                        createKey.SetValue("DBVersion", dbVersion);

                        RegistryKey newSoftwareKey = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Pronto2\CommonDB"); // Create Pronto2 key too
                        if (newSoftwareKey != null)
                        {
                            newSoftwareKey.SetValue("Database Path", pronto2Path);
                            newSoftwareKey.SetValue("DBVersion", dbVersion);
                        }
                    }
                }
            }
            catch (Exception) // database not found or Pronto 2 datafile already exists
            {
                return;
            }
        }
    }
}
